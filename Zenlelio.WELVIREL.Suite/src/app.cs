/*
 * Starts the WPF application: on startup it sets up resources and culture, resolves its services
 * from the component-model export provider, checks licensing prerequisites and then picks a start
 * mode from the command-line options (run a shortcut, tray, open-project URL or normal start with
 * splash). Every mode builds the main window through InitializeApp, which runs the persistence
 * check, starts background refreshes, blocks until the gateway service has initialized and starts
 * the TCP server whose stop is tied to dispatcher shutdown. Several failure paths end the process
 * with Environment.Exit instead of returning. Both logger fields are assigned in OnStartup before
 * InitializeApp or the persistence check reads them.
 */
namespace Zenlelio.WELVIREL.Suite;

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using TraceLevels = System.Diagnostics.SourceLevels;
using Texts = Zenlelio.WELVIREL.Suite.Resources.Texts;

/// <summary>
/// Interaktionslogik für "App.xaml"
/// </summary>
[ExcludeFromCodeCoverage]
public partial class App : Application
{
    /// <summary>
    /// Set in OnStartup and later read by InitializeApp, which passes it to the persistence check;
    /// it is null until OnStartup has run.
    /// </summary>
    private ILogger _Logger = null!;
    /// <summary>
    /// Created in OnStartup from the telemetry logger factory; the persistence check uses it, so it
    /// must be assigned before InitializeApp runs.
    /// </summary>
    private ITelemetryLogger<App> _TelemetryLogger = null!;

