namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Defines the contract for opening project files that are compatible with the application.
    /// </summary>
    /// <remarks>
    /// This interface abstracts the logic for determining whether a file represents a supported project type
    /// and for performing the appropriate actions to open such project files within the application context.
    /// </remarks>
    public interface IOpenProjectFileServiceContract
    {
        #region Methods

        /// <summary>
        /// Handles the opening of a project file by resolving its corresponding software configuration and initiating the launch process.
        /// </summary>
        /// <param name="filePath">The full path to the project file to be opened.</param>
        /// <param name="suppressDialog">Determines whether the choose software or file does not exist dialog should be suppressed.</param>
        /// <returns>A value indicating whether the project file was opened.</returns>
        bool OpenProject(string filePath, bool suppressDialog = false);

        /// <summary>
        /// Initializes a dialog to edit the file association of the given file with the software defined in the config.json.
        /// </summary>
        /// <param name="filePath">The relative path to the project file.</param>
        /// <param name="softwareName">The name of the software from the config.json.</param>
        /// <param name="majorVersion">The major version of the software.</param>
        /// <param name="id">The id of the software.</param>
        /// <param name="displayName">The display name of the software.</param>
        /// <returns>If the file association was changed successfully.</returns>
        bool EditProjectFileAssociation(string filePath, string softwareName, string majorVersion, string id, string displayName);
        #endregion Methods
    }
}
