using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (AboutShortcutDialogViewModel).
    /// </summary>
    public interface IAboutShortcutDialogUiContract : IAboutShortcutDialog
    {
        string Text { get; }
    }
}
