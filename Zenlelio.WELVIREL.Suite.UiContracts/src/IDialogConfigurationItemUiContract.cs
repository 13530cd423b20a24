/*
 * Lays out a configuration entry in a dialog as an IHeadered item: names, read-only apps and
 * license sections with flags about them, a selection state the view can set, and an Id.
 */
namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (DialogConfigurationItemViewModel).
    /// </summary>
    public interface IDialogConfigurationItemUiContract : IHeadered
    {
        /// <summary>
        /// Returns a Task, so callers can await it to see when starting with the given project file
        /// completes or fails.
        /// </summary>
        Task StartProject(string projectFile);

        string ConfigurationName { get; }

        string ProductName { get; }

        IReadOnlyCollection<IContentConfigurationAppUiContract> Apps { get; }

        IReadOnlyCollection<IContentConfigurationLicenseSectionUiContract> LicenseSections { get; }

        bool IsSelected { get; set; }

        bool HasApps { get; }

        bool HasLicenses { get; }

        bool HasMissingApps { get; }

        string Id { get; }
    }
}
