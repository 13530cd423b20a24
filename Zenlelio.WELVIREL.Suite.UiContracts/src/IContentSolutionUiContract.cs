/*
 * Lays out the content view of a solution: news content, a close command, installation state,
 * version strings, a sub-header and an Id. The install, license and start buttons are separate
 * contracts, each paired with its own view model.
 */
namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ContentSolutionItemViewModel).
    /// </summary>
    public interface IContentSolutionUiContract : ISolutionUiContract
    {
        void ResetView();

        UiContracts.IContentNewsUiContract NewsContent { get; }

        global::System.Windows.Input.ICommand CloseCommand { get; }

        bool IsInstalled { get; }

        UiContracts.IInstallButtonUiContract InstallButton { get; }

        UiContracts.ILicenseButtonsUiContract LicenseButtons { get; }

        string Version { get; }

        string DisplayVersionString { get; }

        UiContracts.IStartButtonUiContract StartButton { get; }

        string SubHeader { get; }

        string Id { get; }
    }
}
