/*
 * Hideable zoom-box overlay with a settable position and change notification.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUIZoomBoxOverlayItem : IUIHideableItem, INotifyPropertyChanged
    {
        UIPointData Position
        {
            get;
            set;
        }
    } // interface IUIZoomBoxOverlayItem
} // namespace Zenlelio.WELVIREL.UI
