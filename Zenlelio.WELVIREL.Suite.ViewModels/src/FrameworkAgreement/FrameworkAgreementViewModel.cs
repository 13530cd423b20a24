using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.FrameworkAgreement;

[ViewModelExport(typeof(IFrameworkAgreementUiContract))]
internal class FrameworkAgreementViewModel : UIViewModel, IFrameworkAgreementUiContract, ILazyInitialization<ValueTuple<Action>>
{
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IApplicationServiceContract _ApplicationService;
    private Action _ContinueAction;
    private bool _IsFrameworkAgreementAccepted;
    private readonly DelegateCommand _ContinueCommand;

    private readonly ILogger<FrameworkAgreementViewModel> _Logger;

    #region constructors

    /// <summary>Initializes a new instance of the <see cref="FrameworkAgreementViewModel"/> class.</summary>
    /// <param name="settingsService">The settings service.</param>
    /// <param name="loggerFactory">The logger factory.</param>
    /// <param name="applicationService">The application service.</param>
    [ImportingConstructor]
    public FrameworkAgreementViewModel([Import] ISettingsServiceContract settingsService, [Import] ILoggerFactory loggerFactory, [Import] IApplicationServiceContract applicationService)
    {
        _Logger = new Logger<FrameworkAgreementViewModel>(loggerFactory);
        _SettingsService = settingsService;
        _ApplicationService = applicationService;

        FrameworkAgreementFilePath = settingsService.FrameworkAgreementFileName;

        CancelCommand = new DelegateCommand(OnClose);
        // Continue stays disabled until the checkbox is ticked; the setter below re-queries this
        // predicate.
        _ContinueCommand = new DelegateCommand(OnContinue, () => IsFrameworkAgreementAccepted);
    }
    #endregion

    #region methods
    /// <inheritdoc />
    public void LazyInitialize(ValueTuple<Action> parameters)
    {
        // Repeated calls are ignored, so the first continue action supplied wins.
        if (IsInitialized)
        {
            return;
        }

        // A null action is rejected here, leaving IsInitialized false so a later call can retry.
        _ContinueAction = parameters.Item1 ?? throw new ArgumentNullException(nameof(parameters), $"{nameof(parameters.Item1)} was null");
        IsInitialized = true;

        // there is currently nothing to do here, so everything is ready to be initialized
        // if something is asynchronous, IsInitialized should be set to true after this is done
    }

    private void OnClose()
    {
        _Logger.LogInformation("Closed framework agreement screen - application is shutting down");
        // Cancelling the agreement ends the whole application rather than just closing this
        // screen.
        _ApplicationService.Shutdown();
    }

    private void OnContinue()
    {
        // The agreed version is a fixed timestamp string; the same literal is logged below, so
        // both must change together.
        _SettingsService.FrameworkAgreementVersion = "2024-08-09T00:00:00Z";
        _SettingsService.FrameworkVersionAgreed = true;
        // Settings are written before the continue action runs, so the next screen already sees
        // the agreement as accepted. Null only if Continue runs before LazyInitialize.
        _ContinueAction?.Invoke();
        
        _Logger.LogInformation("Closed framework agreement screen with settings {agreed} and version {version}", true, "2024-08-09T00:00:00Z");
    }
    #endregion

    #region properties

    /// <summary>
    /// Gets or sets a value indicating whether the framework agreement is accepted.
    /// </summary>
    public bool IsFrameworkAgreementAccepted
    {
        get => _IsFrameworkAgreementAccepted;
        set
        {
            if (SetProperty(ref _IsFrameworkAgreementAccepted, value))
            {
                // Raised only when the value actually changed, so bound buttons refresh their
                // enabled state without redundant events.
                _ContinueCommand.RaiseCanExecuteChanged();
            }
        }
    }

    /// <summary>Gets the path to the framework agreement file.</summary>
    public string FrameworkAgreementFilePath { get; }

    /// <summary>Gets the command to cancel the framework agreement and close the application.</summary>
    public System.Windows.Input.ICommand CancelCommand { get; }

    /// <summary>Gets the command to continue to the main application.</summary>
    public System.Windows.Input.ICommand ContinueCommand => _ContinueCommand;

    /// <inheritdoc />
    public bool IsInitialized { get; private set; }
    #endregion
}
