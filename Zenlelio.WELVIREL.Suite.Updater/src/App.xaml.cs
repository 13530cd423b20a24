/*
 * Runs the suite updater once at WPF startup and then ends the process. It builds the composition
 * container, opens a file logger at Information level and parses the command line, then reopens
 * the logger if another level was requested and applies the requested culture. It registers a
 * dialog service and a null telemetry logger factory in the container, shows a splash screen while
 * SuiteUpdater runs the update, and shows a message box for a failure or for a partial success
 * that carries a message. Once the try block is entered, every outcome reaches the finally block,
 * which waits, disposes the logger factory and the container, and exits with one of four exit
 * codes.
 */
using CommandLine;

using Microsoft.Extensions.Logging;

using System.ComponentModel.Composition.Hosting;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.Updater.Services;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows;

namespace Zenlelio.WELVIREL.Suite.Updater
{
    [ExcludeFromCodeCoverage]
    public partial class App : Application
    {
        #region Private Constants

        /// <summary>
        /// Both logger exports use this same file name, so a re-export at a different level still
        /// writes to SuiteUpdater.log.
        /// </summary>
        private const string _LOG_FILE_NAME = "SuiteUpdater.log";

        /// <summary>
        /// These codes go to Environment.Exit: 0 on success, -1 when the command line cannot be
        /// parsed, -2 when the update is neither successful nor partially successful, and -3 when
        /// an exception reaches the catch block.
        /// </summary>
        private const int _EXIT_CODE_SUCCESS = 0;
        private const int _EXIT_CODE_WRONG_ARGS = -1;
        private const int _EXIT_CODE_UPDATE_FAILED = -2;
        private const int _EXIT_CODE_EXCEPTION = -3;
        /// <summary>
        /// The value is in milliseconds: 2 * 1000 = 2000 ms of blocking wait before the logger
        /// factory is disposed.
        /// </summary>
        private const int _LOGGER_CLEANING_DELAY = 2 * 1000;

        #endregion

        #region Protected Methods

        /// <summary>
        /// Exceptions thrown before the try block, such as a missing logger factory service, bypass
        /// the catch and finally blocks below, so they get no exit code from this method.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            // Call the base method.
            base.OnStartup(e);

            // The theme (Zenlelio.WELVIREL.UI.Windows styles, templates and the dialogs' DataTemplates) reaches the updater's
            // windows through the application resources, as in the main program (app.cs).
            Resources = new ApplicationResources { ColorScheme = EUIColorScheme.Blue, SpacingScheme = EUISpacingScheme.Small };

            // Initialize the dependency injection components.
            SimpleComponentModelHelper.CompositionContainerInitialiser = new SimpleComponentModelContainerFactory()
                    .AddAssembly(typeof(App).Assembly)
                    .AddModule(SuiteModuleName.SuiteCommon)
                    .AddModule(SuiteModuleName.SuiteContracts)
                    .AddModule(SuiteModuleName.SuiteModels)
                    .AddModule(SuiteModuleName.SuiteFileVerification)
                    .AddModule(SuiteModuleName.SuiteViews)
                    .AddModule(SuiteModuleName.SuiteResources)
                    .AddModule(SuiteModuleName.SuiteData)
                    .Create(CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe);

            // This lookup only works after the container initialiser above is set. A null result
            // from GetExportedValueOrDefault is turned into an InvalidOperationException.
            var loggerFactoryService = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValueOrDefault<ILoggerFactoryServiceContract>()
                                       ?? throw new InvalidOperationException($"{typeof(ILoggerFactoryServiceContract)} is not available at this point");

            // The first logger uses Information because the requested level is not known until the
            // arguments are parsed, and parse errors still have to be logged.
            var loggerFactory = loggerFactoryService.ExportLoggerFactory(LogLevel.Information, _LOG_FILE_NAME) ?? throw new InvalidOperationException($"{typeof(ILoggerFactory)} is not available at this point");
            var logger = loggerFactory.CreateLogger<App>();
            logger.LogInformation("Start of Suite updater process");

            // Null event args become an empty array, which fails parsing because of the required
            // options and leads to exit code -1.
            var commandlineArgs = e?.Args ?? [];
            logger.LogInformation("Commandline options: {args}", string.Join(" ", commandlineArgs));