    /// <summary>
    /// Order matters here: resources and culture are set before any dialog is shown, so that the
    /// localized texts in the availability and persistence checks use the configured culture.
    /// </summary>
    private void OnStartup(object sender, StartupEventArgs e)
    {
        // Only critical data-binding trace messages reach the listeners; lower-level binding
        // diagnostics are suppressed.
        TraceSourceListener.SetLevel(TraceLevels.Critical, PresentationTraceSources.DataBindingSource);
        // Replaces the application's resources with an ApplicationResources instance; its
        // WorkspaceScaling and Culture are set further down, and the common dictionary is merged
        // into it.
        var appResources = new ApplicationResources { ColorScheme = EUIColorScheme.Blue, SpacingScheme = EUISpacingScheme.Small };
        this.Resources = appResources;

        // The contract must already be exported when startup begins; otherwise startup fails
        // immediately with InvalidOperationException.
        var simpleComponentModelService = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValueOrDefault<ISimpleComponentModelServiceViewInternalContract>()
                                          ?? throw new InvalidOperationException($"{typeof(ISimpleComponentModelServiceViewInternalContract)} is not available at this point");

        _Logger = simpleComponentModelService.GetExportedValue<ILoggerFactory>().CreateLogger("App");

        // Telemetry uses its own logger factory at Information level, separate from the plain
        // ILoggerFactory used for _Logger.
        var loggerFactory = simpleComponentModelService.GetExportedValue<Contracts.Services.ITelemetryLoggerFactoryServiceContract>()?.ExportLoggerFactory(LogLevel.Information)
                            ?? throw new InvalidOperationException($"{typeof(Contracts.Services.ITelemetryLoggerFactoryServiceContract)} is not available at this point");
        _TelemetryLogger = new TelemetryLogger<App>(loggerFactory);

        // CommonResources must be a ResourceDictionary; a missing service and a wrong type each
        // throw their own InvalidOperationException.
        var commonResources = (simpleComponentModelService.GetExportedValue<IApplicationServiceContract>()
                               ?? throw new InvalidOperationException($"{typeof(IApplicationServiceContract)} is not available at this point")).CommonResources as ResourceDictionary
                              ?? throw new InvalidOperationException($"{typeof(IApplicationServiceContract)} CommonResources dictionary is not available or has wrong type.");
        this.Resources.MergedDictionaries.Add(commonResources);
        appResources.WorkspaceScaling.DesiredWorkspaceZoom = 1.0;

        var commandLineOptions = simpleComponentModelService.GetExportedValue<ICommandLineOptionsServiceContract>()
                                 ?? throw new InvalidOperationException($"{typeof(ICommandLineOptionsServiceContract)} is not available at this point");
        var settingsService = simpleComponentModelService.GetExportedValue<ISettingsServiceContract>()
                              ?? throw new InvalidOperationException($"{typeof(ISettingsServiceContract)} is not available at this point");
        Window? mainWindow = default;
        // Tray mode needs the command-line option plus an accepted framework agreement whose
        // version check passes; if either settings check fails, the window is shown normally.
        var startInTrayMode = commandLineOptions.StartInTrayMode && settingsService.FrameworkVersionAgreed && settingsService.IsFrameworkAgreementVersionNewerOrEqual();

        var culture = settingsService.CultureInfo;
        // The culture is applied to the resources and to the current (UI) thread, so localization
        // calls made on this thread from here on use it.
        ApplicationResources.Instance.Culture = culture;
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;

        var suiteDialogService = simpleComponentModelService.GetExportedValue<Common.Services.ISuiteDialogServiceContract>()
                                 ?? throw new InvalidOperationException($"{typeof(Common.Services.ISuiteDialogServiceContract)} is not available at this point");

        // Ends the process before any window or splash exists when the license-info service
        // reports unavailability.
        CheckCodeMeterInstallation(simpleComponentModelService);

        // A URL takes precedence: with Url "x" and Execute "y", startWithUrl is true and
        // startWithExecute is false, so the shortcut is ignored.
        bool startWithUrl = !string.IsNullOrEmpty(commandLineOptions.Url);
        bool startWithExecute = !string.IsNullOrEmpty(commandLineOptions.Execute) && !startWithUrl;
        var showSplashForStart = false;
        if (startWithUrl)
        {
            var protocol = simpleComponentModelService.GetExportedValue<Common.Services.ISuiteProtocolServiceContract>()
                           ?? throw new InvalidOperationException(
                               $"{typeof(Common.Services.ISuiteProtocolServiceContract)} is not available at this point");
            // Only open-project URIs get the start splash; other URIs follow the tray or normal
            // path and are executed after the window exists.
            if (protocol.IsOpenProjectUri(commandLineOptions.Url!))
            {
                showSplashForStart = true;
            }
        }

        // Execute always takes this branch; tray mode takes it only without an open-project URL.
        // Tray mode with an open-project URL goes to the start-splash branch, and the window still
        // stays hidden at the Show check below.
        if ((startInTrayMode && showSplashForStart == false) || startWithExecute)
        {
            if (startWithExecute)
            {
                // This splash is not passed to InitializeApp, so it gets no progress messages and
                // stays open until the shortcut execution has finished.
                var splash = suiteDialogService.CreateStartApplicationSplashScreenDialog();
                splash.ShowInParallelThread();

                mainWindow = InitializeApp(simpleComponentModelService, settingsService, suiteDialogService);
                _Logger.LogTrace("Execute application by command line option");

                var shortcutService = simpleComponentModelService.GetExportedValue<Common.Services.IShortcutServiceContract>()
                                      ?? throw new InvalidOperationException($"{typeof(Common.Services.IShortcutServiceContract)} is not available at this point");

                // The execution is not awaited; its continuation runs on a thread-pool thread once
                // ExecuteAsync completes, after InitializeApp has already returned.
                _ = shortcutService.ExecuteAsync(commandLineOptions.Execute!)
                    .ContinueWith(executeTask =>
                    {
                        // On failure the splash is closed first so that the error box is not
                        // hidden behind it.
                        if (!executeTask.Result)
                        {
                            splash.Close();
                            splash.Dispose();
                            // Nulling the captured splash makes the final splash?.Dispose skip
                            // this already-disposed dialog.
                            splash = null;

                            var mainThreadService = simpleComponentModelService.GetExportedValue<IMainThreadServiceContract>()
                                                    ?? throw new InvalidOperationException($"{typeof(IMainThreadServiceContract)} is not available at this point");
                            // The continuation is off the UI thread, so the message box is
                            // marshalled through the main-thread service with StaAccess priority.
                            mainThreadService.Invoke(() =>
                            {
                                using var dialogService = suiteDialogService.CreateUIMessageBoxStandalone();
                                dialogService.Instruction = Texts.ApplicationExecuteError_Title;
                                dialogService.Text = Texts.ApplicationExecuteError_Description;
                                dialogService.Icon = EUIMessageBoxIcon.INFORMATION;
                                dialogService.AddButton(new UIMessageBoxButton(EUIMessageBoxButton.OK, Texts.Common_Button_Ok));
                                dialogService.ShowDialog();
                            }, Common.MainThreadPriority.StaAccess);
                        }

                        splash?.Dispose();
                    });
            }

            // In the execute path mainWindow is already set, so this only runs for plain tray
            // mode, which initializes without a splash.
            mainWindow ??= InitializeApp(simpleComponentModelService, settingsService, suiteDialogService);
        }
        else if (showSplashForStart)
        {
            // The using disposes the splash when this branch ends, after InitializeApp has
            // returned.
            using var splash = suiteDialogService.CreateStartApplicationSplashScreenDialog();
            splash.ShowInParallelThread();
            mainWindow = InitializeApp(simpleComponentModelService, settingsService, suiteDialogService, splash);
        }
        else
        {
            // A normal start uses the general splash dialog rather than the start-application
            // splash.
            using var splash = suiteDialogService.CreateSplashScreenDialog();
            splash.ShowInParallelThread();
            mainWindow = InitializeApp(simpleComponentModelService, settingsService, suiteDialogService, splash);
        }

        // The cursor service is created from the main window, so it can only be exported once
        // InitializeApp has returned.
        var uiCursorService = new UICursorService(mainWindow);
        simpleComponentModelService.ExportValue<IUICursorService>(uiCursorService);
        _Logger.LogTrace("UICursorService is exported.");

        // In tray mode the window is created and initialized but never shown here.
        if (!startInTrayMode)
        {
            mainWindow.Show();
        }

        // The URL is handed over only after the window exists and, outside tray mode, has been
        // shown; a parse or execution failure is only logged.
        if (startWithUrl)
        {
            _Logger.LogTrace("Execute application by command line option");

            var protocolService = simpleComponentModelService.GetExportedValue<Common.Services.ISuiteProtocolServiceContract>()
                                  ?? throw new InvalidOperationException($"{typeof(Common.Services.ISuiteProtocolServiceContract)} is not available at this point");

            if (protocolService.ParseAndExecute(commandLineOptions.Url!, false) == false)
            {
                _Logger.LogWarning("Could not parse or execute {uri} on start", commandLineOptions.Url);
            }
        }
    }

