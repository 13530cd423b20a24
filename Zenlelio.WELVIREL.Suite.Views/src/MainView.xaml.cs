using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.Views.Services;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views;

/// <summary>
/// The main window: the step navigation of <see cref="IMainUiContract"/> and the region in which
/// the view of the selected step is shown. It owns the suite's dialogs, takes the requests other
/// processes send to it (WM_COPYDATA through <see cref="IWindowRemoteProcedureCallServiceExContract"/>),
/// the tray icon and the notification overlay.
/// </summary>
[ViewExport(typeof(IMainUiContract))]
[ExcludeFromCodeCoverage]
public partial class MainView : UIWindow
{
	private readonly ILogger<MainView> _Logger;
	private readonly IWindowRemoteProcedureCallServiceExContract _WindowRemoteProcedureCallService;
	private readonly ISystemDialogServiceExContract _SystemDialogService;
	private readonly INotificationOverlayServiceExContract _NotificationOverlayService;
	private readonly IApplicationServiceContract _ApplicationService;
	private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
	private bool _IsClosingConfirmed;
	private bool _IsTrayStateFromWindow;

	[ImportingConstructor]
	internal MainView([Import] ILoggerFactory loggerFactory,
	                  [Import] ISuiteDialogServiceExContract suiteDialogService,
	                  [Import] IWindowRemoteProcedureCallServiceExContract windowRemoteProcedureCallService,
	                  [Import] ISystemDialogServiceExContract systemDialogService,
	                  [Import] INotificationOverlayServiceExContract notificationOverlayService,
	                  [Import] IApplicationServiceContract applicationService,
	                  [Import] ISimpleComponentModelServiceContract simpleComponentModelService)
	{
		InitializeComponent();
		_WindowRemoteProcedureCallService = windowRemoteProcedureCallService;
		_SystemDialogService = systemDialogService;
		_NotificationOverlayService = notificationOverlayService;
		_ApplicationService = applicationService;
		_SimpleComponentModelService = simpleComponentModelService;
		DataContextChanged += OnDataContextChanged;
		LocationChanged += (_, _) => ReportViewBounds();
		SizeChanged += (_, _) => ReportViewBounds();
		IsVisibleChanged += OnIsVisibleChanged;
		SourceInitialized += OnSourceInitialized;
		ContentRendered += OnContentRendered;
		Closing += OnClosing;
		_Logger = new Logger<MainView>(loggerFactory);

		// The suite's dialogs (message boxes, file dialogs, licence and support dialogs) are owned
		// by this window; the dialog service takes it once.
		suiteDialogService.DialogService = new DialogService(this);

		InitializeTray();

		_Logger.LogTrace("View is created");
	}

	private IMainUiContract? ViewModel => DataContext as IMainUiContract;

	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		if (e.OldValue is INotifyPropertyChanged oldViewModel)
		{
			oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;
		}