            var exitCode = _EXIT_CODE_SUCCESS;
            try
            {
                var cmdLineArgs = ParseCommandLineArguments(commandlineArgs, logger);
                if (cmdLineArgs == null)
                {
                    logger.LogError("Failed to parse options");
                    exitCode = _EXIT_CODE_WRONG_ARGS;
                }
                else
                {
                    // The factory is exported again only when the levels differ. For example,
                    // --loglevel=Debug against a minimum of Information yields a new factory and
                    // logger, and later code uses that pair.
                    if (cmdLineArgs.LogLevel != loggerFactoryService.MinimumLogLevel)
                    {
                        loggerFactory = loggerFactoryService.ExportLoggerFactory(cmdLineArgs.LogLevel, _LOG_FILE_NAME) ?? throw new InvalidOperationException($"{typeof(ILoggerFactory)} is not available at this point");
                        logger = loggerFactory.CreateLogger<App>();
                    }

                    // The options are written through CommandLineArguments.ToString, one "Name =
                    // value" line per property.
                    logger.LogInformation("Using final settings{newline}: {options}", Environment.NewLine, cmdLineArgs);

                    // Set the correct ui culture.
                    var culture = CultureInfo.GetCultureInfo(cmdLineArgs.Culture);
                    // The culture is set before any dialog is created, so the splash and message
                    // box texts follow it. An unknown culture name makes GetCultureInfo throw,
                    // which ends in exit code -3.
                    ApplicationResources.Instance.Culture = culture;
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;

                    // Create the dialog service.
                    using var dialogService = new SuiteDialogService();
                    var compositionContainer = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValueOrDefault<ISimpleComponentModelServiceContract>()
                                               ?? throw new InvalidOperationException($"{typeof(ISimpleComponentModelServiceContract)} is not available at this point");

                    // The dialog service and telemetry factory are registered before the services
                    // below are resolved, so those services can import them.
                    compositionContainer.ExportValue<ISuiteMessageBoxDialogServiceContract>(dialogService);
                    compositionContainer.ExportValue<ITelemetryLoggerFactory>(new NullTelemetryLoggerFactory());

                    SuiteUpdater updater;
                    UpdateResult updateResult;
                    // Disposing the splash closes it when ExecuteUpdateAsync returns or throws, so
                    // it is gone before any result message box is shown.
                    using (var splash = dialogService.ShowSplashScreen())
                    {
                        var rpcService = compositionContainer.GetExportedValue<IWindowRemoteProcedureCallServiceContract>();
                        var suiteProcessService = compositionContainer.GetExportedValue<IProcessServiceContract>();
                        var optionsFactoryService = compositionContainer.GetExportedValue<ICommandLineOptionsFactoryServiceContract>() 
                            ?? throw new InvalidOperationException($"{typeof(ICommandLineOptionsFactoryServiceContract)} is not available at this point");
                        var settingsService = compositionContainer.GetExportedValue<ISuiteUpdaterSettingsServiceContract>();

                        // The chosen log level is passed on as a "--loglevel=<level>" option string.
                        optionsFactoryService.ExportService([$"--loglevel={cmdLineArgs.LogLevel}"]);

                        var jobFactoryService = compositionContainer.GetExportedValue<IInstallationJobFactoryServiceContract>();
                        // The splash wrapper is passed in so the updater can change the splash
                        // message while it works.
                        updater = new SuiteUpdater(loggerFactory, splash, suiteProcessService, jobFactoryService, rpcService, settingsService, cmdLineArgs);
                        updateResult = await updater.ExecuteUpdateAsync();
                    }

                    // Any state other than Successful or PartiallySuccessful counts as failure:
                    // the error is shown, the suite process is started through the updater, and
                    // the exit code becomes -2.
                    if (updateResult.Success != UpdateState.Successful && updateResult.Success != UpdateState.PartiallySuccessful)
                    {
                        dialogService.ShowErrorMessage(Texts.SuiteUpdater_Message_ErrorTitle, updateResult.Message);

                        updater.StartSuiteProcess();
                        exitCode = _EXIT_CODE_UPDATE_FAILED;
                    }
                    else if (updateResult.Success == UpdateState.PartiallySuccessful && !string.IsNullOrEmpty(updateResult.Message))
                    {
                        // A partial success shows a dialog only when it has a message, and a full
                        // success shows nothing.
                        dialogService.ShowInformationMessage(Texts.SuiteUpdater_Header_UpdateSuccess, updateResult.Message);
                    }
                }

                logger.LogInformation("Finished Suite updater process");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to execute updater");
                exitCode = _EXIT_CODE_EXCEPTION;
            }
            finally
            {
                // This blocks the UI thread for the whole delay before the logger factory is
                // disposed.
                Task.Delay(_LOGGER_CLEANING_DELAY)
                    .Wait();
                loggerFactory.Dispose();

                // The container is disposed after the logger factory.
                SimpleComponentModelHelper.Instance.Dispose();

                // Environment.Exit does not return, so the process ends here with the chosen code.
                Environment.Exit(exitCode);
            }
        }

        /// <summary>
        /// Returns null when parsing fails, after the errors are logged. Help and error text also
        /// goes to Console.Out.
        /// </summary>
        private static CommandLineArguments? ParseCommandLineArguments(string[] args, ILogger logger)
        {
            using var parser = new Parser(settings =>
            {
                // Enum values match in any case, so --loglevel=debug binds to LogLevel.Debug.
                settings.CaseInsensitiveEnumValues = true;
                settings.HelpWriter = Console.Out;
            });

            var parserResult = parser.ParseArguments<CommandLineArguments>(args)
                                     .WithNotParsed(errors => { logger.LogError("Failed to parse command line parameters for following errors. {errors}", string.Join(", ", errors)); });

            // A NotParsed result includes help and version requests as well as invalid input, and
            // all of them give null.
            if ( parserResult.Tag == ParserResultType.NotParsed )
            {
                return null;
            }

            // The failure branch of MapResult cannot be reached after the check above, so the
            // null-forgiving operator is used.
            return parserResult.MapResult(o => o, _ => null)!;
        }
        #endregion
    }
}
