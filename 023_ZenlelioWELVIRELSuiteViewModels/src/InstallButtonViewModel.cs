using System;
using System.ComponentModel.Composition;
using System.Linq;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// Install state of one major version of a software: whether that major version is installed and
/// whether its installed version has an update. Both are read from the current software list.
/// </summary>
[ViewModelExport(typeof(IInstallButtonUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class InstallButtonViewModel : UIViewModel, IInstallButtonUiContract, ILazyInitialization<ValueTuple<ISoftware>>
{
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private ISoftware _Software;

    [ImportingConstructor]
    public InstallButtonViewModel([Import] ISoftwareDataServiceContract softwareDataService)
    {
        _SoftwareDataService = softwareDataService ?? throw new ArgumentNullException(nameof(softwareDataService));
    }

    public bool IsInitialized => _Software is not null;

    public void LazyInitialize(ValueTuple<ISoftware> parameters)
    {
        if (IsInitialized)
        {
            return;
        }

        _Software = parameters.Item1 ?? throw new ArgumentNullException(nameof(parameters));
    }

    public bool IsMajorVersionInstalled => GetInstalledMajorVersion() is not null;

    public bool IsUpdateAvailable => GetInstalledMajorVersion()?.IsMinorUpdateAvailable == true;

    private ISoftware GetInstalledMajorVersion() =>
        _SoftwareDataService.SoftwareList.ToArray()
                            .FirstOrDefault(s => s.IsInstalled && s.Name == _Software.Name && s.MajorVersion == _Software.MajorVersion);
}