		if (e.NewValue is IMainUiContract newViewModel)
		{
			// The window is not shown yet: it counts as in the tray until it is.
			newViewModel.IsInTray = !IsVisible;
			newViewModel.PropertyChanged += OnViewModelPropertyChanged;
			// The saved display: the window is placed on it when its handle is made.
			if (!string.IsNullOrEmpty(newViewModel.DisplayId))
			{
				MonitorId = newViewModel.DisplayId;
			}
			ApplyViewBounds(newViewModel.ViewBounds);
			// The handle is made now, on the saved display, even when the window stays hidden (a
			// tray start), so SourceInitialized adds the request hook either way; it fires once,
			// as a later Show keeps the handle.
			new WindowInteropHelper(this).EnsureHandle();
		}
	}

	private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		if (ViewModel is not { } viewModel)
		{
			return;
		}

		switch (e.PropertyName)
		{
			case nameof(IMainUiContract.ViewBounds):
				ApplyViewBounds(viewModel.ViewBounds);
				break;
			// BringToFront raises IsInTray even when it did not change, so the window comes to
			// the front on each request.
			case nameof(IMainUiContract.IsInTray):
				if (_IsTrayStateFromWindow)
				{
					break;
				}

				if (viewModel.IsInTray)
				{
					Hide();
				}
				else
				{
					Show();
					Activate();
				}
				break;
		}
	}

	/// <summary>
	/// IsInTray follows the window: a hidden window is in the tray, a shown one is not.
	/// </summary>
	private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		if (ViewModel is { } viewModel)
		{
			_IsTrayStateFromWindow = true;
			viewModel.IsInTray = !IsVisible;
			_IsTrayStateFromWindow = false;
		}
	}

	/// <summary>
	/// The window handle exists from here on: the system dialogs take it as their owner, and the
	/// window receives the requests of a second ZQS process and of the updater.
	/// </summary>
	private void OnSourceInitialized(object? sender, EventArgs e)
	{
		_SystemDialogService.Initialize(this);
		HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(OnWindowMessage);
	}

	/// <summary>
	/// A request arrives as WM_COPYDATA whose text names it; any other message, and a text that is
	/// no request, is left to the window. The sender waits (SendMessage) until this returns, so the
	/// request runs after it on the dispatcher.
	/// </summary>
	private IntPtr OnWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
	{
		if (_WindowRemoteProcedureCallService.IsCommandMessage(msg)
		    && GetRequest(_WindowRemoteProcedureCallService.ExtractWindowMessage(lParam)) is { } request)
		{
			_Logger.LogDebug("Window message request received");
			Dispatcher.BeginInvoke(request);
			handled = true;
		}

		return IntPtr.Zero;
	}

	/// <summary>
	/// The service that does what the message asks, or null when the message is no request.
	/// </summary>
	private Action? GetRequest(string message)
	{
		if (_WindowRemoteProcedureCallService.IsRequestBringIntoViewMessage(message))
		{
			return _ApplicationService.BringToFront;
		}

		if (_WindowRemoteProcedureCallService.IsRequestCollapseToTrayMessage(message))
		{
			return () =>
			{
				if (ViewModel is { } viewModel)
				{
					viewModel.IsInTray = true;
				}
			};
		}

		if (_WindowRemoteProcedureCallService.IsRequestQuitApplicationMessage(message))
		{
			return _ApplicationService.Shutdown;
		}

		if (_WindowRemoteProcedureCallService.IsRequestShortcutExecution(message, out var executionInfo))
		{
			return () => _ = _SimpleComponentModelService.GetExportedValue<IShortcutServiceContract>().ExecuteAsync(executionInfo);
		}

		if (_WindowRemoteProcedureCallService.IsRequestProtocolProcessing(message, out var uri))
		{
			return () =>
			{
				if (!_SimpleComponentModelService.GetExportedValue<ISuiteProtocolServiceContract>().ParseAndExecute(uri))
				{
					_Logger.LogWarning("Could not parse or execute {uri}", uri);
				}
			};
		}

		return null;
	}

	/// <summary>
	/// Startup exports the tray service before the application is made. Its icon shows from now on,
	/// with the tray menu; a double click brings the window back.
	/// </summary>
	private void InitializeTray()
	{
		var trayService = _SimpleComponentModelService.GetExportedValue<ITrayServiceContract>();
		trayService.ContextMenu =
		[
			CreateTrayMenuItem(LocalizationKey.Tray_Open, _ApplicationService.BringToFront),
			CreateTrayMenuItem(LocalizationKey.Tray_Settings, () => ShowRegion(RegionConstants.SETTINGS_PATH)),
			CreateTrayMenuItem(LocalizationKey.Tray_About, () => ShowRegion(RegionConstants.ABOUT_PATH)),
			CreateTrayMenuItem(LocalizationKey.Tray_Exit, _ApplicationService.Shutdown)
		];
		trayService.DoubleClick += _ApplicationService.BringToFront;
		trayService.IsHidden = false;
	}

	private static UIMenuItemViewModel CreateTrayMenuItem(LocalizationKey header, Action execute)
	{
		return new UIMenuItemViewModel
		{
			Header = ResourcesLocalization.Localize(header, CultureInfo.CurrentUICulture),
			Command = new DelegateCommand(execute)
		};
	}

	private void ShowRegion(string path)
	{
		_ApplicationService.BringToFront();
		_ = _SimpleComponentModelService.GetExportedValue<IRegionNavigationServiceContract>().ActivateAsync(path);
	}

	/// <summary>
	/// The overlay is owned by this window, which must have been shown for that; so it is made when
	/// the window first shows.
	/// </summary>
	private void OnContentRendered(object? sender, EventArgs e)
	{
		ContentRendered -= OnContentRendered;
		_NotificationOverlayService.InitializeOverlay(this);
	}

	protected override void OnLocationChanged(EventArgs e)
	{
		// The base refreshes MonitorId first. The view model restores the saved bounds on the
		// first report, when it names the saved display.
		base.OnLocationChanged(e);
		if (ViewModel is { } viewModel)
		{
			viewModel.DisplayId = MonitorId;
		}
	}

	private void ApplyViewBounds(Rect viewBounds)
	{
		if (viewBounds.IsEmpty)
		{
			return;
		}

		Left = viewBounds.Left;
		Top = viewBounds.Top;
		Width = viewBounds.Width;
		Height = viewBounds.Height;
	}

	private void ReportViewBounds()
	{
		// Only the bounds of the normal state are kept; maximized and minimized windows report
		// their restore bounds.
		ViewModel?.UpdateViewBoundsSettings(WindowState == WindowState.Normal ? new Rect(Left, Top, ActualWidth, ActualHeight) : RestoreBounds);
	}

	private async void OnClosing(object? sender, CancelEventArgs e)
	{
		if (_IsClosingConfirmed || ViewModel is not { } viewModel)
		{
			return;
		}

		// The steps close asynchronously (e.g. logout); the window closes once they all agree.
		e.Cancel = true;
		if (await viewModel.OnClosingAsync())
		{
			_IsClosingConfirmed = true;
			Close();
		}
	}
}
