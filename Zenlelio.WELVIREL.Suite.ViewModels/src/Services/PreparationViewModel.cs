/*
 * Prepares the first step of the offline license wizard: it shows a link to the license portal and
 * a secondary panel for switching between online and offline activation. The constructor sets up
 * the texts, the portal address chosen by application environment, and the command that opens it.
 * LazyInitialize runs once with the owning wizard and builds the secondary content.
 */
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Extensions;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using System.ComponentModel.Composition;
using System.Windows.Input;

/// <summary>
/// NonShared creation gives every import its own instance, so each wizard gets its own preparation
/// step.
/// </summary>
[ViewModelExport(typeof(IPreparationWizardItemUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class PreparationViewModel : UIWizardItemViewModel, IPreparationWizardItemUiContract, ILazyInitialization<ValueTuple<ILicenseWizardEx>>
{
    #region Private Fields
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private Boolean _ShowDetails;
#endregion

    [ImportingConstructor]
    public PreparationViewModel([Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher, [Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] ICommandLineOptionsServiceContract commandLineOptionsService)
    {
        this._DefaultApplicationLauncher = defaultApplicationLauncher;
        this._SimpleComponentModelService = simpleComponentModelService;
        this.OpenHyperlinkToZenlelioPortalLicenseActivationCommand = new DelegateCommand(this.OnClickHyperlink);

        this.BackwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.String488);
        this.Header = new ResourcesLocalizationData(LocalizationKey.String592);
        this.CanSelect = true;
        this.CanDeselectForward = true;
        this.IsTabPanelVisible = false;
        // Production builds point to the production portal address, and every other environment
        // uses the staging address.
        var url = commandLineOptionsService.Environment == ApplicationEnvironment.Production
            ? "https://license-portal.example/offline-license"
            : "https://portal-stage.example/software-license/activation";
        ZenlelioPortalLicenseActivationUrl = url;
    }

    /// <summary>
    /// Later calls return at once, so the secondary content and button settings are built only once
    /// per instance.
    /// </summary>
    public void LazyInitialize(ValueTuple<ILicenseWizardEx> parameters)
    {
        if (IsInitialized) return;

        this.ForwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.String843);
        this.ForwardHereButtonMode = EUIWizardButtonMode.Default;
        // Passes the wizard, the constant true and the wizard's IsOnline flag to the switch panel,
        // in that order, before initializing it.
        this.SecondaryContent = this._SimpleComponentModelService.GetContractedViewModelLazyInitialize<ISwitchOnlineOfflineActivationSecondaryContentUiContract>().AddLazyParameter(parameters.Item1).AddLazyParameter(true).AddLazyParameter(parameters.Item1.IsOnline).LazyInitialize();
        IsInitialized = true;
    }

    public Boolean IsInitialized { get; private set; }

    /// <summary>
    /// Opens the address chosen in the constructor in the system's default browser.
    /// </summary>
    private void OnClickHyperlink()
    {
        _DefaultApplicationLauncher.OpenUrlInDefaultBrowser(ZenlelioPortalLicenseActivationUrl);
    }

    #region IPreparationWizardItemUiContract Members

    public Boolean ShowDetails
    {
        get => this._ShowDetails;
        set => this.SetProperty(ref this._ShowDetails, value);
    }

    public String ZenlelioPortalLicenseActivationUrl { get; }

    public ICommand OpenHyperlinkToZenlelioPortalLicenseActivationCommand { get; }
    #endregion

}
