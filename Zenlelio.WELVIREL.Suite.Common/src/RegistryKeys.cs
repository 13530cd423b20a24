/*
 * Registry value names and key paths for reading installed programs from the Windows Uninstall
 * keys in both the native and the WOW6432Node view, plus a current-user Network key and its
 * RemotePath value.
 */
namespace Zenlelio.WELVIREL.Suite.Common
{
    public static class RegistryKeys
    {
        public const string DISPLAY_NAME_KEY = "DisplayName";
        public const string INSTALL_LOCATION_KEY = "InstallLocation";
        public const string UNINSTALL_STRING_KEY = "UninstallString";
        public const string DISPLAY_VERSION_KEY = "DisplayVersion";
        public const string UNINSTALL_SUB_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// On 64-bit Windows, entries of 32-bit programs sit under WOW6432Node, so both paths are
        /// read to see every install.
        /// </summary>
        public const string UNINSTALL_WOW64_SUB_PATH = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        public const string CURRENT_USER_NETWORK = @"Network";
        public const string CURRENT_USER_NETWORK_REMOTE_PATH = @"RemotePath";
    }
}
