/*
 * Describes a file-list entry: a header, a description and an icon for display, plus two separate
 * pairs of command and parameter, one for the main action and one for deletion.
 */
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUIFileListItem
    {
        string Header
        {
            get;
        }

        string Description
        {
            get;
        }

        object Icon
        {
            get;
        }

        ICommand Command
        {
            get;
        }

        object CommandParameter
        {
            get;
        }

        ICommand DeleteCommand
        {
            get;
        }

        object DeleteCommandParameter
        {
            get;
        }

    } // interface IUIFileListItem

} // namespace Zenlelio.WELVIREL.UI
