/*
 * Internal constants for legacy software handling: add-on and package file endings, package and
 * meta JSON file names, the legacy product name, directory names, driver directories and a
 * command-line option. Being internal, they are visible only inside this assembly.
 */
namespace Zenlelio.WELVIREL.Suite.Common
{
    internal static class LegacySoftware
    {
        public const string ADD_ONS_PACKAGE_FILE_ENDING = ".package";
        public const string ADD_ONS_ADDON_FILE_ENDING = ".addon";
        public const string ADD_ONS_PACKAGE_JSON = "package.json";
        public const string ADD_ONS_META_JSON = "metainfo.json";
        public const string LEGACY_SOFTWARE_NAME = "ZENLELIO-INSPECT";
        /// <summary>
        /// The braces mark a literal token, so any text holding it must have it replaced by string
        /// substitution to get a real major version.
        /// </summary>
        public const string ADD_ONS_MAJOR_VERSION_PLACEHOLDER = "{MajorVersion}";
        public const string ADD_ONS_PACKAGE_DIRECTORY = "dalnetro_packages";
        public const string ADD_ONS_ADDON_DIRECTORY = "dalnetro_addons";
        public const string LEGACY_DRIVER_REMOTE_DIR = "3rdparty";
        public const string LEGACY_DRIVER_LOCAL_DIR = "update-3rdparty";
        public const int ADAPTER_MINIMUM_REQUIRED_MAJOR_VERSION = 2027;
        public const string ADD_ONS_COMMANDLINE_OPTION = "-packages";
    }
}
