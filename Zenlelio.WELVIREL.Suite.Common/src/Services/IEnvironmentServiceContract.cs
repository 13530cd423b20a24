using SystemEnvironment = System.Environment;
using System.Globalization;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Provides access to environment variables and well-known paths
    /// for the current execution context and all users.
    /// </summary>        
    public interface IEnvironmentServiceContract
    {       
        /// <summary>
        /// Gets the path to the given special folder.
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        string GetFolderPath(SystemEnvironment.SpecialFolder folder);

        /// <summary>
        /// Expands the environment variables of a given string
        /// </summary>
        /// <param name="name">The path to expands</param>
        /// <returns></returns>
        string ExpandEnvironmentVariables(string name);
        
        /// <summary>
        /// Environment current user name.
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Gets the machine name.
        /// </summary>
        string MachineName { get; }

        /// <summary>
        /// Gets the application base path.
        /// </summary>
        string AppBaseDirectory { get; }
        
        /// <summary>
        /// Gets the base application log path (begins with environment variables).
        /// </summary>
        string AppLogDirectory { get; }

        /// <summary>
        /// Gets the suite temp directory (absolute path).
        /// </summary>
        string SuiteTempDirectory { get; }

        /// <summary>
        /// Gets the suite download cache directory in all users.
        /// </summary>
        string SuiteDownloadCacheDirectory { get; }

        /// <summary>
        /// Gets the Suite App base download directory where temporary downloads from
        /// different update sources are pointed to.
        /// </summary>
        string SuiteUpdateSourceDownloadBaseTempDirectory { get; }

        /// <summary>
        /// Gets the Suite App download directory (include username) where temporary downloads from
        /// different update sources are pointed to.
        /// </summary>
        string SuiteUpdateSourceDownloadTempDirectory { get; }

        /// <summary>
        /// Gets the dalnetro suite app directory in all users.
        /// </summary>
        string DalnetroSuiteAppDirectory { get; }

        /// <summary>
        /// Gets the suite app directory in all users.
        /// </summary>
        string SuiteAppDirectory { get; }

        /// <summary>
        /// Gets the Suite App directory in current users.
        /// </summary>
        string SuiteAppUserDirectory { get; }

        /// <summary>
        /// Gets the notifications directory in current user
        /// </summary>
        string SuiteAppUserNotificationsDirectory { get; }
        
        /// <summary>
        /// Gets the directory that contains the Suite App user specific installation files
        /// </summary>
        string SuiteAppUserInstallationsDirectory { get; }
        
        /// <summary>
        /// Gets the elevation pipe name for the current windows session
        /// </summary>
        string ElevationServicePipeName { get; }

        /// <summary>
        /// Gets the path to the available software (directory) in all users.
        /// </summary>
        string AvailableSoftwareDirectory { get; }

        /// <summary>
        /// Gets the path to the installed software in all users.
        /// </summary>
        string InstalledSoftwareDirectory { get; }
        
        /// <summary>
        /// Gets the path to the backup directory in all users.
        /// </summary>
        string InstalledSoftwareBackupDirectory { get; }

        /// <summary>
        /// Gets the path to the Configurations (directory) in all users.
        /// </summary>
        string ConfigurationsDirectory { get; }

        /// <summary>
        /// Gets the path to the project file associations (json file) in all users.
        /// </summary>
        string ProjectFileAssociationDirectory { get; }

        /// <summary>
        /// Gets the path to the users (local) Downloads path where the default Browsers stores the downloaded data.
        /// </summary>
        string UserDownloadsDirectory { get; }

        /// <summary>
        /// Gets the path to the revocation license files (directory)
        /// </summary>
        string RevocationFilesDirectory { get; }

        /// <summary>
        /// Gets the path to the suite license files (directory)
        /// </summary>
        string SuiteLicenseFilesDirectory { get; }

        /// <summary>
        /// Gets the path to the ZENLELIO license files (directory)
        /// </summary>
        string ZenlelioLicenseDataDirectory { get; }

        /// <summary>
        /// Gets the number of milliseconds that have passed since the system was started (basically from Windows 10)
        /// </summary>
        long TickCount64 { get; }

        /// <summary>
        /// Gets the value indicating whether the current process is running in user-interactive mode.
        /// </summary>
        bool UserInteractive { get; }

        /// <summary>
        /// Get the default user ui culture.
        /// </summary>
        /// <returns></returns>
        CultureInfo GetDefaultUICulture();

        /// <summary>
        /// Gets the random file name by path.
        /// </summary>
        /// <returns>Full path to random file</returns>
        string GetRandomFileName();
        
        /// <summary>
        /// Gets the system temp direcrory.
        /// </summary>
        /// <returns>System temp directory</returns>
        string GetTempPath();
        
        /// <summary>
        /// Retrieves the value of the specified variable from the current process or from the Windows operating system for the current user.
        /// </summary>
        /// <param name="variable">The name of the variable to get the value for.</param>
        /// <returns>The value of the environment variable specified by variable, or empty if the environment variable is not found.</returns>
        string GetEnvironmentVariable(string variable);

        /// <summary>
        /// Waits until environment variable refresh is completed
        /// </summary>
        Task WaitForEnvironmentVariablesRefreshAsync();
    }
}
