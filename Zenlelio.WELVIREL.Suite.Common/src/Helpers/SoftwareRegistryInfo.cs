namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Installed version, installation location and uninstall command of a software, read from its
    /// uninstall entry in the registry. The values are null when no entry matched.
    /// </summary>
    public sealed class SoftwareRegistryInfo
    {
        public string InstalledVersion { get; set; }

        public string InstallationLocation { get; set; }

        public string UninstallString { get; set; }

        public string DisplayName { get; set; }
    }
}
