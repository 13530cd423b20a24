/*
 * Writes the root model's software entries to disk as per-entry files, in two modes. Installed
 * entries go one by one into the installed-software directory. Entries available in the update
 * source are grouped by SoftwareIndex and written into the available-software directory, together
 * with a version-index file per group and one software-index file listing all groups. Both modes
 * funnel into SerializeSoftwareAsync, which builds a fresh serializer per file from the injected
 * services. Errors are caught and logged at entry, group and method level, so a failure stops only
 * the item it hits.
 */
using Microsoft.Extensions.Logging;

using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Data.DataSerializer;

namespace Zenlelio.WELVIREL.Suite.Data.Services {
    [Export(typeof(ISoftwareSerializationServiceContract))]
    internal class SoftwareSerializationService : ISoftwareSerializationServiceContract {
        #region Fields

        private readonly IDirectoryServiceContract _DirectoryService;
        private readonly IFileServiceContract _FileService;
        private readonly IEnvironmentServiceContract _EnvironmentService;
        private readonly IRootExternal _RootModel;
        private readonly ILoggerFactory _LoggerFactory;
        private readonly ILogger<SoftwareSerializationService> _Logger;

        #endregion Fields

        /// <summary>
        /// MEF calls this constructor and supplies all five services. The service keeps no other
        /// state, so each call works only from the root model's current data.
        /// </summary>
        [ImportingConstructor]
        [SuppressMessage("Style", "IDE0290:Verwenden Sie den primären Konstruktor")]
        public SoftwareSerializationService(IDirectoryServiceContract directoryService, IFileServiceContract fileService, IEnvironmentServiceContract environmentService, IRootExternal rootModel, ILoggerFactory loggerFactory) {
            _DirectoryService = directoryService;
            _FileService = fileService;
            _EnvironmentService = environmentService;
            _RootModel = rootModel;
            _LoggerFactory = loggerFactory;


            // The typed logger is built from the factory here. The factory itself is kept so it
            // can be passed into each per-file serializer.
            _Logger = new Logger<SoftwareSerializationService>(loggerFactory);

            _Logger.LogTrace("Service is started");

        }

        /// <summary>
        /// Anything that still escapes the internal method is logged here, so callers awaiting this
        /// task never see an exception from it.
        /// </summary>
        public async Task SerializeInstalledSoftwareAsync() {
            try {
                await SerializeInstalledSoftwareInternalAsync().ConfigureAwait(false);
            }
            catch (Exception exc) {
                _Logger.LogError(exc, "Installed software serialization is terminated");
            }

        }

        public async Task SerializeAvailableSoftwareAsync() {
            try {
                // Entries flagged IsAvailableInUpdateSource are grouped by SoftwareIndex, as
                // compared by that type's equality. For example, versions 1.0 and 1.1 sharing
                // index A, plus one entry with index B, give two groups: A with two entries and B
                // with one.
                var availableSoftware = _RootModel.Data.SoftwareDictionary.Where(pair => pair.Value.IsAvailableInUpdateSource).Select(pair => pair.Value).GroupBy(software => software.SoftwareIndex).ToList();
                // With nothing to write, the method returns before any index file is touched.
                if (availableSoftware.Count == 0) {
                    _Logger.LogDebug("No available software found to serialize");
                    return;
                }
                var relativePathProvider = new AvailableSoftwareRelativePathProvider();
                var softwareIndexes = new List<SoftwareIndexDataIndex>();
                _Logger.LogDebug("Found {count} available software groups to serialize", availableSoftware.Count);
                foreach (var group in availableSoftware) {
                    try {
                        var groupList = group.ToList();
                        // The key is recorded before any file is written, so a group whose entries
                        // fail still appears in the software index written at the end.
                        softwareIndexes.Add(group.Key);
                        // Versions are collected per group. If one entry throws, the catch below
                        // skips the group's remaining entries and its version-index file.
                        List<VersionIndexDataIndex> versionIndexes = [];
                        _Logger.LogDebug("Found {count} available software groups to serialize", groupList.Count);
                        foreach (var software in groupList) {
                            versionIndexes.Add(software.VersionIndex);
                            await SerializeSoftwareAsync(_EnvironmentService.AvailableSoftwareDirectory, relativePathProvider, software).ConfigureAwait(false);
                        }
                        // GroupBy never yields an empty group, so index 0 exists. The first
                        // entry's name and major version name the version-index file for the whole
                        // group; for group A it lists both version indexes.
                        var firstSoftware = groupList[0].Software.Software;
                        _Logger.LogTrace("Serializing software {software} - {version}: Creating version-index json file", firstSoftware.Name, firstSoftware.MajorVersion);
                        string versionIndexFile = Path.Combine(_EnvironmentService.AvailableSoftwareDirectory, relativePathProvider.GetVersionIndexFilePath(firstSoftware.Name, firstSoftware.MajorVersion));
                        var versionIndexSerializer = new VersionIndexDataSerializer(_DirectoryService, _FileService, _LoggerFactory);
                        await versionIndexSerializer.SerializeAsync(new VersionIndexData() { Index = new ListData<VersionIndexDataIndex>(versionIndexes) }, versionIndexFile).ConfigureAwait(false);
                        _Logger.LogTrace("Serializing software {software} - {version}: Created version-index json file", firstSoftware.Name, firstSoftware.MajorVersion);
                    }
                    catch (Exception exc) {
                        _Logger.LogError(exc, "Failed to serialize installed software {version}", group.Key.FileName);
                    }
                }

                // The software-index file is written after all groups, in its own try so that its
                // failure is logged separately. In the example it lists A then B, in the order
                // GroupBy first met them.
                try {
                    var softwareIndexFile = Path.Combine(_EnvironmentService.AvailableSoftwareDirectory, relativePathProvider.GetSoftwareIndexFilePath());
                    var softwareIndexSerializer = new SoftwareIndexDataSerializer(_DirectoryService, _FileService, _LoggerFactory);
                    await softwareIndexSerializer.SerializeAsync(new SoftwareIndexData() { Index = new ListData<SoftwareIndexDataIndex>(softwareIndexes) }, softwareIndexFile).ConfigureAwait(false);

                }
                catch (Exception exc) {
                    _Logger.LogError(exc, "Failed to serialize software index json file");
                }
            }
            catch (Exception exc) {
                _Logger.LogError(exc, "Failed to serialize available software files");
            }



        }


