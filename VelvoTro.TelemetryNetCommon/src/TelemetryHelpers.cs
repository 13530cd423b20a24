using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace VelvoTro.TelemetryNetCommon
{
    /// <summary>
    /// Values that may name a person or a customer go into telemetry messages through
    /// <see cref="ToTelemetryString"/>. The value is only marked there; the telemetry writer knows
    /// whether the user agreed to personalized telemetry and anonymizes the marked values when it
    /// writes the entry (<see cref="EncryptedLogNotificationData.Postprocessing"/>).
    /// </summary>
    public static class TelemetryHelpers
    {
        private const char _MARK_START = '\u0002';
        private const char _MARK_END = '\u0003';
        private const char _MARK_ANONYMIZED_ALWAYS = 'A';
        private const char _MARK_ANONYMIZED_UNLESS_PERSONALIZED = 'P';

        private static readonly Regex _MarkRegex = new Regex($"{_MARK_START}([{_MARK_ANONYMIZED_ALWAYS}{_MARK_ANONYMIZED_UNLESS_PERSONALIZED}])([A-Za-z0-9+/=]*){_MARK_END}", RegexOptions.CultureInvariant);

        /// <summary>
        /// Marks a value for telemetry. <paramref name="ignoreCase"/> makes values that differ only in
        /// case (paths, ids) one value; <paramref name="alwaysAnonymized"/> anonymizes the value even
        /// for personalized telemetry.
        /// </summary>
        public static string ToTelemetryString(this string value, bool ignoreCase = false, bool alwaysAnonymized = false)
        {
            if (string.IsNullOrEmpty(value)) return value;

            string normalizedValue = ignoreCase ? value.ToUpperInvariant() : value;

            return $"{_MARK_START}{(alwaysAnonymized ? _MARK_ANONYMIZED_ALWAYS : _MARK_ANONYMIZED_UNLESS_PERSONALIZED)}{Convert.ToBase64String(Encoding.UTF8.GetBytes(normalizedValue))}{_MARK_END}";
        }

        /// <summary>
        /// Returns the value as it may be written to a telemetry file: as it is for personalized
        /// telemetry, else (or if <paramref name="alwaysAnonymized"/>) its SHA-256 hash.
        /// </summary>
        internal static string ToTelemetryStringInt(this string value, bool ignoreCase, bool alwaysAnonymized, bool isPersonalized)
        {
            if (string.IsNullOrEmpty(value)) return value;

            string normalizedValue = ignoreCase ? value.ToUpperInvariant() : value;

            return isPersonalized && !alwaysAnonymized
                       ? normalizedValue
                       : Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(normalizedValue)));
        }

        /// <summary>
        /// Replaces each value marked by <see cref="ToTelemetryString"/> in the text by its telemetry
        /// form.
        /// </summary>
        internal static string ResolveTelemetryStrings(string text, bool isPersonalized)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf(_MARK_START) < 0) return text;

            return _MarkRegex.Replace(text, match => Encoding.UTF8.GetString(Convert.FromBase64String(match.Groups[2].Value))
                                                             .ToTelemetryStringInt(false, match.Groups[1].Value[0] == _MARK_ANONYMIZED_ALWAYS, isPersonalized));
        }
    }
}
