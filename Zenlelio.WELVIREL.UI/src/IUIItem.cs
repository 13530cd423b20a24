namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Root item contract shared by tool bars, menus and button bars.
    /// </summary>
    public interface IUIItem
    {
        /// <summary>
        /// A tooltip object (string is converted to textblock automatic.
        /// </summary>
        /// <remarks>
        /// A tooltip can be in the form of a string or UI element.
        /// </remarks>
        object ToolTip
        {
            get;
        }

        /// <summary>
        /// Settable, so a view can turn an item off whatever its command allows.
        /// </summary>
        bool IsEnabled
        {
            get;
            set;
        }

    } // interface IUIItem

} // namespace Zenlelio.WELVIREL.UI
