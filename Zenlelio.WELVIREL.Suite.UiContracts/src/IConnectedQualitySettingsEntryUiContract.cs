using System.Windows.Input;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ConnectedQualitySettingsEntryViewModel).
    /// </summary>
    public interface IConnectedQualitySettingsEntryUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        Task CheckConnectivityAndTokenAsync();

        void ResetInvalidValues();

        bool IsAuthenticated { get; }

        ICommand DeleteCommand { get; }

        ICommand AuthenticateCommand { get; }

        ICommand LogoutCommand { get; }

        /// <summary>
        /// Plain DateTime, so its Kind is up to the implementation.
        /// </summary>
        DateTime AuthenticationExpirationDate { get; }

        bool IsBusy { get; set; }

        /// <summary>
        /// Guid identity, independent of the editable DisplayName and Url.
        /// </summary>
        Guid Id { get; }

        string DisplayName { get; set; }

        string Url { get; set; }

        Task CheckConnectionAsync();
    }
}
