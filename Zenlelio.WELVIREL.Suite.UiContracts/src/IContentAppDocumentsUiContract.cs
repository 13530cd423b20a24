using System.Windows.Input;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ContentAppDocumentsViewModel).
    /// </summary>
    public interface IContentAppDocumentsUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string Name { get; }

        string Tooltip { get; }

        ICommand OpenDocumentCommand { get; }

        bool IsInitialized { get; }
    }
}
