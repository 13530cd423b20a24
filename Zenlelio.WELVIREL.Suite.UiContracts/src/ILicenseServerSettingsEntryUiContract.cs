/*
 * Lays out one configured license server entry: an editable server name, a localized validation
 * error that may be null, a delete command, ValidateServer returning a bool, and
 * CheckConnectionAsync with CheckingConnection and IsServerReachable.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ServerEntryViewModel).
    /// </summary>
    public interface ILicenseServerSettingsEntryUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        Task CheckConnectionAsync();

        ILocalizationData? ValidationError { get; }

        string ServerName { get; set; }

        ICommand DeleteCommand { get; }

        bool CheckingConnection { get; }

        /// <summary>
        /// A nullable bool, so it has a third state besides true and false.
        /// </summary>
        bool? IsServerReachable { get; }

        bool ValidateServer();
    }
}
