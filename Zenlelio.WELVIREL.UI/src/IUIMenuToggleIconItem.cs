namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Menu item that shows ActiveIcon when checked.
    /// </summary>
    public interface IUIMenuToggleIconItem : IUIMenuItem
    {
        /// <summary>
        /// Can be EUIButtonObjectIcons, EUIButtonUnitIcons or EUIButtonIcons
        /// </summary>
        System.Enum ActiveIcon
        {
            get;
        }

    } // interface IUIMenuToggleIconItem

} // namespace Zenlelio.WELVIREL.UI