        /// <summary>
        /// Writes every IsInstalled entry into the installed-software directory, with no grouping
        /// and no index files.
        /// </summary>
        private async Task SerializeInstalledSoftwareInternalAsync() {
            try {
                var installedSoftwareDataSet = _RootModel.Data.SoftwareDictionary.Where(pair => pair.Value.IsInstalled).Select(pair => pair.Value).ToList();
                if (installedSoftwareDataSet.Count == 0) {
                    _Logger.LogDebug("No installed software found to serialize");
                    return;
                }
                var relativePathProvider = new InstalledSoftwareRelativePathProvider();

                _Logger.LogDebug("Found {count} installed software to serialize", installedSoftwareDataSet.Count);
                // Each entry has its own try, so a failing entry is logged with its name and
                // version and the rest are still written.
                foreach (var softwareData in installedSoftwareDataSet) {
                    try {
                        await SerializeSoftwareAsync(_EnvironmentService.InstalledSoftwareDirectory, relativePathProvider, softwareData).ConfigureAwait(false);
                    }
                    catch (Exception exc) {
                        _Logger.LogError(exc, "Failed to serialize installed software {software} - {version}", softwareData.Software.Software.Name, softwareData.VersionIndex.Version);
                    }

                }


            }
            catch (Exception exc) {
                _Logger.LogError(exc, "Failed to serialize installed software files");
            }
        }

