using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI
{
	/// <summary>
	/// Window home button; the command and its parameter are passed through unchanged.
	/// </summary>
	public class UIWindowHomeButtonViewModel : UIViewModel, IUIWindowHomeButton
	{
		private ICommand _Command;
		private object _CommandParameter;
		private object _ToolTip;
		/// <summary>
		/// Enabled by default but not selected.
		/// </summary>
		private bool _IsEnabled = true;
		private bool _IsSelected;

		public ICommand Command { get => _Command; set => SetProperty(ref _Command, value, nameof(Command)); }
		public object CommandParameter { get => _CommandParameter; set => SetProperty(ref _CommandParameter, value, nameof(CommandParameter)); }
		public object ToolTip { get => _ToolTip; set => SetProperty(ref _ToolTip, value, nameof(ToolTip)); }
		public bool IsEnabled { get => _IsEnabled; set => SetProperty(ref _IsEnabled, value, nameof(IsEnabled)); }
		public bool IsSelected { get => _IsSelected; set => SetProperty(ref _IsSelected, value, nameof(IsSelected)); }
	}
}
