/*
 * Answers registry reads by full key path, and installed-software queries, on top of six root
 * adapters. GetValue splits the path at its first backslash, picks the root whose Name matches the
 * first segment and hands the rest to that root's GetValue. Every read therefore ends in the
 * adapter's log-and-default handling. The installed-software methods scan the entries that
 * RegistryInfoHelpers collects through this service and filter them by display name.
 */
using System.ComponentModel.Composition;

using Microsoft.Extensions.Logging;
using Microsoft.Win32;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Read-only registry service over the six registry roots. Key paths passed to
    /// <see cref="GetValue"/> start with the root's name (e.g. HKEY_CURRENT_USER\SOFTWARE\...).
    /// </summary>
    [Export(typeof(IReadOnlyRegistryServiceContract))]
    public class ReadOnlyRegistryService : IReadOnlyRegistryServiceContract
    {
        private readonly ILogger<ReadOnlyRegistryService> _Logger;

        /// <summary>
        /// Reads the registry of this machine.
        /// </summary>
        [ImportingConstructor]
        public ReadOnlyRegistryService([Import] ILoggerFactory loggerFactory)
            : this(loggerFactory,
                   new ReadOnlyRegistryKeyAdapter(Registry.CurrentUser, loggerFactory),
                   new ReadOnlyRegistryKeyAdapter(Registry.LocalMachine, loggerFactory),
                   new ReadOnlyRegistryKeyAdapter(Registry.ClassesRoot, loggerFactory),
                   new ReadOnlyRegistryKeyAdapter(Registry.Users, loggerFactory),
                   new ReadOnlyRegistryKeyAdapter(Registry.PerformanceData, loggerFactory),
                   new ReadOnlyRegistryKeyAdapter(Registry.CurrentConfig, loggerFactory))
        {
        }

        /// <summary>
        /// Takes the root keys directly so other key implementations can be supplied. Any root may
        /// be null, since GetValue skips null roots and the network drive lookup uses a
        /// null-conditional call.
        /// </summary>
        public ReadOnlyRegistryService(ILoggerFactory loggerFactory,
                                       IReadOnlyRegistryKey currentUser,
                                       IReadOnlyRegistryKey localMachine,
                                       IReadOnlyRegistryKey classesRoot,
                                       IReadOnlyRegistryKey users,
                                       IReadOnlyRegistryKey performanceData,
                                       IReadOnlyRegistryKey currentConfig)
        {
            // Only the logger factory is required; a null factory throws ArgumentNullException
            // before any property is set.
            _Logger = new Logger<ReadOnlyRegistryService>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
            CurrentUser = currentUser;
            LocalMachine = localMachine;
            ClassesRoot = classesRoot;
            Users = users;
            PerformanceData = performanceData;
            CurrentConfig = currentConfig;
        }

        #region Properties

        public IReadOnlyRegistryKey CurrentUser { get; }
        public IReadOnlyRegistryKey LocalMachine { get; }
        public IReadOnlyRegistryKey ClassesRoot { get; }
        public IReadOnlyRegistryKey Users { get; }
        public IReadOnlyRegistryKey PerformanceData { get; }
        public IReadOnlyRegistryKey CurrentConfig { get; }

        #endregion Properties
        #region Methods

        /// <inheritdoc />
        public object GetValue(string keyName, string valueName, object defaultValue)
        {
            // A null or empty key name returns the default without logging.
            if (string.IsNullOrEmpty(keyName))
            {
                return defaultValue;
            }

            // Splits at the first backslash only. "HKEY_CURRENT_USER\SOFTWARE\Vendor" gives root
            // "HKEY_CURRENT_USER" and sub path "SOFTWARE\Vendor". "HKEY_LOCAL_MACHINE" alone, or
            // with a trailing backslash, gives an empty sub path.
            int separatorIndex = keyName.IndexOf('\\');
            string rootName = separatorIndex < 0 ? keyName : keyName.Substring(0, separatorIndex);
            string subPath = separatorIndex < 0 ? string.Empty : keyName.Substring(separatorIndex + 1);

            // Compares each key's Name with the first segment, ignoring case, so injected keys
            // must report the standard root names. The first match in this fixed order wins.
            IReadOnlyRegistryKey root = new[] { CurrentUser, LocalMachine, ClassesRoot, Users, PerformanceData, CurrentConfig }
                .FirstOrDefault(key => key is not null && string.Equals(key.Name, rootName, StringComparison.OrdinalIgnoreCase));

            if (root is null)
            {
                _Logger.LogError("Unknown registry root in key {keyName}", keyName);
                return defaultValue;
            }

            return root.GetValue(subPath, valueName, defaultValue);
        }

        /// <inheritdoc />
        public string FindRegistryValueOfInstalledSoftware(string softwareNamePattern, string valueName, string versionString = null, string version = null)
        {
            // Entries are tested in the order the helper yields them. The first entry that passes
            // every filter and holds valueName wins.
            foreach (IReadOnlyDictionary<string, string?> values in RegistryInfoHelpers.GetInstalledSoftwareRegistryInfo(this, _Logger))
            {
                if (!RegistryInfoHelpers.IsDisplayNameMatch(values.GetValueOrDefault(RegistryKeys.DISPLAY_NAME_KEY), softwareNamePattern))
                {
                    continue;
                }

                // When versionString is given, the entry's value of that name must begin with
                // version. A missing value rejects the entry, and a null version accepts any
                // present value. Example: versionString "DisplayVersion" and version "2.1" keep an
                // entry holding "2.1.0".
                if (!string.IsNullOrEmpty(versionString)
                    && !(values.GetValueOrDefault(versionString)?.StartsWith(version ?? string.Empty, StringComparison.InvariantCulture) ?? false))
                {
                    continue;
                }

                // A matching entry without valueName does not end the search; later entries are
                // still tried. The returned value itself can be null.
                if (values.TryGetValue(valueName, out string? value))
                {
                    return value;
                }
            }

            return null;
        }

        /// <inheritdoc />
        public IReadOnlyDictionary<string, string> GetInstalledSoftwareInfo(string installerDisplayName)
        {
            // Returns the first entry whose display name matches. With no match it returns an
            // empty dictionary, never null.
            return RegistryInfoHelpers.GetInstalledSoftwareRegistryInfo(this, _Logger)
                       .FirstOrDefault(values => RegistryInfoHelpers.IsDisplayNameMatch(values.GetValueOrDefault(RegistryKeys.DISPLAY_NAME_KEY), installerDisplayName))
                   ?? new Dictionary<string, string?>();
        }

        /// <inheritdoc />
        public bool GetIsSoftwareInstalled(string softwareName)
        {
            return RegistryInfoHelpers.GetInstalledSoftwareRegistryInfo(this, _Logger)
                .Any(values => RegistryInfoHelpers.IsDisplayNameMatch(values.GetValueOrDefault(RegistryKeys.DISPLAY_NAME_KEY), softwareName));
        }

        /// <inheritdoc />
        public string GetCurrentUserNetworkDriveUncPath(char networkDriveLetter)
        {
            // Reads below CURRENT_USER_NETWORK plus a backslash and the drive letter, so drive 'Z'
            // becomes sub path CURRENT_USER_NETWORK\Z. A missing key, a non-string value or a null
            // CurrentUser all give null.
            return CurrentUser?.GetValue(RegistryKeys.CURRENT_USER_NETWORK + @"\" + networkDriveLetter, RegistryKeys.CURRENT_USER_NETWORK_REMOTE_PATH, null) as string;
        }

        #endregion Methods
    }
}
