using System.Collections.Generic;
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Read-only registry access; no member here writes a value.
    /// </summary>
    public interface IReadOnlyRegistryServiceContract
    {
        #region Methods

        /// <summary>
        /// Returns defaultValue when the key or value cannot be read.
        /// </summary>
        object GetValue(string keyName, string valueName, object defaultValue);

        /// <summary>
        /// Iterates through registry subkeys of HKEY_LOCAL_MACHINE\SOFTWARE\Windows\CurrentVersion\Uninstall and
        /// HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432NODE\Windows\CurrentVersion\Uninstall and looks the installed software that matches the pattern.
        /// Returns the value of requested value in the registry, if it dows not exists default value is returned
        /// </summary>
        /// <param name="softwareNamePattern">The regex pattern to search matching installed software</param>
        /// <param name="valueName">The value name of which the value shall be retrived from the registry</param>
        /// <param name="versionString">The registry value string to test .NET version dependency</param>
        /// <param name="version">If <paramref name="versionString"/> is declared the <paramref name="version"/> is the key to match the .NET version</param>
        /// <returns>the value of <paramref name="valueName"/> or a default value if nothing found</returns> 
        string FindRegistryValueOfInstalledSoftware(string softwareNamePattern, 
            string valueName, 
            string versionString = null, 
            string version = null);

        /// <summary>
        /// Reads the uninstall entry of the installer with this display name as name/value pairs.
        /// </summary>
        IReadOnlyDictionary<string, string> GetInstalledSoftwareInfo(string installerDisplayName);

        bool GetIsSoftwareInstalled(string softwareName);

        /// <summary>
        /// Resolves a mapped drive letter of the current user to its UNC share path.
        /// </summary>
        string GetCurrentUserNetworkDriveUncPath(char networkDriveLetter);

        #endregion Methods
        #region Properties

        /// <summary>
        /// Root hives, exposed read-only in the same way as the Microsoft.Win32.Registry fields.
        /// </summary>
        IReadOnlyRegistryKey CurrentUser { get; }
        IReadOnlyRegistryKey LocalMachine { get; }
        IReadOnlyRegistryKey ClassesRoot { get; }
        IReadOnlyRegistryKey Users { get; }
        IReadOnlyRegistryKey PerformanceData { get; }
        IReadOnlyRegistryKey CurrentConfig { get; }

        #endregion Properties
    }
}
