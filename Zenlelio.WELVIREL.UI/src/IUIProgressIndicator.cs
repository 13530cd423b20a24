/*
 * Progress window contract: Show, ShowInParallelThread and Close control how long it lives. It
 * redeclares the inherited read-only progress members with setters, so callers can update the
 * instruction, the percentage and the cancellation state.
 */
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUIProgressIndicator : IUIProgressInfo
    {
        void Show();

        void ShowInParallelThread();

        void Close();


        new string Instruction
        {
            get;
            set;
        }

        /// <summary>
        /// Null leaves the percentage unset; as a byte it holds values from 0 to 255.
        /// </summary>
        new byte? Percentage
        {
            get;
            set;
        }

        new ICommand CancelCommand
        {
            get;
            set;
        }

        new string CancelText
        {
            get;
            set;
        }

        new bool IsCancelling
        {
            get;
            set;
        }

        // true: window will be focused automatically again after closing.
        bool ActivateMainWindowOnClose
        {
            get;
            set;
        }

    } // interface IUIProgressIndicator

} // namespace Zenlelio.WELVIREL.UI