    /// <summary>
    /// Returns at once when the license-info service reports availability; otherwise it shows an
    /// information box and terminates the process, so the caller never continues in that case.
    /// </summary>
    private static void CheckCodeMeterInstallation(ISimpleComponentModelServiceContract simpleComponentModelService)
    {
        var codeMeterLicenseInfoService = simpleComponentModelService.GetExportedValue<ICodeMeterLicenseInfoServiceContract>();
        if (codeMeterLicenseInfoService.IsCodeMeterAvailable)
        {
            return;
        }

        using var codeMeterMsgDialog = simpleComponentModelService.GetExportedValue<Common.Services.ISuiteDialogServiceExContract>().CreateUIMessageBoxStandalone();
        codeMeterMsgDialog.Instruction = ResourcesLocalization.Localize(LocalizationKey.CodeMeter_Title, CultureInfo.CurrentUICulture);
        codeMeterMsgDialog.Text = ResourcesLocalization.Localize(LocalizationKey.CodeMeter_Text, CultureInfo.CurrentUICulture);
        codeMeterMsgDialog.AddButton(new UIMessageBoxButton(EUIMessageBoxButton.OK, ResourcesLocalization.Localize(LocalizationKey.Common_Button_Ok, CultureInfo.CurrentUICulture)));
        codeMeterMsgDialog.Icon = EUIMessageBoxIcon.INFORMATION;
        codeMeterMsgDialog.ShowDialog();

        // Environment.Exit ends the process with -1 right after the modal dialog closes; no
        // further startup code runs.
        Environment.Exit(-1);
    }

