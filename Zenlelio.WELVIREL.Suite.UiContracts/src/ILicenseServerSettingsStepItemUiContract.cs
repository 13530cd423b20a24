/*
 * Lays out the license server settings step in two scopes, local machine and current user. Each
 * scope has its own read-only observable list of server entries and its own new-entry contract,
 * alongside a distributed server string and flags for refreshing and for having any distributed
 * server.
 */
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LicenseServerSettingsStepItemViewModel).
    /// </summary>
    public interface ILicenseServerSettingsStepItemUiContract : ISettingsStepItem
    {
        IReadOnlyObservableCollection<ILicenseServerSettingsEntryUiContract> ThalesServerLocalMachine { get; }

        IReadOnlyObservableCollection<ILicenseServerSettingsEntryUiContract> ThalesServerCurrentUser { get; }

        bool HasAnyDistributedLicenseServer { get; }

        ILicenseServerSettingsNewEntryUiContract NewServerLocalMachine { get; }

        ILicenseServerSettingsNewEntryUiContract NewServerCurrentUser { get; }

        bool IsRefreshingLicenses { get; }

        string DistributedThalesServer { get; }
    }
}
