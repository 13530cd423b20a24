/*
 * Lays out the content view of a configuration as an ISolutionUiContract: a news content contract,
 * a close command, product name and sub-header, read-only collections of apps and license
 * sections, and flags about those collections.
 */
using System.Windows.Input;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ContentConfigurationItemViewModel).
    /// </summary>
    public interface IContentConfigurationItemUiContract : ISolutionUiContract
    {
        void ResetView();

        IContentNewsUiContract NewsContent { get; }

        ICommand CloseCommand { get; }

        string ProductName { get; }

        /// <summary>
        /// The only settable member here, so any holder of the contract can write whether the
        /// configuration details are loaded.
        /// </summary>
        bool IsConfigurationDetailsLoaded { get; set; }

        IReadOnlyCollection<IContentConfigurationAppUiContract> Apps { get; }

        IReadOnlyCollection<IContentConfigurationLicenseSectionUiContract> LicenseSections { get; }

        bool HasMissingApps { get; }

        bool HasApps { get; }

        bool HasLicenses { get; }

        string SubHeader { get; }
    }
}
