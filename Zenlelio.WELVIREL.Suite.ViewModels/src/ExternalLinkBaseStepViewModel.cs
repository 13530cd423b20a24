/*
 * Turns a step into a button that opens an external resource instead of staying selected. One
 * DelegateCommand serves as both the step's Command and a primary toolbar item. On execution, the
 * network state chooses between the subclass's URL and its offline page, which must exist as a
 * file under the application base directory. The resource is opened through the default
 * application launcher, and a telemetry event records the step's region path. After each attempt
 * that gets past resolution, the command stays disabled for a fixed delay and is then re-enabled
 * on the main thread.
 */
using System.IO;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
	/// <summary>
	/// Base step that exposes a toolbar button which opens an externally resolved address or the offline fallback page.
	/// </summary>
	internal abstract class ExternalLinkBaseStepViewModel : BaseStepViewModel, IUINavigationBarItem
	{
		/// <summary>
		/// Length of the busy window after each open attempt, counted from when the reset is
		/// scheduled, not from when the launcher returns.
		/// </summary>
		private static readonly TimeSpan _BusyDuration = TimeSpan.FromSeconds(15);

		private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncherService;
		private readonly IMainThreadServiceContract _MainThreadService;
		private readonly INetworkStateServiceContract _NetworkStateService;
		private readonly IEnvironmentServiceContract _EnvironmentService;
		private readonly IFileServiceContract _FileService;
		private readonly ITelemetryLogger _TelemetryLogger;
		private readonly ILogger<ExternalLinkBaseStepViewModel> _Logger;
		private readonly DelegateCommand _OpenExternalCommand;
		/// <summary>
		/// True from an open attempt until the delayed reset; it blocks both CanExecute and
		/// re-entry into ExecuteOpenExternal.
		/// </summary>
		private bool _IsOpening;
		/// <summary>
		/// Set while OnIsSelectedChanged reverts the selection, so a re-entrant call triggered by
		/// that change returns at once.
		/// </summary>
		private bool _IsSelectionSuppressed;

		protected ExternalLinkBaseStepViewModel(
			object? header,
			string? regionName,
			Enum? icon,
			StepGroup? stepGroup,
			ISettingsServiceContract settingsService,
			IUIWeakEventListenerService weakEventListenerService,
			ILoggerFactory loggerFactory,
			ITelemetryLoggerFactory telemetryLoggerFactory,
			IDefaultApplicationLauncherServiceContract defaultApplicationLauncherService,
			IMainThreadServiceContract mainThreadService,
			INetworkStateServiceContract networkStateService,
			IEnvironmentServiceContract environmentService,
			IFileServiceContract fileService) :
			base(header, regionName, icon, stepGroup, settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
		{
			_DefaultApplicationLauncherService = defaultApplicationLauncherService ?? throw new ArgumentNullException(nameof(defaultApplicationLauncherService));
			_MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof(mainThreadService));
			_NetworkStateService = networkStateService ?? throw new ArgumentNullException(nameof(networkStateService));
			_EnvironmentService = environmentService ?? throw new ArgumentNullException(nameof(environmentService));
			_FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
			_Logger = new Logger<ExternalLinkBaseStepViewModel>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
			_TelemetryLogger = new TelemetryLogger<ExternalLinkBaseStepViewModel>(telemetryLoggerFactory ?? throw new ArgumentNullException(nameof(telemetryLoggerFactory)));
			// CanExecute depends on _IsOpening and IsEnabled; SetOpeningState changes both and
			// then raises CanExecuteChanged.
			_OpenExternalCommand = new DelegateCommand(ExecuteOpenExternal, CanExecuteOpenExternal);

			Command = _OpenExternalCommand;
			// The toolbar button shares the same command instance, so the busy state disables both
			// entry points together.
			ToolBarItems = [new ExternalLinkToolbarItemViewModel(_MainThreadService, _OpenExternalCommand, isPrimary: true)];
		}

		/// <summary>
		/// Resolves the external URL that is opened when internet access is available.
		/// Returns <see langword="null"/> or whitespace when no address is available.
		/// </summary>
		protected abstract string? ResolveUrl();

		/// <summary>
		/// Resolves the offline fallback HTML page relative to the application base directory.
		/// Returns <see langword="null"/> or whitespace when no fallback is available.
		/// </summary>
		protected abstract string? ResolveOfflinePagePath();

		/// <summary>
		/// Keeps external-link steps non-selectable even when they are clicked in the main navigation area.
		/// </summary>
		public override void OnIsSelectedChanged()
		{
			// Only a change to selected triggers the revert; a change to unselected returns
			// immediately.
			if (!IsSelected || _IsSelectionSuppressed)
				return;

			_IsSelectionSuppressed = true;
			try
			{
				//hint: the external step acts as a button for navigation bar steps and does not retain its "active" state.
				IsSelected = false;
			}
			finally
			{
				_IsSelectionSuppressed = false;
			}
		}

		bool IUINavigationBarItem.IsSelectable => false;

		private bool CanExecuteOpenExternal() => !_IsOpening && IsEnabled;

		private void ExecuteOpenExternal()
		{
			// Checked again because Execute can be invoked without first consulting CanExecute.
			if (_IsOpening)
				return;

			// A failed resolution returns before the busy state is set, so the button stays
			// enabled and can be retried at once.
			if (!TryResolveUrlOrOfflinePage(out var urlOrPath, out var isOffline))
				return;

			SetOpeningState(isOpening: true);

			try
			{
				// The null-forgiving operator relies on TryResolveUrlOrOfflinePage returning true
				// only with a non-blank value.
				OpenResourceAndLogTelemetry(urlOrPath!, isOffline);
			}
			catch (Exception ex)
			{
				// Launcher and telemetry exceptions are logged and swallowed; the busy reset below
				// still runs.
				_Logger.LogError(ex, "Opening default browser failed");
			}

			ScheduleBusyReset();
		}

		private bool TryResolveUrlOrOfflinePage(out string? urlOrPath, out bool isOffline)
		{
			// Any state other than Online counts as offline.
			isOffline = _NetworkStateService.InternetConnectionState != NetworkState.Online;

			if (isOffline)
			{
				urlOrPath = ResolveOfflinePagePath();

				if (!string.IsNullOrWhiteSpace(urlOrPath))
				{
					// The configured path is joined to the base directory, e.g. "C:\App" and
					// "help\offline.html" give "C:\App\help\offline.html". Path.Combine returns
					// the second argument alone when it is rooted.
					var fullPath = Path.Combine(_EnvironmentService.AppBaseDirectory, urlOrPath);

					if (_FileService.Exists(fullPath))
					{
						urlOrPath = fullPath;
						return true;
					}

					_Logger.LogWarning("Offline page not found at {path}", fullPath);
				}
				else
				{
					_Logger.LogWarning("No offline page path configured");
				}

				// When offline with no usable page, this returns false without trying the online
				// URL.
				return false;
			}

			urlOrPath = ResolveUrl();

			if (string.IsNullOrWhiteSpace(urlOrPath))
			{
				_Logger.LogWarning("External link could not be opened");
				return false;
			}

			return true;
		}

		private void OpenResourceAndLogTelemetry(string urlOrPath, bool isOffline)
		{
			// The launcher reports success as a bool; false only logs a warning below and does not
			// skip the busy window.
			var opened = isOffline
				? _DefaultApplicationLauncherService.OpenOfflineHtmlPage(urlOrPath)
				: _DefaultApplicationLauncherService.OpenUrlInDefaultBrowser(urlOrPath);

			// The telemetry event is written whether or not the resource opened.
			if (_TelemetryLogger.IsEnabled(LogLevel.Information))
			{
				_TelemetryLogger.LogInformation(TelemetryEventIds.LastVisitedRegionPathId, "Last visited region changed to: {lastVisitedRegionPath}", GetTelemetryPath());
			}

			if (!opened)
			{
				_Logger.LogWarning("Opening default browser failed for {resource}", urlOrPath);
			}
		}

		private void ScheduleBusyReset()
		{
			// Fire-and-forget: the delay runs on the thread pool, and only the state change is
			// sent to the main thread.
			_ = Task.Run(async () =>
			{
				await Task.Delay(_BusyDuration).ConfigureAwait(false);
				_ = _MainThreadService.InvokeAsync(() => SetOpeningState(isOpening: false), MainThreadPriority.Background);
			});
		}

		private void SetOpeningState(bool isOpening)
		{
			_IsOpening = isOpening;
			// The reset sets IsEnabled back to true whatever its value was before the attempt.
			IsEnabled = !isOpening;
			_OpenExternalCommand.RaiseCanExecuteChanged();
		}

		private string GetTelemetryPath()
		{
			var path = Region?.GetPath();

			// An empty or missing region path is sent as a single space. Backslashes become
			// forward slashes, e.g. "Main\Help" gives "Main/Help".
			return string.IsNullOrEmpty(path) ? " " : path.Replace("\\", "/", StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
