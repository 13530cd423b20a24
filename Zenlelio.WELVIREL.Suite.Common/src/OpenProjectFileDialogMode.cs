/*
 * Selects whether the project file dialog opens or edits: Open is 0 and Edit is 1.
 */
namespace Zenlelio.WELVIREL.Suite.Common
{
    public enum OpenProjectFileDialogMode
    {
        Open, Edit
    }
}