    /// <summary>
    /// Returns only when licensing is already persistent. Otherwise the user is asked; No exits
    /// with -1. Yes relaunches this executable elevated with --persistlicensing and waits: exit
    /// code 0 shows a success box, starts a new instance with --forcerestart and exits with 0; a
    /// non-zero code or a failed start shows the not-possible box and exits with -1.
    /// </summary>
    private void CheckThalesPersistence(ISimpleComponentModelServiceContract simpleComponentModelService, Common.Services.ISuiteDialogServiceContract dialogService, ISplashScreenDialog? splash, ILogger logger)
    {
        var thalesService = simpleComponentModelService.GetExportedValue<IThalesLicenseServiceContract>();
        if (thalesService.IsPersistent == false)
        {
            _TelemetryLogger.LogInformation(TelemetryEventIds.ApplicationLicenseEnforcementPersistent, "License Enforcement is not persistent on start of application");
            using (var dialog = dialogService.CreateUIMessageBoxStandalone())
            {
                dialog.Instruction = ResourcesLocalization.Localize(LocalizationKey.ThalesPersistence_Title, CultureInfo.CurrentUICulture);
                dialog.Text = ResourcesLocalization.Localize(LocalizationKey.ThalesPersistence_Text, CultureInfo.CurrentUICulture);
                dialog.Icon = EUIMessageBoxIcon.INFORMATION;
                dialog.QuestionText = ResourcesLocalization.Localize(LocalizationKey.ThalesPersistence_QuestionText, CultureInfo.CurrentUICulture);
                dialog.AddButton(new UIMessageBoxButton(EUIMessageBoxButton.YES, ResourcesLocalization.Localize(LocalizationKey.Common_Button_Yes, CultureInfo.CurrentUICulture), ResourcesLocalization.Localize(LocalizationKey.ApplicationSplashScreenDialog_Persistence_Yes, CultureInfo.CurrentUICulture)));
                dialog.AddButton(new UIMessageBoxButton(EUIMessageBoxButton.NO, ResourcesLocalization.Localize(LocalizationKey.Common_Button_No, CultureInfo.CurrentUICulture), ResourcesLocalization.Localize(LocalizationKey.ApplicationSplashScreenDialog_Persistence_No, CultureInfo.CurrentUICulture)));
                // The splash is closed so that the modal question is not covered; it is shown
                // again below while the elevated process runs.
                if (splash != null)
                {
                    splash.Close();
                }

                dialog.ShowDialog();
                if (dialog.Result == EUIMessageBoxResult.NO)
                {
                    logger.LogDebug("User denied to start persistence process");
                    Environment.Exit(-1);
                }
            }

            var processService = simpleComponentModelService.GetExportedValue<IProcessServiceContract>();
            var exePath = Environment.ProcessPath;
            // ProcessPath can be null or empty, in which case no relaunch is possible and the
            // process exits.
            if (string.IsNullOrEmpty(exePath))
            {
                logger.LogError("could not find suite exe");
                Environment.Exit(-1);
            }

            logger.LogDebug("Try start persistence");
            // The "runas" verb requests elevation, and verbs only take effect with UseShellExecute
            // set to true.
            var su = processService.Create(new ProcessStartInfo()
            {
                FileName = exePath,
                Arguments = "--persistlicensing",
                Verb = "runas",
                UseShellExecute = true
            });

            // started stays false if StartUnsafe throws; the exception is only logged and handled
            // as a failed start below.
            var started = false;
            try
            {
                if (splash != null)
                {
                    splash.ShowInParallelThread();
                }

                if (splash != null)
                {
                    splash.SetMessage(ResourcesLocalization.Localize(LocalizationKey.SplashScreen_Message_Persistence));
                }

                started = su.StartUnsafe();
            }
            catch (Exception ex)
            {
                logger.LogDebug(ex, "not possible to start persistence process");
            }

            // Built before the branch because both failure paths, a non-zero exit code and a
            // failed start, show the same dialog.
            using var notPossibleDialog = dialogService.CreateUIMessageBoxStandalone();
            notPossibleDialog.Instruction = ResourcesLocalization.Localize(LocalizationKey.ThalesPersistence_NotPossible_Title, CultureInfo.CurrentUICulture);
            notPossibleDialog.Text = ResourcesLocalization.Localize(LocalizationKey.ThalesPersistence_NotPossible_Text, CultureInfo.CurrentUICulture);
            notPossibleDialog.Icon = EUIMessageBoxIcon.INFORMATION;
            notPossibleDialog.QuestionText = ResourcesLocalization.Localize(LocalizationKey.Common_QuestionText_TryAgainOrCancel, CultureInfo.CurrentUICulture, ResourcesLocalization.Localize(LocalizationKey.Common_Button_Ok, CultureInfo.CurrentUICulture));
            notPossibleDialog.AddButton(new UIMessageBoxButton(EUIMessageBoxButton.OK, ResourcesLocalization.Localize(LocalizationKey.Common_Button_Ok, CultureInfo.CurrentUICulture)));

            if (started)
            {
                logger.LogDebug("persistence process started wait for exit");
                // Blocks the calling (UI) thread until the elevated process exits; the splash
                // keeps running on its own thread meanwhile.
                su.WaitForExit();
                logger.LogDebug("persistence process exited with code {exitCode}", su.ExitCode);
                if (su.ExitCode != 0)
                {
                    logger.LogDebug("not possible to create persistence");
                    if (splash != null)
                    {
                        splash.Close();
                    }

                    notPossibleDialog.ShowDialog();

                    Environment.Exit(-1);
                }
                else
                {
                    using var persistenceCreatedDialog = dialogService.CreateUIMessageBoxStandalone();
                    persistenceCreatedDialog.Instruction = ResourcesLocalization.Localize(LocalizationKey.ThalesPersistence_Created_Title, CultureInfo.CurrentUICulture);
                    persistenceCreatedDialog.Text = ResourcesLocalization.Localize(LocalizationKey.ThalesPersistence_Created_Text, CultureInfo.CurrentUICulture);
                    persistenceCreatedDialog.Icon = EUIMessageBoxIcon.SUCCESS;
                    persistenceCreatedDialog.QuestionText = ResourcesLocalization.Localize(LocalizationKey.Common_QuestionText_TryAgainOrCancel, CultureInfo.CurrentUICulture, ResourcesLocalization.Localize(LocalizationKey.Common_Button_Ok, CultureInfo.CurrentUICulture));
                    persistenceCreatedDialog.AddButton(new UIMessageBoxButton(EUIMessageBoxButton.OK, ResourcesLocalization.Localize(LocalizationKey.Common_Button_Ok, CultureInfo.CurrentUICulture)));

                    if (splash != null)
                    {
                        splash.Close();
                    }

                    persistenceCreatedDialog.ShowDialog();

                    // The new instance is launched with --forcerestart before this one exits with
                    // 0.
                    processService.Create(new ProcessStartInfo() { FileName = exePath, Arguments = "--forcerestart", UseShellExecute = true }).StartUnsafe();
                    Environment.Exit(0);
                }
            }
            else
            {
                if (splash != null)
                {
                    splash.Close();
                }

                notPossibleDialog.ShowDialog();
                Environment.Exit(-1);
            }
        }
    }

