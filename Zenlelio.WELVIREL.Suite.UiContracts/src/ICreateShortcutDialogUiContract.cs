using System.Windows.Input;
using System.Windows.Media;
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (CreateShortcutDialogViewModel).
    /// </summary>
    public interface ICreateShortcutDialogUiContract : ICreateShortcutDialog
    {
        ImageSource IconSource { get; }

        string ShortcutName { get; set; }

        string InvalidShortcutNameMessage { get; }

        ICommand OpenChooseIconDialog { get; }

        ICommand OpenAboutShortcutDialog { get; }
    }
}
