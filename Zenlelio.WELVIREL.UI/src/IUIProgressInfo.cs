/*
 * Progress message that adds a cancel command, the text for the cancel button and a cancelling
 * flag, all read-only.
 */
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUIProgressInfo : IUIProgressMessage
    {
        ICommand CancelCommand
        {
            get;
        }

        string CancelText
        {
            get;
        }

        bool IsCancelling
        {
            get;
        }

    } // interface IUIProgressInfo

} // namespace Zenlelio.WELVIREL.UI
