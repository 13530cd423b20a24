using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views;

/// <summary>
/// The main window: the step navigation of <see cref="IMainUiContract"/> and the region in which
/// the view of the selected step is shown.
/// </summary>
[ViewExport(typeof(IMainUiContract))]
[ExcludeFromCodeCoverage]
public partial class MainView : UIWindow
{
	private readonly ILogger<MainView> _Logger;
	private bool _IsClosingConfirmed;

	[ImportingConstructor]
	public MainView([Import] ILoggerFactory loggerFactory)
	{
		InitializeComponent();
		DataContextChanged += OnDataContextChanged;
		LocationChanged += (_, _) => ReportViewBounds();
		SizeChanged += (_, _) => ReportViewBounds();
		Closing += OnClosing;
		_Logger = new Logger<MainView>(loggerFactory);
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
			((INotifyPropertyChanged)newViewModel).PropertyChanged += OnViewModelPropertyChanged;
			// The saved display: the window is placed on it when its handle is made.
			if (!string.IsNullOrEmpty(newViewModel.DisplayId))
			{
				MonitorId = newViewModel.DisplayId;
			}
			ApplyViewBounds(newViewModel.ViewBounds);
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
