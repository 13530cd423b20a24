namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Base for items that show arbitrary content.
    /// </summary>
    public interface IUIContentItem : IUIItem
    {
        object Content
        {
            get;
        }

    } // interface IUIContentItem

} // namespace Zenlelio.WELVIREL.UI
