namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// A chooser brush entry with extra content shown next to it.
    /// </summary>
    public interface IUIGradientChooserBrushExtendedContentItem : IUIGradientChooserBrushItem, IUIGradientChooserItem, IUIItem
    {
        object ExtendedContent
        {
            get;
        }

    } // interface IUIGradientChooserBrushExtendedContentItem

} // namespace Zenlelio.WELVIREL.UI
