using System.Text.RegularExpressions;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Reads the uninstall entries of installed software (HKLM Uninstall and its WOW6432Node
    /// twin) and finds the entry of one software in them.
    /// </summary>
    public static class RegistryInfoHelpers
    {
        /// <summary>
        /// Reads every uninstall entry as a dictionary of value name to value text (names compared
        /// case-insensitively).
        /// </summary>
        public static Task<IReadOnlyList<IReadOnlyDictionary<string, string?>>> GetInstalledSoftwareRegistryInfoAsync(IReadOnlyRegistryServiceContract registryService, ILogger logger)
        {
            ArgumentNullException.ThrowIfNull(registryService);

            return Task.Run(() => GetInstalledSoftwareRegistryInfo(registryService, logger));
        }

        internal static IReadOnlyList<IReadOnlyDictionary<string, string?>> GetInstalledSoftwareRegistryInfo(IReadOnlyRegistryServiceContract registryService, ILogger logger)
        {
            List<IReadOnlyDictionary<string, string?>> result = [];

            foreach (string uninstallPath in new[] { RegistryKeys.UNINSTALL_SUB_PATH, RegistryKeys.UNINSTALL_WOW64_SUB_PATH })
            {
                using IReadOnlyRegistryKey uninstallKey = registryService.LocalMachine?.OpenSubKey(uninstallPath);

                if (uninstallKey is null)
                {
                    logger?.LogDebug("Registry key {path} not found", uninstallPath);
                    continue;
                }

                foreach (string subKeyName in uninstallKey.GetSubKeyNames())
                {
                    using IReadOnlyRegistryKey subKey = uninstallKey.OpenSubKey(subKeyName);

                    if (subKey is null)
                    {
                        continue;
                    }

                    Dictionary<string, string?> values = new(StringComparer.OrdinalIgnoreCase);
                    foreach (string valueName in subKey.GetValueNames())
                    {
                        values[valueName] = subKey.GetValue(valueName)?.ToString();
                    }

                    result.Add(values);
                }
            }

            logger?.LogDebug("Found {count} uninstall entries in the registry", result.Count);

            return result;
        }

        /// <summary>
        /// Finds the uninstall entry whose display name matches <paramref name="installerDisplayName"/>
        /// (the name itself or a regular expression for the whole name, case-insensitive) and whose
        /// version starts with <paramref name="majorVersion"/>; the highest version wins. The version
        /// is read from the value <paramref name="versionInformationInRegistry"/>, or DisplayVersion
        /// when none is given.
        /// </summary>
        /// <returns>The found values; all null when no entry matched.</returns>
        public static SoftwareRegistryInfo GetRegistryInstallationVersionAndInstallationLocation(IReadOnlyList<IReadOnlyDictionary<string, string?>> installedSoftwareRegistryInfo,
            string majorVersion, string installerDisplayName, string versionInformationInRegistry, ILogger logger)
        {
            SoftwareRegistryInfo info = new();

            if (installedSoftwareRegistryInfo is null || string.IsNullOrWhiteSpace(installerDisplayName))
            {
                return info;
            }

            string versionValueName = string.IsNullOrWhiteSpace(versionInformationInRegistry) ? RegistryKeys.DISPLAY_VERSION_KEY : versionInformationInRegistry;

            IReadOnlyDictionary<string, string?> entry = installedSoftwareRegistryInfo
                .Where(values => values is not null && IsDisplayNameMatch(GetValue(values, RegistryKeys.DISPLAY_NAME_KEY), installerDisplayName))
                .Where(values => string.IsNullOrEmpty(majorVersion) || (GetValue(values, versionValueName)?.StartsWith(majorVersion, StringComparison.InvariantCulture) ?? false))
                .OrderByDescending(values => VersionHelpers.VersionStringToVersion(GetValue(values, versionValueName)))
                .FirstOrDefault();

            if (entry is null)
            {
                logger?.LogDebug("No uninstall entry found for {installerDisplayName} {majorVersion}", installerDisplayName, majorVersion);
                return info;
            }

            info.InstalledVersion = GetValue(entry, versionValueName);
            info.InstallationLocation = GetValue(entry, RegistryKeys.INSTALL_LOCATION_KEY);
            info.UninstallString = GetValue(entry, RegistryKeys.UNINSTALL_STRING_KEY);
            info.DisplayName = GetValue(entry, RegistryKeys.DISPLAY_NAME_KEY);

            return info;
        }

        /// <summary>
        /// True when the display name equals the pattern or the pattern, as a regular expression,
        /// matches the whole display name (both case-insensitive).
        /// </summary>
        internal static bool IsDisplayNameMatch(string displayName, string pattern)
        {
            if (displayName is null || pattern is null)
            {
                return false;
            }

            if (string.Equals(displayName, pattern, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            try
            {
                return Regex.IsMatch(displayName, "^(?:" + pattern + ")$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            }
            catch (ArgumentException)
            {
                // Not a valid regular expression: only the plain comparison above applies.
                return false;
            }
        }

        private static string GetValue(IReadOnlyDictionary<string, string?> values, string name)
        {
            return name is not null && values.TryGetValue(name, out string? value) ? value : null;
        }
    }
}
