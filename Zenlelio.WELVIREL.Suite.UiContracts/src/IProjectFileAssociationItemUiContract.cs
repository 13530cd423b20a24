/*
 * Declares one project or configuration file for its list row: file name and path, product or
 * configuration, major version and an error message, a command that opens the file with a flag
 * while it starts, and further menu items.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ProjectFileAssociationItemViewModel).
    /// </summary>
    public interface IProjectFileAssociationItemUiContract : IHeadered
    {
        string FileName { get; }

        string FilePath { get; }

        string ProductOrConfiguration { get; }

        string DisplayMajorVersion { get; }

        ILocalizationData ErrorMessage { get; }

        ICommand OpenFileCommand { get; }

        bool IsOpenFileStarting { get; }

        IEnumerable<IUIMenuItem> MenuItems { get; }

        string ProjectOrConfigurationId { get; }
    }
}
