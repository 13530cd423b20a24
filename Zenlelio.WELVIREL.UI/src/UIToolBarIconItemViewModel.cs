
namespace Zenlelio.WELVIREL.UI
{
	/// <summary>
	/// Standalone icon item; it is not a UIToolBarItemViewModel, so it repeats ToolTip, IsEnabled
	/// and IsHidden itself.
	/// </summary>
	public class UIToolBarIconItemViewModel : UIViewModel, IUIToolBarIconItem
	{
		private object _ToolTip;
		private bool _IsEnabled = true;
		private bool _IsHidden;
		private System.Enum _Icon;

		public object ToolTip { get => _ToolTip; set => SetProperty(ref _ToolTip, value, nameof(ToolTip)); }
		public bool IsEnabled { get => _IsEnabled; set => SetProperty(ref _IsEnabled, value, nameof(IsEnabled)); }
		public bool IsHidden { get => _IsHidden; set => SetProperty(ref _IsHidden, value, nameof(IsHidden)); }
		public System.Enum Icon { get => _Icon; set => SetProperty(ref _Icon, value, nameof(Icon)); }
	}
}
