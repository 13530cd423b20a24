namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// An entry of a gradient or colour chooser.
    /// </summary>
    public interface IUIGradientChooserItem : IUIItem
    {
    } // interface IUIGradientChooserItem

} // namespace Zenlelio.WELVIREL.UI
