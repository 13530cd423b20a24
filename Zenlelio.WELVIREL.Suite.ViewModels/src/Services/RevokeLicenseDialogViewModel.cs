/*
 * Backs the revoke-license dialog, with a new instance created for each request. LazyInitialize
 * records the wizard mode and the activation and entitlement identifiers. CreateWizard then builds
 * a LicenseWizardViewModel from those stored values and the imported services. If CreateWizard
 * runs before LazyInitialize, the wizard gets the default mode and null identifiers.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

[ViewModelExport(typeof(IRevokeLicenseDialogUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
[ExcludeFromCodeCoverage]
internal class RevokeLicenseDialogViewModel : LicenseDialogBaseViewModel, IRevokeLicenseDialogUiContract, ILazyInitialization<(LicenseWizardMode mode, string activationId, string entitlementId)>
{
    private readonly ISuiteDialogServiceExContract _SuiteDialogService;
    private readonly IEnvironmentServiceContract _EnvironmentServiceContract;
    private readonly ILicenseWizardItemsProvider _LicenseActivationWizardItemsProvider;
    private readonly ILicenseServiceContract _LicenseServiceContract;
    private readonly ILoggerFactory _LoggerFactory;
    /// <summary>
    /// These are written once by LazyInitialize and read by CreateWizard; until then they hold
    /// their default values.
    /// </summary>
    private LicenseWizardMode _Mode;
    private string _ActivationId;
    private string _EntitlementId;

    /// <summary>
    /// The dialog service goes both to the base constructor and to a field, so CreateWizard can
    /// pass it on to the wizard.
    /// </summary>
    [ImportingConstructor]
    public RevokeLicenseDialogViewModel([Import] ISuiteDialogServiceExContract suiteDialogService, [Import] IEnvironmentServiceContract environmentServiceContract, [Import] IDirectoryServiceContract directoryService, [Import] ILicenseWizardItemsProvider licenseActivationWizardItemsProvider, [Import] ILicenseServiceContract licenseServiceContract, [Import] ILoggerFactory loggerFactory) 
        : base(suiteDialogService)
    {
        _SuiteDialogService = suiteDialogService;
        _EnvironmentServiceContract = environmentServiceContract;
        _LicenseActivationWizardItemsProvider = licenseActivationWizardItemsProvider;
        _LicenseServiceContract = licenseServiceContract;
        _LoggerFactory = loggerFactory;
    }

    public void LazyInitialize((LicenseWizardMode mode, string activationId, string entitlementId) parameters)
    {
        // Only the first call takes effect, so later calls with other parameters are ignored and
        // an instance cannot be re-targeted to another license.
        if (IsInitialized)
        {
            return;
        }

        _Mode = parameters.mode;
        _ActivationId = parameters.activationId;
        _EntitlementId = parameters.entitlementId;

        IsInitialized = true;
    }

    /// <summary>
    /// IsOnline is read when the wizard is built, not when the dialog is initialized, so the wizard
    /// sees the license service's connectivity at that moment.
    /// </summary>
    protected override ILicenseWizard CreateWizard() => new LicenseWizardViewModel(_Mode, _SuiteDialogService, _EnvironmentServiceContract, _LicenseActivationWizardItemsProvider, _LoggerFactory, _LicenseServiceContract.IsOnline, _ActivationId, _EntitlementId);

    public bool IsInitialized { get; private set; }
}
