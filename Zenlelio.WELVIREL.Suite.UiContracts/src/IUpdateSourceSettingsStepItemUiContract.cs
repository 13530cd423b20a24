/*
 * Declares the settings page for where suite updates come from and for updating the suite itself:
 * the update source (internet, a user-defined path or none) with legacy file verification,
 * installed and highest available versions, release notes for both, and one suite action with its
 * progress, cancel command and security update flag. LazyInitialization is a call of its own,
 * apart from construction.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (UpdateSourceSettingsStepItemViewModel).
    /// </summary>
    public interface IUpdateSourceSettingsStepItemUiContract : ISettingsStepItem
    {
        ILocalizationData SuiteActionTitle { get; }

        void LazyInitialization();

        bool IsElevationServiceAvailable { get; }

        bool IsRefreshingSoftwareList { get; }

        bool UpdateSourceIsInternet { get; set; }

        bool UpdateSourceIsUserDefined { get; set; }

        string CustomPath { get; set; }

        bool UpdateSourceIsNone { get; set; }

        bool UseLegacyFileVerification { get; set; }

        ILocalizationData UpdateServiceInfoText { get; }

        ICommand SelectPathCommand { get; }

        bool HasInstalledReleaseNotes { get; }

        bool HasAvailableReleaseNotes { get; }

        string SuiteMaxAvailableVersion { get; }

        bool SuiteIsUpdateAvailable { get; }

        /// <summary>
        /// The installed version comes in three forms: major version, display string and full
        /// version string.
        /// </summary>
        string InstalledMajorVersion { get; }

        string InstalledDisplayVersionString { get; }

        string InstalledVersion { get; }

        bool SuiteIsUpdating { get; }

        double SuiteUpdateProgress { get; }

        ILocalizationData SuiteActionDescription { get; }

        ICommand SuiteActionCommand { get; }

        ICommand OpenMaxAvailableReleaseNotesCommand { get; }

        ICommand OpenInstalledReleaseNotesCommand { get; }

        ICommand CancelInstallationCommand { get; }

        bool IsDownloadingAvailableReleaseNotes { get; }

        bool IsDownloadingInstalledReleaseNotes { get; }

        bool IsSecurityUpdateAvailable { get; }
    }
}
