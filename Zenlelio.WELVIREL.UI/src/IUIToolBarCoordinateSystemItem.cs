/*
 * Toolbar entry tied to one axis of a 2D coordinate system.
 */
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUIToolBarCoordinateSystemItem : IUIToolBarItem
    {
        EUICoordinateSystem2DAxis Axis
        {
            get;
        }

    } // interface IUIToolBarCoordinateSystemItem

} // namespace Zenlelio.WELVIREL.UI
