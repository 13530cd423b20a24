/*
 * Lays out what the settings step for connected servers offers its view: a thread-safe observable
 * list of configured entries with a count and an emptiness flag, a separate new-entry contract,
 * and commands to add a connection and cancel a login.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ConnectedQualitySettingsStepItemViewModel).
    /// </summary>
    public interface IConnectedQualitySettingsStepItemUiContract : ISettingsStepItem
    {
        int ConfiguredConnectionsCount { get; }

        bool HasEntries { get; }

        IThreadSafeObservableCollection<IConnectedQualitySettingsEntryUiContract> ConfiguredConnections { get; }

        IConnectedQualitySettingsNewEntryUiContract NewServer { get; }

        ICommand AddConnectionCommand { get; }

        /// <summary>
        /// The only settable member, so the view can assign the browser instance to the view model.
        /// The other members are read-only through this contract.
        /// </summary>
        IWebBrowser Browser { get; set; }

        ICommand CancelLoginCommand { get; }
    }
}
