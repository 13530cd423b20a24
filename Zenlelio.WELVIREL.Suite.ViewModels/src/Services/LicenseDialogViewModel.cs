namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

/// <summary>
/// The view model for a dialog to enter, view or manage given licenses.
/// </summary>
[ViewModelExport(typeof(ILicenseDialogUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
[ExcludeFromCodeCoverage]
internal class LicenseDialogViewModel : LicenseDialogBaseViewModel, ILicenseDialogUiContract,
                                        ILazyInitialization<ValueTuple<LicenseWizardMode>>
{
    private readonly ISuiteDialogServiceExContract _SuiteDialogService;
    private readonly IEnvironmentServiceContract _EnvironmentServiceContract;
    private readonly ILicenseWizardItemsProvider _LicenseActivationWizardItemsProvider;
    private readonly ILicenseServiceContract _LicenseServiceContract;
    private readonly ILoggerFactory _LoggerFactory;
    private readonly ICommandLineOptionsServiceContract _CommandLineOptionsService;
    private LicenseWizardMode _Mode;
    private readonly Logger<LicenseDialogViewModel> _Logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="LicenseDialogViewModel"/> class.
    /// </summary>
    /// <param name="suiteDialogService">The dialog service contract.</param>
    /// <param name="environmentServiceContract">The environment service contract.</param>
    /// <param name="directoryService">A service to provide directory services.</param>
    /// <param name="licenseActivationWizardItemsProvider">The license activation and revocation provider to use.</param>
    /// <param name="licenseServiceContract">The license service.</param>
    /// <param name="loggerFactory">A factory to create type safe loggers.</param>
    /// <param name="commandLineOptionsService">A service containing command line information.</param>
    [ImportingConstructor]
    public LicenseDialogViewModel([Import] ISuiteDialogServiceExContract suiteDialogService,
                                  [Import] IEnvironmentServiceContract environmentServiceContract, [Import] IDirectoryServiceContract directoryService,
                                  [Import] ILicenseWizardItemsProvider licenseActivationWizardItemsProvider,
                                  [Import] ILicenseServiceContract licenseServiceContract, [Import] ILoggerFactory loggerFactory,
                                  [Import] ICommandLineOptionsServiceContract commandLineOptionsService)
        : base(suiteDialogService)
    {
        this._SuiteDialogService = suiteDialogService;
        this._EnvironmentServiceContract = environmentServiceContract;
        this._LicenseActivationWizardItemsProvider = licenseActivationWizardItemsProvider;
        this._LicenseServiceContract = licenseServiceContract;
        this._LoggerFactory = loggerFactory;
        this._CommandLineOptionsService = commandLineOptionsService;
        this._Logger = new Logger<LicenseDialogViewModel>(loggerFactory);
        this._Logger.LogTrace("ViewModel is created");
    }

    /// <summary>
    /// Performs lazy initialization.
    /// </summary>
    /// <param name="parameters">The callers parameters.</param>
    public void LazyInitialize(ValueTuple<LicenseWizardMode> parameters)
    {
        // The mode is fixed by the first call; later calls with another mode have no effect.
        if (this.IsInitialized)
        {
            return;
        }

        this._Mode = parameters.Item1;
        this.IsInitialized = true;
    }

    /// <summary>
    /// Gets a value indicating whether the view model is initialized. Otherwise the view model is not properly initialized.
    /// </summary>
    public bool IsInitialized { get; private set; }

    /// <inheritdoc />
    protected override ILicenseWizard CreateWizard()
    {
        // Online mode is used if the service reports online, if the command line forces it, or if
        // Control alone is held while the wizard is first built. The modifier check must match
        // exactly, so Ctrl+Shift does not force online.
        var isOnline = this._LicenseServiceContract.IsOnline || this._CommandLineOptionsService.ForceOnlineLicensing ||
                       Keyboard.Modifiers == ModifierKeys.Control;
        // The keyboard state is read again here, so the log line and the online decision can
        // differ if the keys change between the two reads.
        if (Keyboard.Modifiers == ModifierKeys.Control)
        {
            this._Logger.LogDebug("User pressed ctrl key while opening the dialog");
        }

        // The wizard takes the mode set in LazyInitialize; if LazyInitialize has not run yet, the
        // default enum value is used.
        var instance = new LicenseWizardViewModel(this._Mode, this._SuiteDialogService, this._EnvironmentServiceContract,
                                                  this._LicenseActivationWizardItemsProvider, this._LoggerFactory, isOnline);
        return instance;
    }
}
