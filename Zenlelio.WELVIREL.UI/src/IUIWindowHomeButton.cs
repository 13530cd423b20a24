namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// The home button in a window's title bar.
    /// </summary>
    public interface IUIWindowHomeButton : IUICommandItem, IUISelectableItem, IUIItem
    {
    } // interface IUIWindowHomeButton

} // namespace Zenlelio.WELVIREL.UI
