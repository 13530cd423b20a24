/*
 * File-list entry that can also be marked as the default or the cancel choice.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IUIStartScreenItem : IUIFileListItem
    {
        bool IsDefault
        {
            get;
        }

        bool IsCancel
        {
            get;
        }
    } // interface IUIStartScreenItem
} // namespace Zenlelio.WELVIREL.UI
