using System;
using System.IO;
using Microsoft.Win32;

namespace VelvoTro.TelemetryNetCommon
{
    /// <summary>
    /// Machine-wide telemetry settings shared by the writers and the reader: the folder of the log
    /// files and the central switch that turns telemetry off. On Windows they come from
    /// HKLM\SOFTWARE\Zenlelio\QualitySuite\Telemetry; where there is no registry, the defaults hold.
    /// </summary>
    public static class TelemetryDefaultSettings
    {
        private const string _REGISTRY_KEY = @"SOFTWARE\Zenlelio\QualitySuite\Telemetry";
        private const string _PATH_VALUE_NAME = "Path";
        private const string _NO_TELEMETRY_DATA_VALUE_NAME = "NoTelemetryData";

        /// <summary>
        /// The folder where the telemetry log files are written and read.
        /// </summary>
        public static string GetPathValue()
        {
            string path = GetValue(_PATH_VALUE_NAME) as string;

            return string.IsNullOrWhiteSpace(path)
                       ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zenlelio", "QualitySuite", "Telemetry")
                       : Environment.ExpandEnvironmentVariables(path);
        }

        /// <summary>
        /// True if no telemetry data may be collected on this machine (any non-zero value).
        /// </summary>
        public static bool GetNoTelemetryDataValue()
        {
            switch (GetValue(_NO_TELEMETRY_DATA_VALUE_NAME))
            {
                case int intValue: return intValue != 0;
                case long longValue: return longValue != 0;
                case string stringValue: return long.TryParse(stringValue, out long parsedValue) ? parsedValue != 0 : bool.TryParse(stringValue, out bool boolValue) && boolValue;
                default: return false;
            }
        }

        private static object GetValue(string name)
        {
            if (!OperatingSystem.IsWindows()) return null;

            using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(_REGISTRY_KEY))
                return subKey?.GetValue(name);
        }
    }
}
