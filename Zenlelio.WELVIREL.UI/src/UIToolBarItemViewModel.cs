/*
 * Shared base for toolbar item view models, holding tooltip, enabled and hidden state.
 */
namespace Zenlelio.WELVIREL.UI
{
	public abstract class UIToolBarItemViewModel : UIViewModel, IUIToolBarItem
	{
		private object _ToolTip;
		/// <summary>
		/// Items start enabled and not hidden.
		/// </summary>
		private bool _IsEnabled = true;
		private bool _IsHidden;

		public object ToolTip { get => _ToolTip; set => SetProperty(ref _ToolTip, value, nameof(ToolTip)); }
		public bool IsEnabled { get => _IsEnabled; set => SetProperty(ref _IsEnabled, value, nameof(IsEnabled)); }
		/// <summary>
		/// Virtual, so derived items can change how the hidden state is read or stored.
		/// </summary>
		public virtual bool IsHidden { get => _IsHidden; set => SetProperty(ref _IsHidden, value, nameof(IsHidden)); }
	}
}
