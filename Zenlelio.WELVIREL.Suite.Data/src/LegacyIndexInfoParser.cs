/*
 * Turns the text of a legacy index file into LegacyData. Parse first reads the [Update] section
 * and returns null when no version string results. It then collects the [SHA256SUM] file list,
 * flagged against [3rdparty] prefixes, and the dependency versions from [MinimalVersion] and
 * [CurrentVersion]. Each section reader calls ParseIndexStringBySection, which rescans the whole
 * content every time, so sections may appear in any order. Failures inside the section reader and
 * the dependency reader are logged and produce empty lists instead of exceptions.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    using Microsoft.Extensions.Logging;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class LegacyIndexInfoParser
    {
        /// <summary>
        /// Section headers include their brackets and are matched as substrings of a line, while
        /// the key names below must equal the first token of a line exactly, case included.
        /// </summary>
        private const string _LEGACY_SOFTWARE_INDEX_FILE_SECTION_UPDATE = "[Update]";
        private const string _LEGACY_SOFTWARE_INDEX_FILE_SECTION_UPDATE_VERSION = "Version";
        private const string _LEGACY_SOFTWARE_INDEX_FILE_SECTION_UPDATE_VERSION_STRING = "VersionString";
        private const string _LEGACY_SOFTWARE_INDEX_FILE_SECTION_UPDATE_REVISION = "Revision";
        private const string _LEGACY_SOFTWARE_INDEX_FILE_SECTION_UPDATE_RELEASE_NOTES_URL = "ReleaseNotesURL";
        private const string _LEGACY_SOFTWARE_INDEX_FILE_SECTION_CURRENT_VERSION = "[CurrentVersion]";
        private const string _LEGACY_SOFTWARE_INDEX_FILE_SECTION_MINIMAL_VERSION = "[MinimalVersion]";
        private const string _LEGACY_SOFTWARE_INDEX_FILE_SECTION_THIRD_PARTY = "[3rdparty]";
        private const string _LEGACY_SOFTWARE_INDEX_FILE_SECTION_FILES = "[SHA256SUM]";
        /// <summary>
        /// Key in [3rdparty] whose value is never used as a third-party prefix; it is compared
        /// ignoring case.
        /// </summary>
        private const string _LEGACY_DALNETRO_SUITE = "gomsuite";
        private readonly global::Microsoft.Extensions.Logging.ILogger<LegacyIndexInfoParser> _Logger;
        /// <summary>
        /// Keys dropped from both dependency sections, matched case-sensitively; a dropped line
        /// does not end its section.
        /// </summary>
        private readonly string[] _DependenciesToIgnore = new string[] { "codemeter", "dotnet-hosting", "gomsuite" };

        public LegacyIndexInfoParser(global::Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
        {
            // A null factory fails construction at once rather than at the first log call.
            _Logger = new global::Microsoft.Extensions.Logging.Logger<LegacyIndexInfoParser>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
        }

        /// <summary>
        /// Returns null when [Update] lacks Version, VersionString or Revision; otherwise a result
        /// is built even when the file list or dependency list is empty.
        /// </summary>
        public ILegacyInfoParsedDataProcessingPart.LegacyData? Parse(string content)
        {
            var versionInfo = GetVersionInfo(content);
            if (string.IsNullOrEmpty(versionInfo.VersionString))
            {
                return null;
            }

            var files = GetInstallationFiles(content);
            var dependencies = GetDependenciesVersionInfo(content);

            // The first [SHA256SUM] entry's file name serves as the channel; with no entries the
            // channel is an empty string.
            var channel = files.Count > 0 ? files[0].InstallationFilename : string.Empty;

            return new ILegacyInfoParsedDataProcessingPart.LegacyData(versionInfo.VersionString, versionInfo.FileVersion, versionInfo.ReleaseNotesUrl, files, channel, dependencies);
        }

        /// <summary>
        /// Later duplicate keys overwrite earlier ones. ReleaseNotesURL is optional and stays null
        /// when absent, but the other three keys are required, and if any one is missing all three
        /// results are null.
        /// </summary>
        internal (string? VersionString, string? FileVersion, string? ReleaseNotesUrl) GetVersionInfo(string content)
        {
            //Example
            //[Update]
            //Version = "DALNETRO_Suite_8.0_202510311418"
            //VersionString = "8.0"
            //Revision = "62549"
            //ReleaseNotesURL = "gomsuite/8.0/changelog_000.htm"
            string version = string.Empty;
            string version_string = string.Empty;
            string revision = string.Empty;
            string? release_notes_url = null;

            var versions = ParseIndexStringBySection(content, _LEGACY_SOFTWARE_INDEX_FILE_SECTION_UPDATE);

            if (versions.Count == 0)
            {
                _Logger.LogInformation("Could not read legacy version info");
                return (null, null, null);
            }

            foreach (var (name, info) in versions)
            {
                switch (name)
                {
                    case _LEGACY_SOFTWARE_INDEX_FILE_SECTION_UPDATE_VERSION:
                        version = info;
                        break;
                    case _LEGACY_SOFTWARE_INDEX_FILE_SECTION_UPDATE_VERSION_STRING:
                        version_string = info;
                        break;
                    case _LEGACY_SOFTWARE_INDEX_FILE_SECTION_UPDATE_REVISION:
                        revision = info;
                        break;
                    case _LEGACY_SOFTWARE_INDEX_FILE_SECTION_UPDATE_RELEASE_NOTES_URL:
                        release_notes_url = info;
                        break;
                    default:
                        // Unrecognised keys are only logged and do not fail the read.
                        _Logger.LogDebug("Unknown selection name {name}", name);
                        break;
                }
            }

            if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(version_string) || string.IsNullOrEmpty(revision))
            {
                _Logger.LogInformation("Missing legacy version info");
                return (null, null, null);
            }

            //take the build from the last part of the version
            var splits = version.Split('_');
            // The build is whatever follows the last underscore of Version, or the whole Version
            // if it has none; the second position is a literal 0, so Version "A_B_1234",
            // VersionString "8.0" and Revision "77" give "8.0.0.1234.77".
            var build = splits[splits.Length - 1];
            var file_version = $"{version_string}.0.{build}.{revision}";

            return (version_string, file_version, release_notes_url);
        }

        internal IReadOnlyList<(string InstallationFilename, string Hash, bool ThirdPartyInstallation)> GetInstallationFiles(string content)
        {
            // Values, not keys, of [3rdparty] become prefixes; the gomsuite key is filtered out so
            // its value never marks a file as third-party.
            var thirdPartyFiles = ParseIndexStringBySection(content, _LEGACY_SOFTWARE_INDEX_FILE_SECTION_THIRD_PARTY)?
                                                    .Where(file => !string.Equals(file.Name, _LEGACY_DALNETRO_SUITE, StringComparison.InvariantCultureIgnoreCase))
                                                    .Select(file => file.Info)
                                                    .ToArray()
                             ?? Array.Empty<string>();

            // Each [SHA256SUM] line is read as a file name followed by its hash, and file order is
            // kept.
            var files = ParseIndexStringBySection(content, _LEGACY_SOFTWARE_INDEX_FILE_SECTION_FILES)
                        .Select(file => new
                        {
                            File = file.Name,
                            SHA256 = file.Info
                        })
                        .ToList();

            // A file is flagged when its name starts with any third-party value, ignoring case:
            // with vendorlib = "VendorLib" in [3rdparty], "vendorlib_x64.msi" is flagged, and with
            // no third-party entries nothing is.
            return files
                    .Select(file => new
                    {
                        File = file.File,
                        SHA256 = file.SHA256,
                        ThirdPartyInstallation = thirdPartyFiles.Any(tp => file.File.StartsWith(tp, StringComparison.InvariantCultureIgnoreCase)),
                    }
                    ).Select(file => new ValueTuple<string, string, bool>(file.File, file.SHA256, file.ThirdPartyInstallation))
                    .ToArray();
        }

        /// <summary>
        /// Builds one entry per [CurrentVersion] key, so a key present only in [MinimalVersion] is
        /// skipped; both versions pass through TrimLeadingVersionZeros.
        /// </summary>
        internal IReadOnlyList<(string Name, string CurrentVersion, string MinimalVersion)> GetDependenciesVersionInfo(string content)
        {
            //Example
            //[MinimalVersion]
            //runtime = "8.0.14"
            //sdk = "8.0.301"
            //[CurrentVersion]
            //runtime = "8.0.14"

            var result = new List<(string Name, string CurrentVersion, string MinimalVersion)>();

            try
            {
                var minVersions = ParseIndexStringBySection(content, _LEGACY_SOFTWARE_INDEX_FILE_SECTION_MINIMAL_VERSION, _DependenciesToIgnore).ToList();

                var curVersions = ParseIndexStringBySection(content, _LEGACY_SOFTWARE_INDEX_FILE_SECTION_CURRENT_VERSION, _DependenciesToIgnore).ToList();

                foreach (var curVersion in curVersions)
                {
                    var name = curVersion.Name;
                    var current = curVersion.Info;

                    // Keys are matched exactly; when none matches, FirstOrDefault yields a default
                    // tuple whose Info is null, and the current version is then used as the
                    // minimum too.
                    var min = minVersions.FirstOrDefault(m => m.Name.Equals(name, StringComparison.InvariantCulture));

                    var curSemVer = TrimLeadingVersionZeros(current);
                    var minSemVer = min.Info is null ? curSemVer : TrimLeadingVersionZeros(min.Info);

                    result.Add((name, minSemVer, curSemVer));
                }
            }
            catch(Exception e) 
            {
                // Entries added before the exception are still returned.
                _Logger.LogInformation(e, "Could not read legacy dependency info");
            }

            return result;
        }

        /// <summary>
        /// Version.TryParse accepts two to four numeric parts and drops leading zeros by integer
        /// parsing, so "08.0.014" becomes "8.0.14". Other strings are split at dots, and any part
        /// longer than one character loses its leading zeros: "1.02.3.4.05" becomes "1.2.3.4.5",
        /// and "8.0.014-rc" becomes "8.0.14-rc". Blank input gives an empty string.
        /// </summary>
        internal static string TrimLeadingVersionZeros(string version)
        {
            string result = "";
            if (string.IsNullOrWhiteSpace(version))
            {
                return result;
            }
            if (Version.TryParse(version, out var ver))
            {
                return ver.ToString();
            }

            var split = version.Split('.');
            List<string> parts = new List<string>();
            foreach (var item in split)
            {
                if (item.Length > 1)
                {
                    parts.Add(item.TrimStart('0'));
                }
                else
                {
                    parts.Add(item);
                }
            }
            result = $"{string.Join('.', parts)}";

            return result;
        }

        /// <summary>
        /// A section runs from the first line containing the header up to the first line with fewer
        /// than two tokens; a later line containing the header starts collecting again. Tokens are
        /// split at blanks, equals signs and quotes, and only the first two of each line are kept.
        /// </summary>
        internal IReadOnlyList<(string Name, string Info)> ParseIndexStringBySection(string content, string section, string[]? entriesToIgnore = null)
        {
            var result = new List<(string Name, string Info)>();

            bool parse = false;
            try
            {
                // Blank content or a blank section name returns an empty list without scanning.
                if (string.IsNullOrWhiteSpace(content) || string.IsNullOrWhiteSpace(section))
                {
                    _Logger.LogDebug("Not possible to search for section {section}", section);
                    return result;
                }

                // Content is split at Environment.NewLine, the line ending of the running
                // platform.
                foreach (var line in content.Split(Environment.NewLine))
                {
                    // A line is tested for the header only while not collecting, and the header
                    // line itself is skipped.
                    if (!parse && line.Contains(section, StringComparison.InvariantCulture))
                    {
                        parse = true;
                        continue;
                    }

                    if (parse)
                    {
                        // Blanks, tabs, equals signs and quotes all separate tokens: runtime =
                        // "8.0.14" yields runtime and 8.0.14, and a value that contains a space
                        // keeps only its first word.
                        var values = line.Split([' ', '\t', '=', '"'], StringSplitOptions.RemoveEmptyEntries);
                        // A blank line, or a line with one token such as the next section header,
                        // ends the section.
                        if (values.Length < 2)
                        {
                            parse = false;
                            continue;
                        }
                        // Ignored keys are left out without ending the section.
                        if (entriesToIgnore is null || !entriesToIgnore.Any(e => values[0].Equals(e, StringComparison.InvariantCulture)))
                        {
                            result.Add((values[0], values[1]));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Whatever was collected before the failure is returned.
                _Logger.LogInformation(ex, "Could not read section {section} in legacy info", section);
            }

            return result;
        }
    }
}
