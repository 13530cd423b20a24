using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Xunit;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels;
using Zenlelio.WELVIREL.Suite.ViewModels.Services;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Suite.Tests.ViewModels;

/// <summary>
/// Item view models of the Applications step's installed and available lists, made by the component model service
/// and lazily initialised with the tuples their list view models pass, over a software list the test makes: one
/// installed major version with an update, and the available version of it with a solution. The view models, the
/// component model service and the suite update coordinator are the program's own; the other services they import
/// are stand-ins (the settings and file services none, nor the installed list as the bundle's parent: their contracts
/// hold WPF types). The software item and area view models implement contracts with WPF members, so they do not load
/// on Linux.
/// </summary>
[Collection(nameof(SimpleComponentModelHelper))]
public class ApplicationsStepTests : IDisposable
{
    private static readonly Type[] _Parts =
    [
        typeof(SimpleComponentModelService), typeof(SuiteUpdateCoordinatorService), typeof(InstalledSoftwareBundleItemViewModel),
        typeof(AvailableSolutionItemViewModel), typeof(LicenseButtonsViewModel), typeof(InstallButtonViewModel)
    ];

    private readonly ISoftware _Installed = Software(installed: true);
    private readonly ISoftware _Available = Software(installed: false);

    public ApplicationsStepTests()
    {
        _Installed.IsMinorUpdateAvailable.Returns(true);
        var softwareData = Substitute.For<ISoftwareDataServiceContract>();
        softwareData.SoftwareList.Returns(new ThreadSafeObservableCollection<ISoftware>([_Installed, _Available]));
        softwareData.IsRefreshing.Returns(false);
        var installations = Substitute.For<ISoftwareInstallationServiceContract>();
        installations.ActiveInstallation.Returns((ISoftwareInstallation?)null);
        var values = new Dictionary<Type, object?>
        {
            [typeof(ILoggerFactory)] = NullLoggerFactory.Instance,
            [typeof(ISoftwareDataServiceContract)] = softwareData,
            [typeof(ISoftwareInstallationServiceContract)] = installations,
            [typeof(ISettingsServiceContract)] = null,
            [typeof(IFileServiceContract)] = null,
            [typeof(IUICursorService)] = Substitute.For<IUICursorService>(),  // exported at run time by the application
        };
        var catalog = new TypeCatalog(_Parts);
        var standIns = _Parts.SelectMany(part => part.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(constructor => constructor.IsDefined(typeof(ImportingConstructorAttribute))).GetParameters())
            .Select(parameter => parameter.ParameterType).Concat(values.Keys).Distinct()
            .Where(type => !catalog.Parts.Any(part => AttributedModelServices.Exports(part, type)))
            .Select(type => new Export(AttributedModelServices.GetContractName(type),
                new Dictionary<string, object?> { [CompositionConstants.ExportTypeIdentityMetadataName] = AttributedModelServices.GetTypeIdentity(type) },
                () => values.TryGetValue(type, out var value) ? value : Substitute.For([type], [])))
            .ToList();
        SimpleComponentModelHelper.CompositionContainerInitialiser = () =>
        {
            var container = new CompositionContainer(catalog, CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe);
            var batch = new CompositionBatch();
            standIns.ForEach(export => batch.AddExport(export));
            container.Compose(batch);
            return container;
        };
    }

    public void Dispose() => SimpleComponentModelHelper.Instance.Dispose();

    private static ISimpleComponentModelServiceContract Services =>
        SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValue<ISimpleComponentModelServiceContract>();

    private static ISoftware Software(bool installed)
    {
        var software = Substitute.For<ISoftware>();
        software.Name.Returns("Inspect");
        software.MajorVersion.Returns("2.1");
        software.IsInstalled.Returns(installed);
        var solution = Substitute.For<ISolution>();
        solution.Id.Returns("Inspect.Main");
        solution.Software.Returns(software);
        software.Solutions.Returns(new ThreadSafeObservableCollection<ISolution>([solution]));
        return software;
    }

    [Fact]
    public void InstalledBundleAndAvailableSolutionInitialiseFromTheirListsParameters()
    {
        var bundle = Services.GetContractedViewModelLazyInitialize<IInstalledSoftwareBundleItemUiContract>()
            .AddLazyParameter<IEnumerable<ISoftware>>([_Installed]).AddLazyParameter<IInstalledApplicationsStepAreaUiContract>(null!)
            .LazyInitialize();
        var solution = Services.GetContractedViewModelLazyInitialize<IAvailableSolutionUiContract>()
            .AddLazyParameter(_Available.Solutions[0]).LazyInitialize();

        Assert.Equal("Inspect", bundle.Name);
        Assert.Equal("Inspect.Main", solution.Id);
        Assert.NotNull(solution.LicenseButtons);
    }

    [Fact]
    public void InstallButtonOfAnAvailableVersionUpdatesTheInstalledOneThroughTheAvailableSoftware()
    {
        var button = Services.GetContractedViewModelLazyInitialize<IInstallButtonUiContract>().AddLazyParameter(_Available).LazyInitialize();
        Assert.True(button.IsMajorVersionInstalled && button.IsUpdateAvailable);

        button.InstallCommand.Execute(null);

        _Available.Received(1).InstallAsync();
        _Installed.DidNotReceive().InstallAsync();
    }
}
