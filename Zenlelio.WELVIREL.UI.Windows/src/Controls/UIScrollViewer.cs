/*
 * A ScrollViewer that scrolls sideways while either Shift key is held. Otherwise it lets wheel
 * events pass on to outer elements when vertical scrolling is already at the top or bottom.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
	[TemplatePart( Name = "PART_ItemsContainer", Type = typeof( UIScrollViewer ) )]
	public class UIScrollViewer : ScrollViewer
	{
		protected override void OnMouseWheel( MouseWheelEventArgs e ) {
			if ( Keyboard.IsKeyDown( Key.LeftShift ) || Keyboard.IsKeyDown( Key.RightShift ) ) {
				// A positive Delta (wheel turned away from the user) lowers the horizontal offset,
				// moving the view left.
				ScrollToHorizontalOffset( HorizontalOffset - e.Delta );
				if ( !PassRoutedEventBehaviour.GetPassMouseWheelEvent( this ) ) {
					e.Handled = true;
				}
			}
			else {
				base.OnMouseWheel( e );
				// An upward turn at offset 0, or a downward turn at or past the bottom, is marked
				// unhandled so an enclosing element can act on it.
				if ( e.Delta > 0 && System.Math.Abs( VerticalOffset ) < double.Epsilon
					|| ( e.Delta <= 0 && VerticalOffset >= ( ExtentHeight - ViewportHeight ) ) ) {
					e.Handled = false;
				}
			}
		}
	}
}
