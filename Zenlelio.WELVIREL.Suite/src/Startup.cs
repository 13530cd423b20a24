/*
 * Boots the desktop application. It builds a composition container from a fixed module list and
 * resolves the logging and command-line services from it. It then either ends early or creates and
 * runs the WPF App. It ends early for support-data collection, licensing persistence, a
 * non-negative code from the command-line factory, or a second instance that hands its request to
 * the running one. A named semaphore marks the first instance and stays open until App.Run
 * returns. Services, tray, telemetry and loggers are torn down in the dispatcher's ShutdownStarted
 * handler, and the finally block disposes logging and the container and then ends the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Logging;
using Zenlelio.WELVIREL.UI.Windows;
using VelvoTro.TelemetryNetCommon.Contracts;
using VelvoTro.TelemetryNetReader;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Zenlelio.WELVIREL.Suite
{
	/// <summary>
	/// A class that get executed as startup class.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static class Startup
	{
		#region Constants

		/// <summary>
		/// Two seconds, used as the wait that lets loggers flush in three places: the finally
		/// block, the shutdown handler and the support-data path.
		/// </summary>
		private const int _LOGGER_CLEANING_DELAY = 2 * 1000;

		#endregion

		#region Fields

		/// <summary>
		/// Set only once the telemetry logger factory has been resolved; it stays null if startup
		/// fails earlier, which is why the catch block calls it with a null-conditional.
		/// </summary>
		private static ILogger _TelemetryLogger;

		#endregion

		#region Main

		/// <summary>
		/// Main entry point for the Suite application.
		/// </summary>
		/// <param name="args">Command-line arguments.</param>
		[STAThread]
		public static void Main(string[] args)
		{
			// No callbacks are passed, so the process ends through Environment.Exit with the
			// computed exit code.
			Initialize(args);
		}

		/// <summary>
		/// Initializes the Suite application.
		/// </summary>
		/// <param name="args">Command-line arguments.</param>
		/// <param name="configure">If non-null, an action invoked before creating the application started by the composition container.</param>
		/// <param name="servicesAccessorCreatedCallback">If non-null, an action invoked after a service accessor was created.</param>
		/// <param name="appCreatedCallback">If non-null, an action invoked after the application was created.</param>
		/// <param name="exitAction">If non-null, an action invoked after ending the application. This action defaults to <see cref="Environment.Exit(int)"/>.</param>
		[STAThread]
		internal static void Initialize(string[] args, Action<IStartupServicesBuilder> configure = null, Action<IServicesAccessor> servicesAccessorCreatedCallback = null, Action<Application> appCreatedCallback = null, Action<int> exitAction = null)
		{
			ConsoleManager.Redirect();

			// Starts negative because a negative value is what lets the UI path run; the same
			// value is reported as the failure code from the catch block.
			int exitCode = -1;

			#region initialize

			// create the container (Composition) first
			var componentModelContainerFactory = new SimpleComponentModelContainerFactory()
				// the following may get added and they are only used at runtime
				.AddModule(SuiteModuleName.SuiteBase)
				.AddModule(SuiteModuleName.SuiteCodeMeterApi)
				.AddModule(SuiteModuleName.SuiteCommon)
				.AddModule(SuiteModuleName.SuiteContracts)
				.AddModule(SuiteModuleName.SuiteData)
				.AddModule(SuiteModuleName.SuiteFileVerification)
				.AddModule(SuiteModuleName.SuiteModels)
				.AddModule(SuiteModuleName.SuiteResources)
				.AddModule(SuiteModuleName.SuiteThalesApi)
				.AddModule(SuiteModuleName.SuiteUiContracts)
				.AddModule(SuiteModuleName.SuiteViewModels)
				.AddModule(SuiteModuleName.SuiteViews)
				.AddModule(SuiteModuleName.SuiteSystemNotifications);

			// Runs before Create so that any replacements or exclusions made through the builder
			// are part of the container that gets built.
			configure?.Invoke(new StartupServicesBuilder(componentModelContainerFactory));

			// DisableSilentRejection makes composition fail with an error instead of silently
			// dropping parts whose imports cannot be satisfied; IsThreadSafe lets the container be
			// used from more than one thread.
			SimpleComponentModelHelper.CompositionContainerInitialiser = componentModelContainerFactory.Create(CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe);

			// These lookups happen before the try block, so a missing logger factory or component
			// model service throws out of Initialize without reaching the catch or finally.
			var loggerFactoryService = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValueOrDefault<ILoggerFactoryServiceContract>() ?? throw new InvalidOperationException($"{typeof(ILoggerFactoryServiceContract)} is not available at this point");
			// The first factory is built at Information level and is replaced further down if the
			// command line asks for another level.
			var loggerFactory = loggerFactoryService.ExportLoggerFactory(LogLevel.Information) ?? throw new InvalidOperationException($"{typeof(ILoggerFactory)} is not available at this point");

			var logger = loggerFactory.CreateLogger(nameof(Startup));

			logger.LogInformation("Start of Suite process");

			var simpleComponentModelService = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValueOrDefault<ISimpleComponentModelServiceContract>() ?? throw new InvalidOperationException($"{typeof(ISimpleComponentModelServiceContract)} is not available at this point");

			logger.LogTrace("Got SimpleComponentModelService");

			try
			{
				// telemetry-logger uses DiagnosticLogger
#pragma warning disable CA2000 // Dispose the objects before losing scope
				var telemetryLoggerFactory = simpleComponentModelService.GetExportedValue<ITelemetryLoggerFactoryServiceContract>()?.ExportLoggerFactory(LogLevel.Information) ?? throw new InvalidOperationException($"{typeof(ITelemetryLoggerFactoryServiceContract)} is not available at this point");
#pragma warning restore CA2000 // Dispose the objects before losing scope

				// The command-line factory parses args and returns a code; only a negative result
				// lets the application go on to the UI path, and any other value becomes the
				// process exit code.
				exitCode = (simpleComponentModelService.GetExportedValue<ICommandLineOptionsFactoryServiceContract>() ?? throw new InvalidOperationException($"{typeof(ICommandLineOptionsFactoryServiceContract)} is not available at this point")).ExportService(args);

				servicesAccessorCreatedCallback?.Invoke(new ServicesAccessor(simpleComponentModelService));

				#endregion

				#region preparing

				_TelemetryLogger = telemetryLoggerFactory.CreateLogger(typeof(Startup));

				logger.LogTrace("Telemetry logger is created");

				logger.LogTrace("Getting CommandLineOptionsService");

				var commandLineOptionsService = simpleComponentModelService.GetExportedValue<ICommandLineOptionsServiceContract>() ?? throw new InvalidOperationException($"{typeof(ICommandLineOptionsServiceContract)} is not available at this point");

				logger.LogTrace("Check LoggerFactory logLevel");

				// Rebuilds the factory and the Startup logger only when the requested level
				// differs, so later trace messages follow the command-line level.
				if (commandLineOptionsService.LogLevel != loggerFactoryService.MinimumLogLevel)
				{
					loggerFactory = loggerFactoryService.ExportLoggerFactory(commandLineOptionsService.LogLevel) ?? throw new InvalidOperationException($"{typeof(ILoggerFactory)} is not available at this point");
					logger = loggerFactory.CreateLogger(nameof(Startup));

					logger.LogTrace("LoggerFactory is updated with {logLevel}", commandLineOptionsService.LogLevel);
				}

				logger.LogTrace("Check CollectSupportData");

				// Both helpers may end the process with Environment.Exit, so they run before the
				// single-instance check and before any UI exists; if both options are set,
				// support-data collection exits first and licensing persistence never runs.
				ExecuteCollectSupportDataFromCommandLine(simpleComponentModelService, commandLineOptionsService, logger, loggerFactory);

				logger.LogTrace("Check PersistLicensing");

				ExecutePersistLicensingFromCommandLine(simpleComponentModelService, commandLineOptionsService, logger, loggerFactory);

				if (exitCode < 0)
				{
					// One instance is exported under two contracts, so both resolve to the same
					// listener object.
					var uiWeakEventListenerService = new UIWeakEventListenerService();
					simpleComponentModelService.ExportValue<IUIWeakEventListenerService>(uiWeakEventListenerService);
					simpleComponentModelService.ExportValue<IUIWeakEventListenerServiceExt>(uiWeakEventListenerService);

					logger.LogTrace($"{nameof(UIWeakEventListenerService)} is exported.");

					var applicationService = simpleComponentModelService.GetExportedValue<IApplicationServiceContract>() ?? throw new InvalidOperationException($"{typeof(IApplicationServiceContract)} is not available at this point");

					logger.LogTrace("Got ApplicationService");

					logger.LogTrace("Check for running Suite instance");

					// The using keeps the semaphore handle alive for the whole App.Run and
					// releases it afterwards; a null result is allowed by using and means another
					// instance already owns the name.
					using (var applicationIdentificationObject = GetApplicationIdentificationObject(simpleComponentModelService, commandLineOptionsService, logger))
					{
						if (applicationIdentificationObject != null)
						{
							logger.LogTrace("No running instances of Suite detected");

							var startTime = applicationService.StartTimeUtc.DateTime;
							var suiteProtocolService = simpleComponentModelService.GetExportedValue<ISuiteProtocolServiceContract>() ?? throw new InvalidOperationException($"{typeof(ISuiteProtocolServiceContract)} is not available at this point");

							// A protocol URL that needs an already running instance cannot be
							// served by a fresh start, so the process ends with -1 without
							// creating the App.
							if (suiteProtocolService.IsSeltenixProtocol(commandLineOptionsService.Url) && suiteProtocolService.RequiresRunningSuite(commandLineOptionsService.Url))
							{
								exitCode = -1;
							}
							else
							{
								var registryService = simpleComponentModelService.GetExportedValue<IRegistryServiceContract>();

								logger.LogTrace("Got RegistryService");

								var settingsService = simpleComponentModelService.GetExportedValue<ISettingsServiceContract>() ?? throw new InvalidOperationException($"{typeof(ISettingsServiceContract)} is not available at this point");

								logger.LogTrace("Got SettingsService");

								var loginService = simpleComponentModelService.GetExportedValue<ILoginServiceContract>();

								logger.LogTrace("Got LoginService");

								// Started before the App exists and stopped at the end of the
								// shutdown handler.
								var telemetryReader = CreateAndStartTelemetryReader();

								logger.LogTrace("TelemetryReader is started");

								var trayServiceContract = simpleComponentModelService.GetExportedValue<ITrayFactoryServiceContract>() ?? throw new InvalidOperationException($"{typeof(ITrayFactoryServiceContract)} is not available at this point");

#pragma warning disable CA2000 // Dispose the objects before losing scope
								var trayDisposableObject = trayServiceContract.ExportTrayService() ?? throw new InvalidOperationException($"{typeof(ITrayFactoryServiceContract)} is not available at this point");
#pragma warning restore CA2000 // Dispose the objects before losing scope

								// Gives the UI-controls logging the current factory before the App
								// is created; the shutdown handler clears it again.
								LoggerManager.LoggerProvider = new UILoggerProvider(loggerFactory);

								logger.LogTrace("ui-controls logger provider is assigned");

								logger.LogTrace("Try to create Suite application object");

								// WPF allows only one Application per AppDomain, so this runs once
								// per process.
								var app = new App();

								logger.LogTrace("Suite application object is created");

								// The handler runs on the UI thread when the dispatcher starts
								// shutting down and blocks it until teardown is done. The order
								// matters: data services first, then the tray, then the final
								// telemetry event, then the telemetry logger factory and the
								// reader.
								app.Dispatcher.ShutdownStarted += (_, _) =>
								{
									logger.LogTrace("Start shutdown of Suite application");

									#region disposing

									// time consuming
									var softwareDataService = simpleComponentModelService.GetExportedValue<ISoftwareDataServiceContract>();
									// The wait is capped at two minutes; if disposal takes longer,
									// shutdown continues without it.
									softwareDataService.DisposeAsync().AsTask().Wait(TimeSpan.FromMinutes(2));

									logger.LogTrace("Favorite telemetry data is sent");
									logger.LogTrace("SoftwareDataService is disposed");

									var downloadJobService = simpleComponentModelService.GetExportedValue<IDownloadJobServiceContract>();
									// Null-conditional calls let a missing export be skipped
									// instead of stopping the rest of the teardown.
									downloadJobService?.Dispose();

									logger.LogTrace("DownloadJobService is disposed");

									// Disposed only when the resolved implementation happens to
									// implement IDisposable.
									var httpService = simpleComponentModelService.GetExportedValue<IHttpServiceContract>() as IDisposable;
									httpService?.Dispose();

									logger.LogTrace("HttpService is disposed");

									var systemNotificationService = simpleComponentModelService.GetExportedValue<ISystemNotificationServiceContract>();
									systemNotificationService?.Dispose();

									logger.LogTrace("SystemNotificationService is disposed");


									#endregion

									// tray objects have to be disposed after processing the above
									trayDisposableObject.Dispose();

									logger.LogTrace("Tray object is disposed");

									// startTime was captured from the application service before
									// the App ran, so the event records the full session span.
									_TelemetryLogger.LogInformation(TelemetryEventIds.ApplicationStartStoppedId, "Application stopped. Session started at {sessionStart} and ended at {sessionEnd}", startTime, DateTime.UtcNow);

									LoggerManager.LoggerProvider = null;

									logger.LogTrace("ui-controls logger provider is set to null");

									#region dispose needed for logging

									// The stop event above has to be written before this factory
									// is disposed, or it would be lost.
									telemetryLoggerFactory.Dispose();

									// Disposing of the logger takes it's time;
									Thread.Sleep(_LOGGER_CLEANING_DELAY);

									// The reader gets five seconds to stop and the caller waits at
									// most five seconds for that.
									telemetryReader.StopAsync(TimeSpan.FromSeconds(5)).Wait(TimeSpan.FromSeconds(5));

									logger.LogTrace("TelemetryReader is stopped");

									#endregion

									logger.LogInformation("Stop of Suite application");
								};

								logger.LogInformation("Start of Suite {version} application", applicationService.Version);

								// A null args array gives a null length, and null > 0 is false, so
								// it is logged as starting without parameters.
								if (args?.Length > 0)
								{
									_TelemetryLogger.LogInformation(TelemetryEventIds.ApplicationStartId, "Application starting with command parameters {startupEventArgsArgs}", String.Join(", ", args));
								}
								else
								{
									_TelemetryLogger.LogInformation(TelemetryEventIds.ApplicationStartId, "Application starting without command parameters");
								}

								_TelemetryLogger.LogInformation(TelemetryEventIds.LegacyFileVerificationStateAtStartId, "Legacy file verification is active at startup: {isActive}", settingsService.UseLegacyFileVerification);

								logger.LogTrace("Try to initialize Suite application");

								// Loads the App's XAML resources before the callback and Run, so
								// the callback sees an initialized application.
								app.InitializeComponent();

								appCreatedCallback?.Invoke(app);

								#endregion

								logger.LogTrace("Run Suite application");

								// Blocks until the application shuts down and returns the code
								// passed to Application.Shutdown.
								exitCode = app.Run();
							}
						}
						else
						{
							logger.LogInformation("Second instance of Suite application will be closed");
							exitCode = 0;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Composition failures are logged together with their Errors collection, which
				// lists the individual composition problems.
				if (ex is CompositionException compositionException)
				{
					logger.LogCritical(ex, "Unhandled CompositionException occurred: {compositionErrors}", compositionException.Errors);
					// _TelemetryLogger is still null if the failure happened before it was
					// created, so the call is skipped in that case.
					_TelemetryLogger?.LogCritical(TelemetryEventIds.UnhandledExceptionId, ex, "Unhandled CompositionException occurred: {compositionErrors}", compositionException.Errors);
				}
				else
				{
					logger.LogCritical(ex, "Unhandled exception occurred");
					_TelemetryLogger?.LogCritical(TelemetryEventIds.UnhandledExceptionId, ex, "Unhandled exception occurred");
				}

				// Runs for every exception caught here; an exception thrown inside it leaves the
				// catch, skipping the exitCode assignment, while the finally block still runs.
				BackupAndCleanupInvalidAvailableSoftwareFolder(simpleComponentModelService, logger);

				exitCode = -1;
			}
			finally
			{
				logger.LogInformation("Stop of Suite process. ExitCode={exitCode}", exitCode);

				// give the services time to finalize their work
				Task.Delay(_LOGGER_CLEANING_DELAY).Wait();

				#region Dispose logging services

				loggerFactory.Dispose();

				#endregion

				#region Dispose SimpleComponentModelHelper

				// Disposed after logging so that services torn down with the container can still
				// write log entries.
				SimpleComponentModelHelper.Instance.Dispose();

				#endregion

				#region Destroy Process

				// destroy the entire process
				(exitAction ?? Environment.Exit)(exitCode);

				#endregion
			}
		}

		#region Helpers

		/// <summary>
		/// Forces the execution of the logic related to command line option PersistLicensing.
		/// </summary>
		/// <param name="simpleComponentModelService">Instance of type <see cref="ISimpleComponentModelServiceContract"/>. It should not be null.</param>
		/// <param name="commandLineOptionsService">Instance of type <see cref="ICommandLineOptionsServiceContract"/>. It should not be null.</param>
		/// <param name="logger">Instance of type <see cref="ILogger"/>. It should not be null.</param>
		/// <param name="loggerFactory">Instance of type <see cref="ILoggerFactory"/>. It should not be null.</param>
		static void ExecutePersistLicensingFromCommandLine(ISimpleComponentModelServiceContract simpleComponentModelService, ICommandLineOptionsServiceContract commandLineOptionsService, ILogger logger, ILoggerFactory loggerFactory)
		{
			// When the option is set, this method never returns, because Environment.Exit ends the
			// process with 0 on success or -1 on any exception.
			if (commandLineOptionsService.PersistLicensing)
			{
				logger.LogInformation("Persisting licensing");

				var exitCode = 0;

				try
				{
					logger.LogInformation("Try get persistence service");

					var thalesLicenseService = simpleComponentModelService.GetExportedValue<IThalesLicenseServiceContract>() ?? throw new InvalidOperationException($"{typeof(IThalesLicenseServiceContract)} is not available at this point");
					logger.LogInformation("Got Thales license service");

					// Blocks on the asynchronous persistence call; a failure surfaces as an
					// exception and is handled by the catch below.
					var result = thalesLicenseService.CreatePersistenceAsync().Result;

					logger.LogInformation("Done persisting licensing with result: {result}", result);

					logger.LogInformation("Stop of Suite process. ExitCode: {exitCode}", exitCode);

					// On success the logger factory is disposed here because Environment.Exit
					// follows at once; the error path skips this call.
					loggerFactory.Dispose();
				}
				catch (Exception ex)
				{
					logger.LogError(ex, "Error on persisting licensing");

					exitCode = -1;
				}

				Environment.Exit(exitCode);
			}
		}

		/// <summary>
		/// Forces the execution of the logic related to command line option CollectSupportData.
		/// </summary>
		/// <param name="simpleComponentModelService">Instance of type <see cref="ISimpleComponentModelServiceContract"/>. It should not be null.</param>
		/// <param name="commandLineOptionsService">Instance of type <see cref="ICommandLineOptionsServiceContract"/>. It should not be null.</param>
		/// <param name="logger">Instance of type <see cref="ILogger"/>. It should not be null.</param>
		/// <param name="loggerFactory">Instance of type <see cref="ILoggerFactory"/>. It should not be null.</param>
		/// <exception cref="InvalidOperationException"></exception>
		static void ExecuteCollectSupportDataFromCommandLine(ISimpleComponentModelServiceContract simpleComponentModelService, ICommandLineOptionsServiceContract commandLineOptionsService, ILogger logger, ILoggerFactory loggerFactory)
		{
			// There is no try block here, so any failure propagates to Initialize's catch; on
			// success the process exits with code 0 after the user closes the message box.
			if (commandLineOptionsService.CollectSupportData)
			{
				logger.LogInformation("Collecting support data");

				var dataEncryptionService = simpleComponentModelService.GetExportedValue<IDataEncryptionServiceContract>() ?? throw new InvalidOperationException($"{typeof(IDataEncryptionServiceContract)} is not available");
				// Blocks until the data has been collected and the path of the resulting zip file
				// is known.
				var zipFilePath = SupportDataCollector.CollectDataAsync(encryptionService: dataEncryptionService).Result;//asynchroner Aufruf mit warten
				// The message box is modal and keeps the process alive until the user confirms it.
				MessageBox.Show(ResourcesLocalization.Localize(LocalizationKey.SupportDataCollection_OnCollectingDone_DataCollected, CultureInfo.CurrentUICulture, zipFilePath), ResourcesLocalization.Localize(LocalizationKey.Common_CaptionTitle_Info, CultureInfo.CurrentUICulture), MessageBoxButton.OK, MessageBoxImage.Information);

				logger.LogInformation("Done collecting support data");

				logger.LogInformation("Stop of Suite process. ExitCode: {exitCode}", 0);

				Task.Delay(_LOGGER_CLEANING_DELAY).Wait();

				loggerFactory.Dispose();

				Environment.Exit(0);
			}
		}

		/// <summary>
		/// Backup the available software folder, and clean up the folder if an error occurs when copying.
		/// </summary>
		/// <param name="simpleComponentModelService"></param>
		/// <param name="logger"></param>
		/// <exception cref="InvalidOperationException"></exception>
		static void BackupAndCleanupInvalidAvailableSoftwareFolder(ISimpleComponentModelServiceContract simpleComponentModelService, ILogger logger)
		{
			// Both services must resolve; a missing one throws InvalidOperationException out of
			// the caller's catch block.
			var directoryService = simpleComponentModelService.GetExportedValue<IDirectoryServiceContract>() ?? throw new InvalidOperationException($"{typeof(IDirectoryServiceContract)} is not available at this point");
			var environmentService = simpleComponentModelService.GetExportedValue<IEnvironmentServiceContract>() ?? throw new InvalidOperationException($"{typeof(IEnvironmentServiceContract)} is not available at this point");

			// The backup sits next to the folder with a suffix: a folder at
			// C:\Data\AvailableSoftware is moved to C:\Data\AvailableSoftware_bckp.
			var backupPath = $"{environmentService.AvailableSoftwareDirectory}_bckp";

			logger.LogDebug("'AvailableSoftware' backup is creating: {backupPath}", backupPath);
			try
			{
				if (directoryService.Exists(backupPath))
				{
					// An earlier backup is removed recursively first, so the move does not find an
					// existing target.
					directoryService.Delete(backupPath, true);
				}
				directoryService.Move(environmentService.AvailableSoftwareDirectory, backupPath);
				logger.LogDebug("'AvailableSoftware' backup created: {backupPath}", backupPath);
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "'AvailableSoftware' can not be backed up");

				// do not delete the directoryParent folder! It may contain system files.
				if (!directoryService.Exists(environmentService.AvailableSoftwareDirectory))
				{
					// Nothing to clean when the folder is already gone, which is also the case
					// after a move that succeeded in part.
					return;
				}

				var fileService = simpleComponentModelService.GetExportedValue<IFileServiceContract>() ?? throw new InvalidOperationException($"{typeof(IFileServiceContract)} is not available at this point");

				// Deletes files one by one and leaves the directory structure in place; a file
				// that cannot be deleted is logged and the loop goes on with the rest.
				foreach (var file in directoryService.GetFiles(environmentService.AvailableSoftwareDirectory, "*", true, true, false))
				{
					try
					{
						fileService.Delete(file);
					}
					catch (Exception ex2)
					{
						logger.LogError(ex2, "File {file} can not be deleted", file);
					}
				}

				logger.LogDebug("'AvailableSoftware' is cleaned up");
			}
		}

		private static ITelemetryReader CreateAndStartTelemetryReader()
		{
			// Builds the key-to-value map that the telemetry processor receives.
			var appIdDic = GetApplicationIdDictionary();

			// register metrics for seltenix applications
			var telemetryReader = TelemetryReader.Create(
				TelemetryProcessorFactory.Create(default(TelemetryProcessorType), appIdDic),
				null);

			// The run task is discarded, so exceptions it raises are not observed here; the reader
			// is stopped through StopAsync in the shutdown handler.
			_ = telemetryReader.RunAsync();

			return telemetryReader;
		}

		private static IDictionary<string, string> GetApplicationIdDictionary()
		{
			// Each telemetry key is a three-item tuple. Each item is mapped to a fixed string by
			// its position. The pairs are flattened, blank keys are dropped, and the rest become
			// one dictionary. A tuple whose second item is blank therefore adds two entries. A key
			// repeated across tuples makes ToDictionary throw an ArgumentException.
			return new[]
				{
					TelemetryKeys.Suite, TelemetryKeys.ZenlelioInspect, TelemetryKeys.PiWebAutoImporter, TelemetryKeys.PiWebAutoImporterService,
					TelemetryKeys.PiWebCalypsoImport, TelemetryKeys.PiWebCmdMon, TelemetryKeys.PiWebConfigurator, TelemetryKeys.PiWebDesigner,
					TelemetryKeys.PiWebGenerator, TelemetryKeys.PiWebInlineCorrelation, TelemetryKeys.PiWebLogViewer, TelemetryKeys.PiWebMibaGenerator,
					TelemetryKeys.PiWebMonitor, TelemetryKeys.PiWebPlanner, TelemetryKeys.PiWebReporting, TelemetryKeys.PiWebServer,
					TelemetryKeys.PiWebSynchronization, TelemetryKeys.PiWebNotifications
				}
				.Select(tuple => new Dictionary<string, string>
				{
					{ tuple.Item1, "39efb0de-74a8-4e86-a8a0-fadb1142761d" },
					{ tuple.Item2, "8ef84b6e-cc15-4a58-9321-19995c858649" },
					{ tuple.Item3, "b54c7cc4-3847-4613-8d9d-401723014be6" }
				}).SelectMany(dictionary => dictionary)
				.Where(pair => !string.IsNullOrWhiteSpace(pair.Key))
				.ToDictionary(pair => pair.Key, pair => pair.Value);
		}

		private static IDisposable GetApplicationIdentificationObject(ISimpleComponentModelServiceContract simpleComponentModelService, ICommandLineOptionsServiceContract commandLineOptionsService, ILogger logger)
		{
			// The semaphore starts at count 0 and is never waited on or released; it serves only
			// as a system-wide marker named after this assembly, and created tells whether this
			// process made it.
			Semaphore semaphore = new(0, 1, typeof(Startup).Assembly.GetName().Name!, out var created);

			// If this process created the name, it is the first instance and the semaphore is
			// returned at once.
			if (!created)
			{
				var windowRemoteProcedureCallService = simpleComponentModelService.GetExportedValue<IWindowRemoteProcedureCallServiceContract>() ?? throw new InvalidOperationException($"{typeof(IWindowRemoteProcedureCallServiceContract)} is not available at this point");
				var applicationService = simpleComponentModelService.GetExportedValue<IApplicationServiceContract>() ?? throw new InvalidOperationException($"{typeof(IApplicationServiceContract)} is not available at this point");

				var currentProcess = System.Diagnostics.Process.GetCurrentProcess();

				// Check if there is an other process with the same application if
				if (System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName).Any(process => process.Id != currentProcess.Id))
				{
					// Requests are checked in a fixed order, URL, execute shortcut, tray mode,
					// quit, force restart and finally bring into view, so only the first option
					// that is set gets forwarded.
					if (!string.IsNullOrEmpty(commandLineOptionsService.Url))
					{
						logger.LogInformation("Requesting execution of a url");
						windowRemoteProcedureCallService.RequestSuiteProtocolProcessing(applicationService.Name, commandLineOptionsService.Url);
					}
					else if (!string.IsNullOrEmpty(commandLineOptionsService.Execute))
					{
						logger.LogInformation("Requesting execution of a shortcut");
						windowRemoteProcedureCallService.RequestSoftwareApplicationExecution(applicationService.Name, commandLineOptionsService.Execute);
					}
					else if (commandLineOptionsService.StartInTrayMode)
					{
						logger.LogInformation("Requesting the running Suite application to be collapsed to tray");
						windowRemoteProcedureCallService.RequestCollapseToTray(applicationService.Name);
					}
					else if (commandLineOptionsService.Quit)
					{
						windowRemoteProcedureCallService.RequestCloseApplication(applicationService.Name);
					}
					else
					{
						if (commandLineOptionsService.ForceRestart)
						{
							windowRemoteProcedureCallService.RequestCloseApplication(applicationService.Name);
							// With ForceRestart the running instance is asked to close, and the
							// semaphore is returned so this process goes on to start the App
							// itself.
							return semaphore;
						}
						else
						{
							logger.LogInformation("Request the running Suite application to bring the main window into view");
							windowRemoteProcedureCallService.RequestBringIntoView(applicationService.Name);
						}
					}
				}

				// Every other path ends here and returns null, so the caller closes this process
				// with exit code 0. That includes the case where the name exists but no other
				// process with the same name is found.
				semaphore.Dispose();
				semaphore = null;
			}

			return semaphore;
		}
		#endregion

		#endregion

		#region Nested types

		/// <summary>
		/// Hands the component model service to the servicesAccessorCreatedCallback; both getters
		/// pass straight through to it.
		/// </summary>
		private sealed class ServicesAccessor : IServicesAccessor
		{
			private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

			public ServicesAccessor(ISimpleComponentModelServiceContract simpleComponentModelService)
			{
				// Rejects a null service at construction, so the forwarding methods never see a
				// null field.
				_SimpleComponentModelService = simpleComponentModelService ?? throw new ArgumentNullException(nameof(simpleComponentModelService));
			}

			public TContract GetExportedValue<TContract>()
				where TContract : class
			{
				return _SimpleComponentModelService.GetExportedValue<TContract>();
			}

			public TViewModelContract GetContractedViewModel<TViewModelContract>()
				where TViewModelContract : class
			{
				return _SimpleComponentModelService.GetContractedViewModel<TViewModelContract>();
			}
		}

		/// <summary>
		/// Fluent wrapper passed to the configure callback; each method forwards to the container
		/// factory modifier and returns the same builder so that calls can be chained.
		/// </summary>
		private sealed class StartupServicesBuilder : IStartupServicesBuilder
		{
			private readonly ISimpleComponentModelContainerFactoryModifier _Factory;

			public StartupServicesBuilder(ISimpleComponentModelContainerFactoryModifier factory)
			{
				_Factory = factory ?? throw new ArgumentNullException(nameof(factory));
			}

			public IStartupServicesBuilder AddOrReplaceWithSharedValue<TContract>(TContract instance)
				where TContract : class
			{
				// Takes effect only because configure runs before the container factory's Create
				// call.
				_Factory.AddOrReplaceWithSharedValue(instance);
				return this;
			}

			public IStartupServicesBuilder AddOrReplaceWithExportedPart<TContract, TNewPart>()
				where TContract : class
				where TNewPart : class, TContract
			{
				_Factory.AddOrReplaceWithExportedPart<TContract, TNewPart>();
				return this;
			}

			public IStartupServicesBuilder ExcludeContract<TContract>()
			{
				_Factory.ExcludeContract<TContract>();
				return this;
			}

			public IStartupServicesBuilder ExcludeContract(Type contractType)
			{
				_Factory.ExcludeContract(contractType);
				return this;
			}

			public IStartupServicesBuilder ExcludePart<TPart>()
			{
				_Factory.ExcludePart<TPart>();
				return this;
			}

			public IStartupServicesBuilder ExcludePart(Type partType)
			{
				_Factory.ExcludePart(partType);
				return this;
			}
		}

		#endregion
	}
}
