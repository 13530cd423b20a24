/*
 * Lays out an installed software bundle: a name, the selected installed item the view can set, a
 * region and its name for hosted content, an info-panel flag, a navigation command, and Update,
 * which takes a sequence of ISoftware.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (InstalledSoftwareBundleItemViewModel).
    /// </summary>
    public interface IInstalledSoftwareBundleItemUiContract : ISoftwareBundleItemUiContract
    {
        string Name { get; }

        IInstalledSoftwareItemUiContract SelectedItem { get; set; }

        IRegion Region { get; }

        string RegionName { get; }

        bool ShowInfoPanel { get; }

        ICommand NavigateToAvailableSoftwareUpdateCommand { get; }

        void Update(IEnumerable<ISoftware> bundle);
    }
}
