namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (FrameworkAgreementViewModel).
    /// </summary>
    public interface IFrameworkAgreementUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsFrameworkAgreementAccepted { get; set; }

        string FrameworkAgreementFilePath { get; }

        System.Windows.Input.ICommand CancelCommand { get; }

        System.Windows.Input.ICommand ContinueCommand { get; }

        bool IsInitialized { get; }
    }
}
