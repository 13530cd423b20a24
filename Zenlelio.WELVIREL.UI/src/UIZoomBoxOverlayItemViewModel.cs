/*
 * Overlay item for a zoom box that holds a position plus tooltip, enabled and hidden state. It
 * derives from UIViewModel directly, so it declares its own copies of the toolbar item's three
 * properties.
 */
namespace Zenlelio.WELVIREL.UI
{
	public class UIZoomBoxOverlayItemViewModel : UIViewModel, IUIZoomBoxOverlayItem
	{
		private UIPointData _Position;
		/// <summary>
		/// Overlay items start enabled and not hidden.
		/// </summary>
		private bool _IsEnabled = true;
		private bool _IsHidden;
		private object _ToolTip;

		public UIPointData Position { get => _Position; set => SetProperty(ref _Position, value, nameof(Position)); }

		public object ToolTip { get => _ToolTip; set => SetProperty(ref _ToolTip, value, nameof(ToolTip)); }
		public bool IsEnabled { get => _IsEnabled; set => SetProperty(ref _IsEnabled, value, nameof(IsEnabled)); }
		public bool IsHidden { get => _IsHidden; set => SetProperty(ref _IsHidden, value, nameof(IsHidden)); }
	}
}