        /// <summary>
        /// Writes one entry's files in a fixed order: software parameters, dependencies, optional
        /// installation files, icons, then release notes. Exceptions are not caught here and reach
        /// the caller's per-entry or per-group handler. A failure part-way therefore leaves the
        /// earlier files written and skips the later ones.
        /// </summary>
        private async Task SerializeSoftwareAsync(string softwareDirectory, IRelativePathProvider relativePathProvider, SoftwareDataSet softwareData) {
            _Logger.LogDebug("Serializing software {software} - {version}: Starting serialization", softwareData.Software.Software.Name, softwareData.VersionIndex.Version);

            _Logger.LogTrace("Serializing software {software} - {version}: Creating software json file", softwareData.Software.Software.Name, softwareData.VersionIndex.Version);

            // The parameter file's path comes from the SoftwareIndex file name. The dependency and
            // installation paths below are built from the name, major version and version.
            string softwareParameterFile = Path.Combine(softwareDirectory, relativePathProvider.GetPrimarySoftwareParameterFilePath(softwareData.SoftwareIndex.FileName));
            var softwareParameterSerializer = new SoftwareDataSerializer(_DirectoryService, _FileService, _LoggerFactory);
            await softwareParameterSerializer.SerializeAsync(softwareData.Software, softwareParameterFile).ConfigureAwait(false);
            _Logger.LogTrace("Serializing software {software} - {version}: Created software json file", softwareData.Software.Software.Name, softwareData.VersionIndex.Version);

            _Logger.LogTrace("Serializing software {software} - {version}: Creating dependencies json file", softwareData.Software.Software.Name, softwareData.VersionIndex.Version);
            string dependenciesFile = Path.Combine(softwareDirectory, relativePathProvider.GetDependenciesFilePath(softwareData.Software.Software.Name, softwareData.Software.Software.MajorVersion, softwareData.VersionIndex.Version));
            var dependenciesSerializer = new DependenciesDataSerializer(_DirectoryService, _FileService, _LoggerFactory);
            await dependenciesSerializer.SerializeAsync(softwareData.Dependencies, dependenciesFile).ConfigureAwait(false);
            _Logger.LogTrace("Serializing software {software} - {version}: Created dependencies json file", softwareData.Software.Software.Name, softwareData.VersionIndex.Version);

            // Entries without installation files get no installation-files file at all, rather
            // than an empty one.
            if (softwareData.InstallationFiles != null) {
                _Logger.LogTrace("Serializing software {software} - {version}: Creating installation-files json file", softwareData.Software.Software.Name, softwareData.VersionIndex.Version);
                string installationFile = Path.Combine(softwareDirectory, relativePathProvider.GetInstallationFilesPath(softwareData.Software.Software.Name, softwareData.Software.Software.MajorVersion, softwareData.VersionIndex.Version));
                var installationFileSerializer = new InstallationFilesDataSerializer(_DirectoryService, _FileService, _LoggerFactory);
                await installationFileSerializer.SerializeAsync(softwareData.InstallationFiles, installationFile).ConfigureAwait(false);
                _Logger.LogTrace("Serializing software {software} - {version}: Created installation-files json file", softwareData.Software.Software.Name, softwareData.VersionIndex.Version);
            }


            // Icons are matched by name and major version only, and their path is built without
            // the version. Each version of the same major version therefore writes to the same
            // icon paths again.
            var icons = _RootModel.Data.IconDictionary.Values.Where(icon => icon.MajorVersion == softwareData.Software.Software.MajorVersion && icon.SoftwareName == softwareData.Software.Software.Name).ToList();
            _Logger.LogTrace("Serializing software {software} - {version}: Creating {count} icons", softwareData.Software.Software.Name, softwareData.VersionIndex.Version, icons.Count);
            foreach (var icon in icons) {
                string iconFile = Path.Combine(softwareDirectory, relativePathProvider.GetIconFilePath(icon.FileName, softwareData.Software.Software.Name, softwareData.Software.Software.MajorVersion));
                var iconSerializer = new IconDataSerializer(_DirectoryService, _FileService, _LoggerFactory);
                await iconSerializer.SerializeAsync(icon, iconFile).ConfigureAwait(false);
            }
            _Logger.LogTrace("Serializing software {software} - {version}: Created icons", softwareData.Software.Software.Name, softwareData.VersionIndex.Version);

            // Release notes are matched by both software name and major version.
            var notesList = _RootModel.Data.LocalReleaseNotesDictionary.Values.Where(notes => notes.MajorVersion == softwareData.Software.Software.MajorVersion && notes.SoftwareName == softwareData.Software.Software.Name).ToList();
            _Logger.LogTrace("Serializing software {software} - {version}: Creating {count} release notes files", softwareData.Software.Software.Name, softwareData.VersionIndex.Version, notesList.Count);
            foreach (var notes in notesList) {
                // Notes with empty raw content are skipped. The path includes the entry's version,
                // so each version of a major version gets its own copy of that major version's
                // notes.
                if (notes.RawContent.Count > 0) {
                    string iconFile = Path.Combine(softwareDirectory, relativePathProvider.GetReleaseNotesFilePath(notes.FileName, softwareData.Software.Software.Name, softwareData.Software.Software.MajorVersion, softwareData.VersionIndex.Version));
                    var releaseNotesSerializer = new ReleaseNotesDataSerializer(_DirectoryService, _FileService, _LoggerFactory);
                    await releaseNotesSerializer.SerializeAsync(notes, iconFile).ConfigureAwait(false);
                }
            }
            _Logger.LogTrace("Serializing software {software} - {version}: Created release notes files", softwareData.Software.Software.Name, softwareData.VersionIndex.Version);
            _Logger.LogDebug("Serializing software {software} - {version}: Done serializing", softwareData.Software.Software.Name, softwareData.VersionIndex.Version);

        }
    }
}
