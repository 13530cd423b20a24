/*
 * Turns raw license strings (mode, product name, lock criteria, version) into typed values such as
 * Version, LicenseType, LicenseLockCriteria and flags. The methods keep no state. GeLicenseType
 * takes a LicenseLockCriteria, which GetLockCriteria produces, and GetLockCriteria takes an
 * isCloudLease flag of the kind GetIsCloudLease returns.
 */
using System;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi
{
    internal static class ThalesLicenseProductHelper
    {
        public const string LICENSE_MODE_THALES = "Thales";
        public const string LICENSE_MODE_CLOUD = "cloud";
        public const string LICENSE_MODE_LEASE = "lease";
        public const string LICENSE_MODE_NETWORK = "network";

        private const string _LICENSE_TYPE_TRIAL = " - TRIAL";
        private const string _LICENSE_TYPE_FREE = " - FREE";

        private const string _LOCK_CRITERIA_PC = "PC";
        private const string _LOCK_CRITERIA_MAC = "MAC";
        private const string _LOCK_CRITERIA_UUID = "UUID";
        private const string _LOCK_CRITERIA_HOSTNAME = "HOSTNAME";
        private const string _LOCK_CRITERIA_LEASE = "LEASE";
        private const string _LOCK_CRITERIA_DONGLE = "DONGLE/CUSTOM";
        private const string _LOCK_CRITERIA_CUSTOM = "CUSTOM";

        /// <summary>
        /// Returns null for null, empty or unparseable input, so callers must handle null.
        /// </summary>
        public static Version VersionStringToVersion(string versionString)
        {
            if (string.IsNullOrEmpty(versionString)) return null;

            // "3.2" parses to 3.2. A dotted string that fails to parse, such as "3.x", falls
            // through to the integer parse, which also fails, so the result is null.
            if (versionString.Contains('.'))
                if (Version.TryParse(versionString, out Version version))
                    return version;

            // An undotted number such as "7" becomes 7.0. Version.TryParse would reject a single
            // component.
            if (int.TryParse(versionString, out int majorVersion))
                return new Version(majorVersion, 0);

            return null;
        }

        /// <summary>
        /// The name suffix takes priority over lock criteria. The match ignores case but needs the
        /// leading space and dash, so "Pro - free" gives Free while "Pro-Free" does not. Free is
        /// tested before Trial.
        /// </summary>
        public static LicenseType GeLicenseType(string name, LicenseLockCriteria lockCriteria)
        {
            if(name != null)
            {
                if (name.EndsWith(_LICENSE_TYPE_FREE, StringComparison.InvariantCultureIgnoreCase))
                    return LicenseType.Free;

                if (name.EndsWith(_LICENSE_TYPE_TRIAL, StringComparison.InvariantCultureIgnoreCase))
                    return LicenseType.Trial;
            }

            // Only Lease maps to Floating; every other criteria, None included, gives Normal.
            return lockCriteria == LicenseLockCriteria.Lease ? LicenseType.Floating : LicenseType.Normal;
        }

        public static bool GetIsThales(string licenseMode)
        {
            if (licenseMode == null) return false;

            return licenseMode.Contains(LICENSE_MODE_THALES, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Unlike GetIsThales and GetIsNetwork, empty input is also rejected. Matching is by
        /// substring, so "Thales lease" is true here and in GetIsThales.
        /// </summary>
        public static bool GetIsCloudLease(string licenseMode)
        {
            if (string.IsNullOrEmpty(licenseMode)) return false;

            return licenseMode.Contains(LICENSE_MODE_CLOUD, StringComparison.InvariantCultureIgnoreCase) ||
                licenseMode.Contains(LICENSE_MODE_LEASE, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool GetIsNetwork(string licenseMode)
        {
            if (licenseMode == null) return false;

            return licenseMode.Contains(LICENSE_MODE_NETWORK, StringComparison.InvariantCultureIgnoreCase);
        }

        public static LicenseLockCriteria GetLockCriteria(string criteria, bool isCloudLease)
        {
            // Cloud or lease mode overrides any criteria string.
            if (isCloudLease)
                return LicenseLockCriteria.Lease;

            if (string.IsNullOrEmpty(criteria))
                return LicenseLockCriteria.None;

            // Upper-casing makes the switch case-insensitive: "mac" matches MAC.
            criteria = criteria.ToUpperInvariant();

            switch (criteria)
            {
                case _LOCK_CRITERIA_PC:
                    return LicenseLockCriteria.PC;

                case _LOCK_CRITERIA_MAC:
                    return LicenseLockCriteria.MAC;

                case _LOCK_CRITERIA_UUID:
                    return LicenseLockCriteria.UUID;

                case _LOCK_CRITERIA_HOSTNAME:
                    return LicenseLockCriteria.Hostname;

                case _LOCK_CRITERIA_LEASE:
                    return LicenseLockCriteria.Lease;

                // "DONGLE/CUSTOM" and "CUSTOM" both map to Dongle. Unknown values fall to None.
                case _LOCK_CRITERIA_DONGLE:
                    return LicenseLockCriteria.Dongle;

                case _LOCK_CRITERIA_CUSTOM:
                    return LicenseLockCriteria.Dongle;

                default:
                    return LicenseLockCriteria.None;
            }
        }

        /// <summary>
        /// Whitespace-only values are replaced too, so "  " returns "~~~".
        /// </summary>
        public static string GetDefaultIfEmpty(string value) => !String.IsNullOrWhiteSpace(value) ? value : "~~~";
    }
}