    /// <summary>
    /// Shared by every start mode; a splash, when given, receives progress messages. Steps run in
    /// order: verify culture, resolve the main view model and its view, run the persistence check
    /// (which may end the process), start background refreshes, wait for gateway initialization,
    /// call OnInitialization and finally start the TCP server.
    /// </summary>
    private Window InitializeApp(ISimpleComponentModelServiceViewInternalContract simpleComponentModelService, ISettingsServiceContract settingsService, Common.Services.ISuiteDialogServiceContract dialogService, ISplashScreenDialog? splash = default)
    {
        ArgumentNullException.ThrowIfNull(simpleComponentModelService, nameof(simpleComponentModelService));
        ArgumentNullException.ThrowIfNull(settingsService, nameof(settingsService));
        ArgumentNullException.ThrowIfNull(dialogService, nameof(dialogService));

        settingsService.VerifyCulture();

        splash?.SetMessage(ResourcesLocalization.Localize(LocalizationKey.SplashScreen_Message_Start, CultureInfo.CurrentUICulture));
        var mainUi = simpleComponentModelService.GetContractedViewModel<IMainUiContract>();

        // The view resolved for the main view model must be a Window, otherwise a plain Exception
        // is thrown.
        var mainWindow = simpleComponentModelService.GetView(mainUi) as Window ?? throw new Exception("MainView can not be instantiated");

        CheckThalesPersistence(simpleComponentModelService, dialogService, splash, _Logger);

        // The splash always shows the oldest outstanding message: add A then B shows A; removing A
        // shows B; removing B leaves the count at 0, so the splash keeps the text B.
        var msgList = new ThreadSafeObservableCollection<string>();
        void AddMsgToSplashScreen(string msg)
        {
            msgList.Add(msg);
            if (msgList.Count > 0)
            {
                splash?.SetMessage(msgList[0]);
            }
        }

        void RemoveMsgToSplashScreen(string msg)
        {
            msgList.Remove(msg);
            if (msgList.Count > 0)
            {
                splash?.SetMessage(msgList[0]);
            }
        }

        var networkStateService = simpleComponentModelService.GetExportedValue<INetworkStateServiceContract>();
        // These refreshes are started and not awaited; the network service is optional here
        // because of the null-conditional call.
        _ = networkStateService?.RefreshNetworkStateAsync().ConfigureAwait(false);

        var softwareInstallationService = simpleComponentModelService.GetExportedValue<ISoftwareInstallationServiceContract>();
        _ = softwareInstallationService.ResumeAsync().ConfigureAwait(false);

        var environmentService = simpleComponentModelService.GetExportedValue<Common.Services.IEnvironmentServiceContractExt>();
        _ = environmentService.RefreshEnvironmentVariablesAsync().ConfigureAwait(false);

        // Blocks until the whole chain ends. Each ContinueWith runs regardless of the previous
        // task's outcome, so the message is removed even when Initialize throws, and WaitAll only
        // observes the last task.
        Task.WaitAll(
            Task.Factory.StartNew(() => AddMsgToSplashScreen(Texts.SplashScreen_Message_CheckLicenseTickets))
            .ContinueWith(_ => simpleComponentModelService.GetExportedValue<ICodeMeterGatewayServiceContract>().Initialize())
            .ContinueWith(_ => RemoveMsgToSplashScreen(Texts.SplashScreen_Message_CheckLicenseTickets))
        );

        // Replaces whatever message the gateway step left on the splash before view-model
        // initialization starts.
        splash?.SetMessage(ResourcesLocalization.Localize(LocalizationKey.SplashScreen_Message_Init, CultureInfo.CurrentUICulture));
        // The callback forwards each status text from the view model's initialization to the
        // splash, if there is one.
        mainUi.OnInitialization(null, s => splash?.SetMessage(s));

        // The license refresh is started and not awaited.
        _ = simpleComponentModelService.GetExportedValue<ILicenseServiceContract>().RefreshAsync();

        // init in background
        var softwareDataService = simpleComponentModelService.GetExportedValue<ISoftwareDataServiceContract>();
        // Notification setup and the security-update check run once the refresh task completes, in
        // whatever state it ends.
        _ = softwareDataService.RefreshAsync(forceRefresh: true, downloadUpdateSource: true).ContinueWith(t =>
          {
              simpleComponentModelService.GetExportedValue<INotificationServiceExContract>().Initialize();
              softwareDataService.CheckForSecurityUpdates();
          });

        // The server is started without awaiting, so the window can be returned while it runs.
        var sslTcpServerService = simpleComponentModelService.GetExportedValue<ISslTcpServerServiceContract>() ?? throw new InvalidOperationException($"{typeof(Contracts.Services.ISslTcpServerServiceContract)} is not available at this point");
        sslTcpServerService.RunAsync();
        // On dispatcher shutdown the server is stopped with a 5-second timeout, and the handler
        // blocks until StopAsync completes.
        Dispatcher.ShutdownStarted += (_, _) => sslTcpServerService.StopAsync(TimeSpan.FromSeconds(5)).Wait();

        // Registers the window as the application's MainWindow before it is returned to OnStartup.
        MainWindow = mainWindow;

        return mainWindow;
    }
}
