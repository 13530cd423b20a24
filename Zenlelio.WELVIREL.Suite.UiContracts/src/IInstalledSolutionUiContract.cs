/*
 * Lays out an installed solution entry: license name and description, version, an Id, a start
 * button contract, an open command, a menu, a favorite flag the view can set, and flags for
 * refreshing, updating and pro or trial functionality.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (InstalledSolutionItemViewModel).
    /// </summary>
    public interface IInstalledSolutionUiContract : ISolutionUiContract
    {
        bool IsRefreshingData { get; }

        bool IsRefreshingLicense { get; }

        string LicenseName { get; }

        string LicenseDescription { get; }

        string Version { get; }

        bool IsUpdating { get; }

        IStartButtonUiContract StartButton { get; }

        bool IsProFunctionality { get; }

        bool IsTrialOrProFunctionality { get; }

        ICommand OpenSolutionCommand { get; }

        string Id { get; }

        bool IsFavorite { get; set; }

        IEnumerable<IUIMenuGenericItem> Menu { get; }
    }
}
