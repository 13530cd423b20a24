/*
 * Lays out the input for adding a license server: the entered name, a validation error that may be
 * null, add and plus commands, a settable flag for showing the input, and methods to validate and
 * clean up the input.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (NewServerEntryViewModel).
    /// </summary>
    public interface ILicenseServerSettingsNewEntryUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string NewServer { get; set; }

        ILocalizationData? ValidationError { get; }

        ICommand AddCommand { get; }

        ICommand PlusCommand { get; }

        bool IsAddNewServerVisible { get; set; }

        bool HasParentItems { get; }

        /// <summary>
        /// Returns nothing, unlike the bool ValidateServer of an existing entry, so any result has
        /// to be read from members such as ValidationError.
        /// </summary>
        void ValidateServer();

        void CleanupInput(bool cleanAll);
    }
}
