/*
 * Builds the page sequence of the license wizard for each licensing flow: online activation,
 * offline request export, response import, online and offline revocation, and automatic online
 * activation. Each Provide method creates its pages through private factories, which resolve a
 * view model by UI contract from the component model service, hand it the wizard and any extra
 * parameters, and run its lazy initialization. The wizard passed in is shared by every page of a
 * sequence and also serves as the job context of the license operations created here. As a result,
 * data one page stores on the wizard is read by a later page. The closing pages reuse one contract
 * per kind and differ only in the operation object they receive.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using System.Collections.Generic;
using System.ComponentModel.Composition;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;

/// <summary>
/// Provides license wizard pages.
/// </summary>
[Export(typeof(ILicenseWizardItemsProvider))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class LicenseWizardItemsProvider : ILicenseWizardItemsProvider
{
    /// <summary>
    /// Resolves each page view model by its UI contract; every private Create method goes through
    /// it.
    /// </summary>
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    /// <summary>
    /// Handed to every LicenseActivation, LicenseImporter, LicenseRevoker and request generator
    /// created here, so all of them run against this one service.
    /// </summary>
    private readonly ILicenseServiceContract _LicenseService;

    /// <summary>
    /// Initializes a new instance of the <see cref="LicenseWizardItemsProvider"/> class.
    /// </summary>
    /// <param name="simpleComponentModelService">The component model service.</param>
    /// <param name="licenseService">A service providing license information.</param>
    [ImportingConstructor]
    public LicenseWizardItemsProvider([Import] ISimpleComponentModelServiceContract simpleComponentModelService, ILicenseServiceContract licenseService)
    {
        // MEF supplies every parameter of an importing constructor, so licenseService is resolved
        // even though it carries no Import attribute.
        this._SimpleComponentModelService = simpleComponentModelService;
        this._LicenseService = licenseService;
    }

    /// <summary>
    /// Online activation: the user enters a license and assigns it, then the activation page
    /// activates and installs through LicenseActivation. The collection expression creates all
    /// three pages in this order when the method runs, not when the result is enumerated.
    /// </summary>
    public IEnumerable<UIWizardItemViewModel> ProvideOnlineActivationWizardItems(ILicenseWizardEx licenseWizard)
    {
        return
        [
            this.CreateEnterLicenseWizardItemUiContract(licenseWizard),
            this.CreateAssignLicenseWizardItemUiContract(licenseWizard),
            this.CreateOnlineActivateLicenseWizardItemUiContract(licenseWizard),
        ];
    }

    /// <summary>
    /// Offline export ends without an activation page. After preparation, entry, assignment and
    /// choice of a transfer location, the last page writes a request file through
    /// OfflineActivateRequestGenerator.
    /// </summary>
    public IEnumerable<UIWizardItemViewModel> ProvideOfflineActivationExportWizardItems(ILicenseWizardEx licenseWizard)
    {
        return
        [
            this.CreatePreparationWizardItemUiContract(licenseWizard),
            this.CreateEnterLicenseWizardItemUiContract(licenseWizard),
            this.CreateAssignLicenseWizardItemUiContract(licenseWizard),
            this.CreateSelectTransferLocationWizardItemUiContract(licenseWizard),
            this.CreateGenerateActivateRequestFileWizardItemUiContract(licenseWizard),
        ];
    }

    /// <summary>
    /// Response import: the import page collects file names and, on Forward, stores them on the
    /// wizard as (Guid, path) pairs; it refuses Forward while its list is empty. The following
    /// activation page reads those pairs back through LicenseImporter.
    /// </summary>
    public IEnumerable<UIWizardItemViewModel> ProvideResponseFileImportWizardItems(ILicenseWizardEx licenseWizard)
    {
        return
        [
            this.CreateImportLicenseWizardItemUiContract(licenseWizard),
            this.CreateImportRequestFileWizardItemUiContract(licenseWizard),
        ];
    }

    /// <summary>
    /// Both identifiers go only to the selection page. The activation page that follows revokes and
    /// uninstalls through LicenseRevoker, which lists the wizard's ProductsToRevoke.
    /// </summary>
    public IEnumerable<UIWizardItemViewModel> ProvideOnlineRevocationWizardItems(ILicenseWizardEx licenseWizard, string activationId, string entitlementId)
    {
        return
        [
            this.CreateSelectLicenseToRevokeContract(licenseWizard, activationId, entitlementId),
            this.CreateRevocationWizardItemUiContract(licenseWizard),
        ];
    }

    /// <summary>
    /// Only activationId is passed, to the preparation page. The flow ends with a revocation
    /// request file written through OfflineRevokeRequestGenerator.
    /// </summary>
    public IEnumerable<UIWizardItemViewModel> ProvideOfflineRevocationWizardItems(ILicenseWizardEx licenseWizard, string activationId)
    {
        return
        [
            this.CreateRevokePreparationWizardItemUiContract(licenseWizard, activationId),
            this.CreateSelectRevokeTransferLocationWizardItemUiContract(licenseWizard),
            this.CreateGenerateRevokeRequestFileWizardItemUiContract(licenseWizard),
        ];
    }

    /// <summary>
    /// A single activation page backed by LicenseActivation, with no entry or assignment page
    /// before it.
    /// </summary>
    public IEnumerable<UIWizardItemViewModel> ProvideOnlineAutomaticActivationWizardItems(ILicenseWizardEx licenseWizard)
    {
        return [this.CreateOnlineActivateLicenseWizardItemUiContract(licenseWizard)];
    }

    /// <summary>
    /// Every factory follows one pattern: resolve by contract, add lazy parameters, call
    /// LazyInitialize, then cast the result to UIWizardItemViewModel. The cast throws
    /// InvalidCastException if the resolved view model does not derive from that class.
    /// </summary>
    private UIWizardItemViewModel CreatePreparationWizardItemUiContract(ILicenseWizardEx licenseWizard)
    {
        return (UIWizardItemViewModel)this._SimpleComponentModelService.GetContractedViewModelLazyInitialize<IPreparationWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard)
                                          .LazyInitialize();
    }

    private UIWizardItemViewModel CreateEnterLicenseWizardItemUiContract(ILicenseWizardEx licenseWizard)
    {
        return (UIWizardItemViewModel)this._SimpleComponentModelService.GetContractedViewModelLazyInitialize<IEnterLicenseWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard)
                                          .LazyInitialize();
    }

    private UIWizardItemViewModel CreateAssignLicenseWizardItemUiContract(ILicenseWizardEx licenseWizard)
    {
        return (UIWizardItemViewModel)this._SimpleComponentModelService.GetContractedViewModelLazyInitialize<IAssignLicenseWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard)
                                          .LazyInitialize();
    }

    /// <summary>
    /// Shared by online and automatic activation; each call creates a fresh LicenseActivation bound
    /// to this wizard.
    /// </summary>
    private UIWizardItemViewModel CreateOnlineActivateLicenseWizardItemUiContract(ILicenseWizardEx licenseWizard)
    {
        // The wizard is added before the manipulator. ImportLicenseWizardItemViewModel shows the
        // first added parameter arriving as Item1 of its LazyInitialize tuple.
        return (UIWizardItemViewModel)this._SimpleComponentModelService
                                          .GetContractedViewModelLazyInitialize<IActivateLicenseWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard).AddLazyParameter(
                                              new LicenseActivation(licenseWizard, this._LicenseService))
                                          .LazyInitialize();
    }

    /// <summary>
    /// Resolves the same activation page contract as online activation. Only the LicenseImporter
    /// passed in makes the page import the response files listed on the wizard instead of
    /// activating online.
    /// </summary>
    private UIWizardItemViewModel CreateImportRequestFileWizardItemUiContract(ILicenseWizardEx licenseWizard)
    {
        return (UIWizardItemViewModel)this._SimpleComponentModelService
                                          .GetContractedViewModelLazyInitialize<IActivateLicenseWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard).AddLazyParameter(
                                              new LicenseImporter(licenseWizard, this._LicenseService))
                                          .LazyInitialize();
    }

    /// <summary>
    /// Again the activation page contract, here given a LicenseRevoker so that the page's operation
    /// revokes and uninstalls.
    /// </summary>
    private UIWizardItemViewModel CreateRevocationWizardItemUiContract(ILicenseWizardEx licenseWizard)
    {
        return (UIWizardItemViewModel)this._SimpleComponentModelService
                                          .GetContractedViewModelLazyInitialize<IActivateLicenseWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard).AddLazyParameter(
                                              new LicenseRevoker(licenseWizard, this._LicenseService))
                                          .LazyInitialize();
    }

    /// <summary>
    /// Transfer location page for the activation export; revocation resolves its own contract in
    /// the next factory.
    /// </summary>
    private UIWizardItemViewModel CreateSelectTransferLocationWizardItemUiContract(ILicenseWizardEx licenseWizard)
    {
        return (UIWizardItemViewModel)this._SimpleComponentModelService
                                          .GetContractedViewModelLazyInitialize<ISelectActivateTransferLocationWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard).LazyInitialize();
    }

    private UIWizardItemViewModel CreateSelectRevokeTransferLocationWizardItemUiContract(ILicenseWizardEx licenseWizard)
    {
        return (UIWizardItemViewModel)this._SimpleComponentModelService
                                          .GetContractedViewModelLazyInitialize<ISelectRevokeTransferLocationWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard)
                                          .LazyInitialize();
    }

    /// <summary>
    /// Activation and revocation exports share IGenerateRequestFileWizardItemUiContract and differ
    /// only in the generator. This one calls ExportActivationInformationAsync with the wizard as
    /// its context.
    /// </summary>
    private UIWizardItemViewModel CreateGenerateActivateRequestFileWizardItemUiContract(ILicenseWizardEx licenseWizard)
    {
        return (UIWizardItemViewModel)this._SimpleComponentModelService
                                          .GetContractedViewModelLazyInitialize<IGenerateRequestFileWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard).AddLazyParameter(
                                              new OfflineActivateRequestGenerator(licenseWizard, this._LicenseService))
                                          .LazyInitialize();
    }

    /// <summary>
    /// The same page as the activation export, given OfflineRevokeRequestGenerator, which exports
    /// revocation information and uninstalls.
    /// </summary>
    private UIWizardItemViewModel CreateGenerateRevokeRequestFileWizardItemUiContract(ILicenseWizardEx licenseWizard)
    {
        return (UIWizardItemViewModel)this._SimpleComponentModelService
                                          .GetContractedViewModelLazyInitialize<IGenerateRequestFileWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard).AddLazyParameter(
                                              new OfflineRevokeRequestGenerator(licenseWizard, this._LicenseService))
                                          .LazyInitialize();
    }

    /// <summary>
    /// Takes only the wizard. ImportLicenseWizardItemViewModel keeps it as its parent and ignores
    /// any later LazyInitialize call once it is initialized.
    /// </summary>
    private UIWizardItemViewModel CreateImportLicenseWizardItemUiContract(ILicenseWizardEx licenseWizard)
    {
        return (UIWizardItemViewModel)this._SimpleComponentModelService
                                          .GetContractedViewModelLazyInitialize<IImportLicenseWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard)
                                          .LazyInitialize();
    }

    /// <summary>
    /// Three parameters are added in this order: the wizard, activationId and entitlementId. The
    /// identifiers pass through as given, null included, and only the resolved page decides how to
    /// use them.
    /// </summary>
    private UIWizardItemViewModel CreateSelectLicenseToRevokeContract(ILicenseWizardEx licenseWizard, string activationId, string entitlementId)
    {
        return (UIWizardItemViewModel)this._SimpleComponentModelService
                                          .GetContractedViewModelLazyInitialize<ISelectLicenseToRevokeWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard)
                                          .AddLazyParameter(activationId)
                                          .AddLazyParameter(entitlementId)
                                          .LazyInitialize();
    }

    /// <summary>
    /// Like the selection factory, but with activationId alone after the wizard.
    /// </summary>
    private UIWizardItemViewModel CreateRevokePreparationWizardItemUiContract(ILicenseWizardEx licenseWizard, string activationId)
    {
        return (UIWizardItemViewModel)this._SimpleComponentModelService
                                          .GetContractedViewModelLazyInitialize<IRevokePreparationWizardItemUiContract>()
                                          .AddLazyParameter(licenseWizard)
                                          .AddLazyParameter(activationId)
                                          .LazyInitialize();
    }
}
