/*
 * Holds the in-memory state of the suite's software catalog and keeps it in sync with incoming
 * data sets and with files on disk. SetDataAsync starts one background rebuild at a time: it
 * reuses or creates software models, refreshes the release-note and icon caches, and then
 * re-filters the public software list. Configurations and project file associations are loaded
 * lazily from their directories on first access, and create, update, save and delete calls then
 * change the cached collections and the files on disk together. Legacy inspect add-ons are read on
 * demand from zip packages, and their license rules are checked against the installed software to
 * find which products they unlock.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Data.DataParser;
using Zenlelio.WELVIREL.Suite.Data.DataSerializer;
using Zenlelio.WELVIREL.Suite.Data.LicenseRequirement;
using Zenlelio.WELVIREL.Suite.Data.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;
using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// Exported through MEF as IRootExternal, so the composition container builds the instance and
    /// fills the imported constructor parameters.
    /// </summary>
    [Export(typeof(IRootExternal))]
    // ReSharper disable SuspiciousTypeConversion.Global
    internal sealed class RootModel : NotifyPropertyChanged, IRootExternal, IRootInternal
    {
        #region Fields

        private readonly ILoggerFactory _LoggerFactory;
        private readonly ILogger<RootModel> _Logger;
        private readonly ITelemetryLogger<RootModel> _TelemetryLogger;
        private readonly IUIWeakEventListenerServiceExt _WeakEventListenerService;
        private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncherService;
        private readonly IFileServiceContract _FileService;
        private readonly IDirectoryServiceContract _DirectoryService;
        private readonly IEnvironmentServiceContract _EnvironmentService;
        private readonly IIconResourceServiceContract _IconResourceService;
        private readonly IApplicationServiceContract _ApplicationService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly ISuiteMessageBoxDialogServiceContract _MessageBoxDialogService;
        private readonly IProcessServiceContract _ProcessService;
        private readonly IZipFileServiceContract _ZipFileService;
        private readonly ILoginServiceContract _LoginService;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly ITelemetryLoggerFactory _TelemetryLoggerFactory;
        private readonly ProjectFileAssociationDataParser _ProjectFileAssociationParser;
        private readonly ProjectFileAssociationDataSerializer _ProjectFileAssociationSerializer;
        /// <summary>
        /// A filtered copy of _SoftwareList, rebuilt by UpdatePublicSoftwareList after each data
        /// load and whenever the logged-in user changes.
        /// </summary>
        private readonly ThreadSafeObservableCollection<SoftwareModel> _PublicSoftwareList;
        /// <summary>
        /// The full set of software models, rebuilt in place by SetDataIntAsync so that existing
        /// model instances survive a refresh.
        /// </summary>
        private readonly ThreadSafeObservableCollection<SoftwareModel> _SoftwareList;
        /// <summary>
        /// A lazy cache: GetConfigurationsAsync fills it from disk only while it is empty, and the
        /// create, update and delete methods keep it in step with the files.
        /// </summary>
        private readonly ThreadSafeObservableCollection<ConfigurationDataConfiguration> _ConfigurationList;
        /// <summary>
        /// A lazy cache of associations read from the association directory; entries are matched by
        /// ProjectFile without regard to case.
        /// </summary>
        private readonly ThreadSafeObservableCollection<IProjectFileAssociation> _ProjectFileAssociationList;
        private readonly ILicenseServiceContract _LicenseService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly IOpenProjectFileServiceContract _OpenProjectFileService;
        /// <summary>
        /// Replaced wholesale with Data.LocalReleaseNotesDictionary on each load; entries are keyed
        /// by RootDataSet.GenerateKey and fill their raw content on demand.
        /// </summary>
        private IDictionary<string, LocalReleaseNotesDataSet> _LocalReleasesNotesDictionary = new Dictionary<string, LocalReleaseNotesDataSet>();
        /// <summary>
        /// Flat icon entries taken from Data.IconDictionary; GetIcon searches it by software,
        /// version and file name.
        /// </summary>
        private List<IconsData> _IconList = new List<IconsData>();
        /// <summary>
        /// Keyed by raw icon content, so icons with identical content share one generated resource
        /// and stream.
        /// </summary>
        private readonly Dictionary<string, IconEnumData> _IconDictionary = new Dictionary<string, IconEnumData>();
        /// <summary>
        /// Starts as a completed task so that the first SetDataAsync call takes the RanToCompletion
        /// branch and starts a load.
        /// </summary>
        private Task _SetDataTask = Task.CompletedTask;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public RootModel([Import] IUIWeakEventListenerServiceExt weakEventListenerService,
            [Import] ILicenseServiceContract licenseService,
            [Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncherService,
            [Import] IFileServiceContract fileService, [Import] IDirectoryServiceContract directoryService,
            [Import] IEnvironmentServiceContract environmentService,
            [Import] IIconResourceServiceContract iconResourceService,
            [Import] IApplicationServiceContract applicationService, [Import] ISettingsServiceContract settingsService,
            [Import] ISuiteMessageBoxDialogServiceContract messageBoxDialogService,
            [Import] IProcessServiceContract processService, [Import] IZipFileServiceContract zipFileService,
            [Import] ILoginServiceContract loginService, [Import] IMainThreadServiceContract mainThreadService,
            [Import] IOpenProjectFileServiceContract openProjectFileService, [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
            [Import] ITelemetryLoggerFactory telemetryLoggerFactory, [Import] ILoggerFactory loggerFactory)
        {
            _WeakEventListenerService = weakEventListenerService;
            _LicenseService = licenseService;
            _DefaultApplicationLauncherService = defaultApplicationLauncherService;
            _FileService = fileService;
            _DirectoryService = directoryService;
            _EnvironmentService = environmentService;
            _IconResourceService = iconResourceService;
            _ApplicationService = applicationService;
            _SettingsService = settingsService;
            _MessageBoxDialogService = messageBoxDialogService;
            _ProcessService = processService;
            _ZipFileService = zipFileService;
            _LoginService = loginService;
            _MainThreadService = mainThreadService;
            _OpenProjectFileService = openProjectFileService;
            _SimpleComponentModelService = simpleComponentModelService;
            _TelemetryLoggerFactory = telemetryLoggerFactory;

            _LoggerFactory = loggerFactory;

            // Initialize parsers and serializers
            var projectFileAssociationFileStreamProvider = new LocalFileStreamProvider(_EnvironmentService.ProjectFileAssociationDirectory, _FileService);
            _ProjectFileAssociationParser = new ProjectFileAssociationDataParser(projectFileAssociationFileStreamProvider, _LoggerFactory);
            _ProjectFileAssociationSerializer = new ProjectFileAssociationDataSerializer(_DirectoryService, _FileService, _LoggerFactory);

            // Subscribe to LoginService property changed events
            _LoginService.PropertyChanged += OnLoginServicePropertyChanged;

            _TelemetryLogger = new TelemetryLogger<RootModel>(_TelemetryLoggerFactory);

            // Every observable collection is bound to the main thread's synchronization context,
            // which is presumably where change notifications are raised for UI bindings.
            var synchronizationContext = _MainThreadService.SynchronizationContext;
            _PublicSoftwareList = new ThreadSafeObservableCollection<SoftwareModel>(synchronizationContext);
            _SoftwareList = new ThreadSafeObservableCollection<SoftwareModel>(synchronizationContext);
            _ConfigurationList = new ThreadSafeObservableCollection<ConfigurationDataConfiguration>(synchronizationContext);
            _ProjectFileAssociationList = new ThreadSafeObservableCollection<IProjectFileAssociation>(synchronizationContext);

            _Logger = new Logger<RootModel>(_LoggerFactory);
            _Logger.LogTrace("Model is created");
        }

        #endregion

        #region Methods
        /// <summary>
        /// Upper-case extensions without the dot, compared against the normalized extension in
        /// GetDocuments.
        /// </summary>
        private static readonly IReadOnlyCollection<string> _SupportedDocumentTypes = new[] { "MD", "TXT", "PDF" };

        /// <summary>
        /// Stores the data and comparer at once, then starts a rebuild only when the previous one
        /// has finished. While a rebuild is pending or running, the same task is returned and that
        /// rebuild picks up the newly stored Data when it reads it. A faulted, canceled or other
        /// unlisted status throws NotSupportedException.
        /// </summary>
        public Task SetDataAsync(RootDataSet data, IDataComparerFactory dataComparerFactory)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            DataComparerFactory = dataComparerFactory ?? throw new ArgumentNullException(nameof(dataComparerFactory));

            var setDataTask = SetDataTask;
            switch (setDataTask.Status)
            {
                case TaskStatus.Created:
                case TaskStatus.WaitingForActivation:
                case TaskStatus.WaitingToRun:
                case TaskStatus.Running:
                case TaskStatus.WaitingForChildrenToComplete:
                    return setDataTask;
                case TaskStatus.RanToCompletion:
                    SetDataTask = setDataTask = SetDataIntAsync();
                    return setDataTask;
                case TaskStatus.Faulted:
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns an empty list without touching the disk when the software has no add-on folder
        /// configured.
        /// </summary>
        public async Task<IReadOnlyList<ISoftwareApp>> GetLegacyInspectAddOnsAsync(ISoftware forSoftware)
        {
            if (string.IsNullOrEmpty(forSoftware.LegacyInspectAddOnInstallationFolder))
            {
                return Array.Empty<ISoftwareApp>();
            }

            return await GetLegacyInspectAddOnsAsyncInt(forSoftware).ConfigureAwait(false);
        }

        /// <summary>
        /// Collects documentation and license files from a stream provider as base64 documents.
        /// Paths are normalized to forward slashes and must start with doc/ or license/ in any
        /// case. For example, "doc\Readme.md" becomes "doc/Readme.md" and yields Name "Readme" and
        /// Type "MD". A PDF in the root folder, or a file under doc/ with an .html extension, is
        /// left out. A provider that returns null paths gives an empty list.
        /// </summary>
        internal static async Task<IReadOnlyList<SoftwareAppDataDocument>> GetDocuments(IFileStreamProvider streamProvider)
        {
            var paths = (await streamProvider.GetRelativePathsAsync().ConfigureAwait(false))?.ToList() ?? [];
            var documentList = new List<SoftwareAppDataDocument>();

            if (paths.Count > 0)
            {
                var docPaths = paths.Select(p => p?.Replace('\\', '/'))
                    .Where(p => !string.IsNullOrWhiteSpace(p))
                    .ToList()
                    .Where(p => (p!.StartsWith("doc/", StringComparison.OrdinalIgnoreCase) || p.StartsWith("license/", StringComparison.OrdinalIgnoreCase)))
                    .ToList();

                foreach (var path in docPaths)
                {
                    // The extension loses its dot and is upper-cased so that it matches
                    // _SupportedDocumentTypes; "notes.Txt" gives "TXT".
                    var extension = Path.GetExtension(path)?.TrimStart('.').ToUpperInvariant();
                    if (_SupportedDocumentTypes.Contains(extension))
                    {
                        var stream = await streamProvider.GetStreamAsync(path, true).ConfigureAwait(false);
                        // Disposes the provider's stream at the end of each iteration, while the
                        // bytes have already been copied into memory.
                        await using var streamDisposer = stream;
                        if (stream != null)
                        {
                            using var ms = new MemoryStream();
                            await stream.CopyToAsync(ms).ConfigureAwait(false);
                            var base64 = Convert.ToBase64String(ms.ToArray());
                            documentList.Add(new SoftwareAppDataDocument
                            {
                                Name = Path.GetFileNameWithoutExtension(path),
                                Content = base64,
                                Type = extension
                            });
                        }
                    }
                }
            }
            return documentList;
        }

        /// <summary>
        /// Turns product code rows into required app license entries. The first cell is the name
        /// and the optional second cell is the English display name. Empty rows are ignored. For
        /// example, ["1234", "Viewer"] keeps the numeric name "1234", while ["ABC"] becomes
        /// "Z_INSPECT_APP_ABC" and uses "ABC" as its display name.
        /// </summary>
        internal static IReadOnlyList<SoftwareAppDataRequiredAppLicense> GetRequiredAppLicenses(
            IReadOnlyList<IReadOnlyList<string>>? productCodes)
        {
            var requiredAppLicenses = new List<SoftwareAppDataRequiredAppLicense>();

            foreach (var parts in productCodes?.Where(productCode => productCode is { Count: > 0 }).ToList() ?? [])
            {
                if (string.IsNullOrWhiteSpace(parts[0]))
                {
                    return null!;
                }

                var name = parts[0].Trim();

                var displayName = parts.Count > 1 ? parts[1] : null;

                // Only names that parse as an integer keep their form; every other name gets the
                // Z_INSPECT_APP_ prefix.
                var nameData = int.TryParse(name, out _) ? name : $"Z_INSPECT_APP_{name}";
                var displayNameData = new DictionaryData<string>
                {
                    { "en", displayName ?? name }
                };

                requiredAppLicenses.Add(new SoftwareAppDataRequiredAppLicense
                {
                    Name = nameData,
                    DisplayName = displayNameData
                });
            }

            return requiredAppLicenses;
        }

        /// <summary>
        /// Returns the IDs of solutions and configurations whose licenses satisfy the add-on's
        /// license rules, with solution IDs first. When the rules reduce to nothing,
        /// BuildLicenseRequirement returns null and the result is empty, so the add-on is active
        /// for nothing.
        /// </summary>
        internal static IReadOnlyList<string> GetActiveForProductsAndConfigurations(
            IReadOnlyList<IReadOnlyList<IReadOnlyList<string>>>? licenses, IReadOnlyList<ISoftwareExt> softwareList)
        {

            var licenseRequirements = BuildLicenseRequirement(licenses);
            if (licenseRequirements == null)
            {
                return Array.Empty<string>();
            }
                                                                                              
            var solutionIdList = 
                softwareList
                    .SelectMany(software => software.Solutions)
                    .Select(solution =>
                    {
                        // One licensed combination is enough; the solution is listed once, under
                        // its generated unique ID rather than its plain Id.
                        foreach (var tuple in solution.LicenseCombinations)
                        {
                            if (licenseRequirements.GetSolutionLicenseState(tuple.licenses) == SolutionLicenseState.Licensed)
                            {
                                return solution.GenerateUniqueId();
                            }
                        }
                        
                        return null;
                    })
                    .Where(id => !string.IsNullOrWhiteSpace(id))
                    .ToList();

            // Configurations are checked against their own license set and contribute their Id
            // when licensed.
            var configIdList = 
                softwareList
                    .SelectMany(software => software.Configurations)
                    .Select(configuration => licenseRequirements.GetSolutionLicenseState(configuration.Licenses) ==
                                             SolutionLicenseState.Licensed
                        ? configuration.Id
                        : null)
                    .Where(id => !string.IsNullOrWhiteSpace(id))
                    .ToList();

            return [..solutionIdList, ..configIdList!];
        }

        /// <summary>
        /// Builds a nested requirement from three list levels: each innermost list of license names
        /// becomes an AND, each middle list becomes an OR of those ANDs, and the outer list joins
        /// the ORs with an AND. For example, [[["A","B"],["C"]],[["D"]]] gives And(Or(And(A,B),
        /// And(C)), Or(And(D))). Blank names, empty groups and null groups are dropped at each
        /// level, and the method returns null when nothing remains.
        /// </summary>
        internal static ILicenseRequirement? BuildLicenseRequirement(IReadOnlyList<IReadOnlyList<IReadOnlyList<string>>>? licenses)
        {
            var orList =
                licenses?.Select(orGroup =>
                {
                    var andList = orGroup?.Select(andGroup => andGroup?.Where(license => !string.IsNullOrWhiteSpace(license))
                                .Select(license => new SimpleLicenseRequirement(license.Trim())).ToList() ?? [])
                        .Where(andGroupRequirements => andGroupRequirements.Count > 0)
                        .Select(andGroupRequirements => new AndLicenseRequirement(andGroupRequirements))
                        .ToList() ?? [];
                    return andList;
                })
                .Where(orGroupRequirements => orGroupRequirements.Count > 0)
                .Select(orGroupRequirements => new OrLicenseRequirement(orGroupRequirements))
                .ToList() ?? [];

            // The outer level is an AND of the OR groups, so every OR group must be satisfied.
            return orList.Count > 0 ? new AndLicenseRequirement(orList) : null;
        }

        /// <summary>
        /// Deletes the association file first and then removes the cached entry that matches the
        /// project path without regard to case. It returns true only when a cached entry existed
        /// and RemoveAsync reports success. Any exception is logged and gives false.
        /// </summary>
        private async Task<bool> DeleteProjectFileAssociationIntAsync(string projectFilePath, string filePath)
        {
            try
            {
                _FileService.Delete(filePath);

                var existingAssociation = _ProjectFileAssociationList.FirstOrDefault(association =>
                    string.Equals(association.ProjectFile, projectFilePath, StringComparison.InvariantCultureIgnoreCase));
                if (existingAssociation != null)
                {
                    return await _ProjectFileAssociationList.RemoveAsync(existingAssociation).ConfigureAwait(false);
                }
            }
            catch (Exception handledException)
            {
                _Logger.LogError(handledException, "Error while deleting project file association");
                return false;
            }
            
            return false;
        }

        /// <summary>
        /// Returns the cached collection when it already holds entries. Otherwise it reads every
        /// *.json file in the association directory. Files that fail to parse are skipped by
        /// ParseProjectFileAssociationAsync, so an empty or fully invalid directory leads to a new
        /// scan on the next access.
        /// </summary>
        private async Task<IReadOnlyObservableCollection<IProjectFileAssociation>> GetAllProjectFileAssociationsAsync()
        {
            if (_ProjectFileAssociationList.Count > 0)
            {
                return _ProjectFileAssociationList;
            }

            if (!_DirectoryService.Exists(_EnvironmentService.ProjectFileAssociationDirectory))
            {
                // A missing directory means there are no associations, so the cache is emptied and
                // returned.
                await _ProjectFileAssociationList.ClearAsync().ConfigureAwait(false);
                return _ProjectFileAssociationList;
            }

            // Holds back notifications while the files are added one by one; UnlockUpdateAsync
            // must follow, as it does below.
            await _ProjectFileAssociationList.LockUpdateAsync().ConfigureAwait(false);

            var files = _DirectoryService.GetFiles(_EnvironmentService.ProjectFileAssociationDirectory, "*.json");
            foreach (var file in files)
            {
                var association = await ParseProjectFileAssociationAsync(file).ConfigureAwait(false);
                if (association != null)
                {
                    await _ProjectFileAssociationList.AddAsync(association).ConfigureAwait(false);
                }
            }

            await _ProjectFileAssociationList.UnlockUpdateAsync().ConfigureAwait(false);

            return _ProjectFileAssociationList;
        }

        /// <summary>
        /// Reads the association straight from its hashed file path, without the cache, and returns
        /// null when the file does not exist.
        /// </summary>
        private async Task<IProjectFileAssociation?> GetProjectFileAssociationIntAsync(string projectFilePath)
        {
            var filePath = GetProjectFileAssociationFilePath(projectFilePath);
            if (!_FileService.Exists(filePath))
            {
                return null;
            }

            return await ParseProjectFileAssociationAsync(filePath).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes the association file and then inserts or replaces the matching cached entry. The
        /// position is taken before serializing so that an existing entry is replaced in place.
        /// When serialization reports an error, the method logs it and returns, leaving the cache
        /// as it was.
        /// </summary>
        private async Task SaveProjectFileAssociationsIntAsync(string projectFilePath, string softwareName,
            string majorVersion, string? id, string displayName)
        {
            var filePath = GetProjectFileAssociationFilePath(projectFilePath);
            var data = CreateProjectFileAssociationData(projectFilePath, softwareName, majorVersion, id!, displayName);

            var association = _ProjectFileAssociationList.FirstOrDefault(d => string.Equals(d.ProjectFile, projectFilePath,
                StringComparison.InvariantCultureIgnoreCase));
            // -1 marks a new association; it selects AddAsync below instead of SetItemAsync.
            var associationIndex = association != null
                ? await _ProjectFileAssociationList.IndexOfAsync(association).ConfigureAwait(false)
                : -1;

            if (association == null)
            {
                // New models are given the hashed file path, the same path the serializer writes
                // to.
                association = new ProjectFileAssociationModel(filePath, this, _FileService, _OpenProjectFileService, _SimpleComponentModelService,
                    _WeakEventListenerService, _LoggerFactory);
            }
            var error = await _ProjectFileAssociationSerializer.SerializeAsync(data, filePath).ConfigureAwait(false);
            if (error != null)
            {
                _Logger.LogError("Failed to save association for {projectFilePath}: {error}",
                    projectFilePath, error);
                return;
            }
            ((IModel)association).SetData(data, DataComparerFactory);

            if (associationIndex < 0)
            {
                await _ProjectFileAssociationList.AddAsync(association).ConfigureAwait(false);
                _Logger.LogInformation(
                    "Saved association for {projectFilePath}: software '{softwareName}' {majorVersion}, id '{id}'",  projectFilePath, softwareName, majorVersion, id);
            }
            else
            {
                await _ProjectFileAssociationList.SetItemAsync(associationIndex, association).ConfigureAwait(false);
                _Logger.LogInformation(
                    "Updated association for {projectFilePath}: software '{softwareName}' {majorVersion}, id '{id}'",  projectFilePath, softwareName, majorVersion, id);
            }
        }

        private static ProjectFileAssociationData CreateProjectFileAssociationData(string projectFilePath, string softwareName, string majorVersion, string id, string displayName)
        {
            return new ProjectFileAssociationData
            {
                SoftwareName = softwareName,
                MajorVersion = majorVersion,
                Id = id,
                ProjectFile = projectFilePath,
                DisplayName = displayName
            };
        }

        /// <summary>
        /// Runs the release-notes processing stage for one software version and returns its notes
        /// keyed the same way as the local release notes dictionary. It returns null when the
        /// version is not in Data or has no dependencies, and it returns a null sequence when the
        /// stage produces no release notes part.
        /// </summary>
        private async Task<IEnumerable<KeyValuePair<string, byte[]>>?> GetReleaseNotesAsync(string softwareName,
            string majorVersion, string version)
        {
            var softwareUpdateBasePath = Path.Combine(_SettingsService.UpdateSource, "Suite");
            // The stage downloads from the "Suite" folder under the update source into the suite
            // temp directory and then reads from local streams.
            IDataProcessingSetting[] releaseNotesSettings =
            [
                new AcquireStageTypeDataProcessingSetting(typeof(IDownloadAcquireDataProcessingStage)),
                new UpdateSourceDataProcessingSetting(softwareUpdateBasePath),
                new BasePathDataProcessingSetting(_EnvironmentService.SuiteUpdateSourceDownloadTempDirectory),
                new RelativePathProviderDataProcessingSetting(new UpdateSourceRelativePathProvider()),
                new StreamProviderStageTypeDataProcessingSetting(typeof(ILocalStreamProviderDataProcessingStage))
            ];

            // The data set must match name, major version and full version exactly, with ordinal
            // comparison.
            var softwareDataSet =
                Data.SoftwareDictionary.Values.FirstOrDefault(s => s.Software.Software.Name == softwareName &&
                                                                   s.Software.Software.MajorVersion == majorVersion &&
                                                                   s.VersionIndex.Version == version);

            if (softwareDataSet?.Dependencies == null)
            {
                return null;
            }

            IDataProcessingPart[] releaseNotesParts =
            [
                new DependenciesDataProcessingPart(
                    new[] { Path.Combine(softwareName, majorVersion, version, "dependencies.json") },
                    new[] { (softwareName, majorVersion, version) },
                    new[] { new DependenciesData { Dependencies = softwareDataSet.Dependencies.Dependencies } })
            ];

            var releaseNotesStage = _SimpleComponentModelService.GetExportedValue<IFileReleaseNotesDataProcessingStage>();

            await releaseNotesStage.SetupAsync(releaseNotesSettings).ConfigureAwait(false);
            await releaseNotesStage.TransformAsync(releaseNotesParts).ConfigureAwait(false);

            // The stage is disposed right after its output part is read, and the part's arrays are
            // then used by the deferred projection below.
            var releaseNotesPart = releaseNotesStage.OutputParts.OfType<IReleaseNotesDataProcessingPart>().SingleOrDefault();
            await releaseNotesStage.DisposeAsync().ConfigureAwait(false);

            // The sequence is lazy, so the keys are built when the caller enumerates it. Each path
            // is made relative to its Folder/FolderVersion/FolderSubVersion root and upper-cased.
            // The requested version, not FolderSubVersion, goes into the key.
            return releaseNotesPart?.RelativePathPartsArray
                .Select((pathParts, index) => (pathParts, index))
                .Select(pair =>
                {
                    var relativePath = Path.GetRelativePath(Path.Combine(pair.pathParts.Folder,
                        pair.pathParts.FolderVersion, pair.pathParts.FolderSubVersion), releaseNotesPart.RelativePathArray[pair.index]);

                    return new KeyValuePair<string, byte[]>(RootDataSet.GenerateKey(pair.pathParts.Folder,
                            pair.pathParts.FolderVersion, version, relativePath.ToUpperInvariant()),
                        releaseNotesPart.ReleaseNotesArray[pair.index]);
                });
        }

        /// <summary>
        /// Only a change of the User property matters. The public list is rebuilt for the new user
        /// type, and the favorites state is logged under the login or logout event ID depending on
        /// whether a user is now set.
        /// </summary>
        private void OnLoginServicePropertyChanged(object? s, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ILoginServiceContract.User))
            {
                UpdatePublicSoftwareList();
                LogFavoritesTelemetry(_LoginService.User != null ? TelemetryEventIds.FavoritesStateAtLoginId : TelemetryEventIds.FavoritesStateAtLogoutId);
            }
        }

        /// <summary>
        /// Adds to the cache before writing the file, so the new entry is visible even while the
        /// write is in progress.
        /// </summary>
        public async Task CreateConfigurationAsync(ConfigurationDataConfiguration configuration)
        {
            await _ConfigurationList.AddAsync(configuration).ConfigureAwait(false);
            await SaveConfiguration(configuration).ConfigureAwait(false);
        }

        public async Task UpdateConfigurationAsync(ConfigurationDataConfiguration configuration)
        {
            // Finds the entry to replace by ConfigurationID without regard to case, working on a
            // snapshot of the collection.
            var index = (await _ConfigurationList.ToListAsync().ConfigureAwait(false))
                .FindIndex(i => i.ConfigurationID.Equals(configuration.ConfigurationID,StringComparison.InvariantCultureIgnoreCase));

            await _ConfigurationList.SetItemAsync(index, configuration).ConfigureAwait(false);
            await SaveConfiguration(configuration).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Writes the configuration as a ConfigurationData wrapper to its per-software path with a
        /// new serializer on each call.
        /// </summary>
        private async Task SaveConfiguration(ConfigurationDataConfiguration configuration)
        {
            var configurationData = new ConfigurationData { Configuration = configuration };

            _Logger.LogTrace("Serializing configuration {dataId} of software {software} - {version}: Creating config json file", configuration.ConfigurationID, configuration.SoftwareName, configuration.MajorVersion);
            var serializer = new ConfigurationDataSerializer(_DirectoryService, _FileService, _LoggerFactory);
            await serializer.SerializeAsync(configurationData, GetConfigurationFilePath(configuration.ConfigurationID, configuration.SoftwareName, configuration.MajorVersion)).ConfigureAwait(false);
            _Logger.LogTrace("Serializing configuration {dataId} of software {software} - {version}: Created config json file", configuration.ConfigurationID, configuration.SoftwareName, configuration.MajorVersion);
        }

        /// <summary>
        /// Builds ConfigurationsDirectory/softwareName/majorVersion/configurationId.json; for
        /// example, ID "c1" of software "X" version "7" becomes X/7/c1.json under the
        /// configurations directory.
        /// </summary>
        private string GetConfigurationFilePath(string configurationId, string softwareName, string softwareMajorVersion)
        {
            var configurationFileName = $"{configurationId}.json";
            return Path.Combine(_EnvironmentService.ConfigurationsDirectory, softwareName, softwareMajorVersion,
                configurationFileName);
        }

        /// <summary>
        /// Deletes only a configuration that is both cached and present on disk, matching software,
        /// major version and ID without regard to case. The file is deleted before the cached entry
        /// is removed, so a failed delete keeps the entry. Every failure path logs and returns
        /// false.
        /// </summary>
        public async Task<bool> DeleteConfigurationAsync(string softwareName, string majorVersion, string configurationId)
        {
            var configuration = _ConfigurationList.FirstOrDefault(configuration => 
                string.Equals(configuration.SoftwareName, softwareName,StringComparison.InvariantCultureIgnoreCase) && 
                string.Equals(configuration.MajorVersion,majorVersion,StringComparison.InvariantCultureIgnoreCase) && 
                string.Equals(configuration.ConfigurationID,configurationId,StringComparison.InvariantCultureIgnoreCase)
                );

            if (configuration != null)
            {
                var filePath = GetConfigurationFilePath(
                    configurationId: configurationId, 
                    softwareName: softwareName, 
                    softwareMajorVersion: majorVersion);

                if (!_FileService.Exists(filePath))
                {
                    _Logger.LogError("Error while deleting configuration: File does not exist");
                    return false;
                }
                
                try
                {
                    _FileService.Delete(filePath);
                    await _ConfigurationList.RemoveAsync(configuration).ConfigureAwait(false);
                    return true;
                }
                catch (Exception handledException)
                {
                    _Logger.LogError(handledException,"Error while deleting configuration");
                    return false;
                }
            }
            _Logger.LogError("Error while deleting configuration: configuration data not found");
            return false;

        }

        /// <summary>
        /// Emptying the cache makes the next ConfigurationList access reload it from disk.
        /// </summary>
        public void ResetConfigurations()
        {
            _ConfigurationList.Clear(); 
        }

        /// <summary>
        /// Emptying the cache makes the next ProjectFileAssociationList access rescan the
        /// association directory.
        /// </summary>
        public void ResetProjectFileAssociations()
        {
            _ProjectFileAssociationList.Clear();
        }

        /// <summary>
        /// Fetches release notes only when at least one local entry for this exact software, major
        /// version and version is stale or still has no content. Then it updates each entry whose
        /// key matches a returned note. Keys in the result that have no local entry are ignored.
        /// </summary>
        public async Task PreserveLocalReleaseNotesAsync(string softwareName, string majorVersion, string version)
        {
            if (_LocalReleasesNotesDictionary
                .Where(pair => string.Equals(pair.Value.SoftwareName, softwareName, StringComparison.InvariantCulture) &&
                               string.Equals(pair.Value.MajorVersion, majorVersion, StringComparison.InvariantCulture) &&
                               string.Equals(pair.Value.Version, version, StringComparison.InvariantCulture))
                .Any(pair => pair.Value.ShouldUpdateRawContent || pair.Value.RawContent.Count == 0))
            {
                var releaseNotes = await GetReleaseNotesAsync(softwareName, majorVersion, version).ConfigureAwait(false);
                if (releaseNotes != null)
                {
                    foreach (var releaseNote in releaseNotes)
                    {
                        if (_LocalReleasesNotesDictionary.TryGetValue(releaseNote.Key, out var localReleaseNotes))
                        {
                            localReleaseNotes.UpdateRawContent(releaseNote.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the raw content for a release note file, fetching it first when the entry is
        /// stale or empty. The key uses the file's upper-cased path relative to the current
        /// directory, the same form GetReleaseNotesAsync builds. An unknown key returns null
        /// without fetching.
        /// </summary>
        public async Task<IReadOnlyList<byte>?> GetLocalReleaseNotesRawContentAsync(string softwareName, string majorVersion, string version, string fileName)
        {
            var key = RootDataSet.GenerateKey(softwareName, majorVersion, version, Path.GetRelativePath(".", fileName).ToUpperInvariant());
            if (!_LocalReleasesNotesDictionary.TryGetValue(key, out var localReleaseNotes))
            {
                return null;
            }

            if (localReleaseNotes.ShouldUpdateRawContent || localReleaseNotes.RawContent.Count == 0)
            {
                await PreserveLocalReleaseNotesAsync(softwareName, majorVersion, version).ConfigureAwait(false);
                // The entry is looked up again after fetching, using the same key.
                _LocalReleasesNotesDictionary.TryGetValue(key, out localReleaseNotes);
            }

            return localReleaseNotes?.RawContent;
        }

        /// <summary>
        /// Finds the icon entry by exact software, major version and version, plus a file name
        /// compared without regard to case, and then looks up the shared entry for its raw content.
        /// The SVG resource is generated on first use and cached, so later calls return the same
        /// enum. Any miss falls back to SuiteIcons.Default.
        /// </summary>
        public Enum GetIcon(string softwareName, string majorVersion, string version, string fileName)
        {
            var iconData = _IconList.FirstOrDefault(data =>
                string.Equals(data.SoftwareName, softwareName, StringComparison.InvariantCulture) &&
                string.Equals(data.MajorVersion, majorVersion, StringComparison.InvariantCulture) &&
                string.Equals(data.Version, version, StringComparison.InvariantCulture) &&
                string.Equals(data.FileName, Path.GetRelativePath(".", fileName), StringComparison.InvariantCultureIgnoreCase));

            if (iconData != null && _IconDictionary.TryGetValue(iconData.RawContent, out var iconEnumData))
            {
                if (iconEnumData.IconEnum == null)
                {
                    // The generated stream is kept with the enum; SetDataIntAsync disposes it once
                    // no icon uses this content any more.
                    var (iconEnum, stream) = _IconResourceService.GenerateSvgIconResourceFromContent(iconData.RawContent,
                        _ApplicationService.CommonResources, SuiteIcons.Default);
                    iconEnumData.IconEnum = iconEnum;
                    iconEnumData.Stream = stream;
                }

                return iconEnumData.IconEnum ?? SuiteIcons.Default;
            }

            return SuiteIcons.Default;
        }

        /// <summary>
        /// Returns the cached configurations when there are any; otherwise it loads them through
        /// the configuration processing stage over the configurations directory. When nothing is
        /// found, the cache stays empty and the next access runs the stage again.
        /// </summary>
        private async Task<ThreadSafeObservableCollection<ConfigurationDataConfiguration>> GetConfigurationsAsync()
        {
            if (_ConfigurationList.Count > 0)
            {
                return _ConfigurationList;
            }

            var configurationStage =
                _SimpleComponentModelService.GetExportedValue<IConfigurationDataProcessingStage>();

            await configurationStage.SetupAsync(new IDataProcessingSetting[]
            {
                new BasePathDataProcessingSetting(_EnvironmentService.ConfigurationsDirectory)
            }).ConfigureAwait(false);

            await configurationStage.TransformAsync().ConfigureAwait(false);

            var configurationPart = configurationStage.OutputParts.OfType<IConfigurationDataProcessingPart>()
                .SingleOrDefault();
            await configurationStage.DisposeAsync().ConfigureAwait(false);

            var newConfigurationList =
                configurationPart?.DataArray.Select(data => data?.Configuration).Where(data => data != null)
                    .ToList() ?? [];

            if (newConfigurationList.Count > 0)
            {
                await _ConfigurationList.LockUpdateAsync().ConfigureAwait(false);
                // The cache is cleared inside the lock in case it was filled while the stage was
                // running.
                if (_ConfigurationList.Count > 0)
                {
                    await _ConfigurationList.ClearAsync().ConfigureAwait(false);
                }

                await _ConfigurationList.AddRangeAsync(newConfigurationList).ConfigureAwait(false);

                await _ConfigurationList.UnlockUpdateAsync().ConfigureAwait(false);

                // Configurations whose ProductID matches no solution Id of any loaded software
                // only produce a warning and stay in the list.
                var softwareList = await _SoftwareList.ToArrayAsync().ConfigureAwait(false);
                var solutions = softwareList.SelectMany(s => s.Solutions).Select(s => s.Id);
                var configurationList = await _ConfigurationList.ToListAsync().ConfigureAwait(false);

                configurationList
                    .Where(c =>
                        solutions.All(s => !string.Equals(s, c.ProductID, StringComparison.InvariantCultureIgnoreCase)))
                    .ToList()
                    .ForEach(uc => _Logger.LogWarning("Configuration '{configName}' with unknown solution ID: {id}",
                        uc.DisplayName, uc.ProductID));
            }

            return _ConfigurationList;
        }

        /// <summary>
        /// Loads every *.package and *.addon file from the software's add-on folder. The folder
        /// path expands environment variables and replaces {MajorVersion}, so a folder ending in
        /// {MajorVersion} with major version "7" ends in 7. A missing folder gives an empty list
        /// with a warning. Files that throw or give null are skipped, so one bad package does not
        /// stop the rest.
        /// </summary>
        private async Task<IReadOnlyList<ISoftwareApp>> GetLegacyInspectAddOnsAsyncInt(ISoftware software)
        {
            var addOns = new List<ISoftwareApp>();
            var addOnFolder = _EnvironmentService.ExpandEnvironmentVariables(software.LegacyInspectAddOnInstallationFolder!).Replace("{MajorVersion}", software.MajorVersion, StringComparison.InvariantCulture);

            if (!_DirectoryService.Exists(addOnFolder))
            {
                _Logger.LogWarning("Couldn't load addons for {softwareName} because addon directory '{addOnFolder}' doesn't exists", software.DisplayName,  addOnFolder);
                return new List<ISoftwareApp>();
            }
            var addOnFiles = _DirectoryService.GetFiles(addOnFolder, "*.package", "*.addon");
            foreach (var addOnFile in addOnFiles)
            {
                try
                {
                    var addon = await GetLegacyInspectAddOnAsync(addOnFile).ConfigureAwait(false);
                    if (addon != null)
                    {
                        addOns.Add(addon);
                    }
                }
                catch (Exception handledException)
                {
                    _Logger.LogError(handledException, "Couldn't load addon '{fileName}' because of an error",addOnFile);
                }
            }

            return addOns;
        }

        /// <summary>
        /// Builds the rebuild task on a background task. The login handler is detached first and
        /// attached again at the end, so a user change cannot rebuild the public list while the
        /// software list is being rebuilt. The installation service is fetched before the task
        /// starts and is shared by every new SoftwareModel.
        /// </summary>
        private Task SetDataIntAsync()
        {
            var softwareInstallationService = _SimpleComponentModelService.GetExportedValue<ISoftwareInstallationServiceContractExt>();
            _LoginService.PropertyChanged -= OnLoginServicePropertyChanged;
            return Task.Factory.StartNew(() =>
            {
                foreach (var data in this.Data.LocalReleaseNotesDictionary)
                {
                    if (data.Value.RawContent.Count == 0 && _LocalReleasesNotesDictionary.ContainsKey(data.Key))
                    {
                        data.Value.UpdateRawContent(data.Value.RawContent.ToArray());
                    }
                }

                // From here on, release-note lookups use the dictionary of the new data set.
                _LocalReleasesNotesDictionary = this.Data.LocalReleaseNotesDictionary;
                _IconList = this.Data.IconDictionary.Select(pair => new IconsData(pair.Value.SoftwareName, pair.Value.MajorVersion, pair.Value.Version, pair.Value.FileName, pair.Value.RawContent)).ToList();
                // Icon entries are carried over by raw content. For example, with old content {A,
                // B} and new content {B, C}, B keeps its generated icon, C gets an empty entry and
                // A's stream is disposed.
                var unusedIconsDictionary = _IconDictionary.ToDictionary(pair => pair.Key, pair => pair.Value);
                _IconDictionary.Clear();
                foreach (var rawContent in _IconList.Select(data => data.RawContent).ToHashSet())
                {
                    if (!unusedIconsDictionary.Remove(rawContent, out var iconsData))
                    {
                        iconsData = new IconEnumData(null, null);
                    }
                    _IconDictionary.Add(rawContent, iconsData);
                }
                foreach (var data in unusedIconsDictionary.Values)
                {
                    data.Stream?.Dispose();
                }

                var softwareList = _SoftwareList.ToArray();
                // Each data set is paired with the existing model that has the same name, major
                // version and version ID, or with a new model. Models without a matching data set
                // are dropped from the list.
                var softwareAndDataSetList = Data.SoftwareDictionary.Select(pair =>
                {
                    var dataId = pair.Value.GetNameMajorVersionVersionId();
                    return
                    (
                        (softwareList
                             .FirstOrDefault(model => ((SoftwareDataSet)((IModel)model).Data).GetNameMajorVersionVersionId() == dataId) ??
                         new SoftwareModel(this, _WeakEventListenerService, _LicenseService,
                             _DefaultApplicationLauncherService,
                             _FileService, _DirectoryService, _EnvironmentService, _SettingsService,
                             _MessageBoxDialogService, _ProcessService, _MainThreadService, _LoginService, softwareInstallationService, _TelemetryLoggerFactory, _LoggerFactory)),
                        pair.Value
                    );
                }).ToList();

                // The list is replaced under an update lock, and every model's property
                // notifications are held while all models receive their data. Observers therefore
                // see the new state only after every model is updated. The unlock calls must
                // mirror the lock calls.
                _SoftwareList.LockUpdate();
                _SoftwareList.Clear();
                _SoftwareList.AddRange(softwareAndDataSetList.Select(tuple => tuple.Item1));
                var lockedModels = _SoftwareList.Cast<IModel>().ToList();
                foreach (var lockedUpdateModel in lockedModels)
                {
                    lockedUpdateModel?.LockUpdatePropertyChanged();
                }

                foreach (var lockedSetDataModel in softwareAndDataSetList)
                {
                    ((IModel)lockedSetDataModel.Item1).SetData(lockedSetDataModel.Item2, DataComparerFactory);
                }

                foreach (var lockedUpdateModel in lockedModels)
                {
                    lockedUpdateModel?.UnlockUpdatePropertyChanged();
                }

                _SoftwareList.UnlockUpdate();

                // The public list is filtered from the rebuilt software list, so it must come
                // after UnlockUpdate.
                UpdatePublicSoftwareList();
                _LoginService.PropertyChanged += OnLoginServicePropertyChanged;
            });
        }

        /// <summary>
        /// Rebuilds the visible subset. An entry is shown when it is installed or public, when the
        /// user is self-managed, or when another installed beta entry has the same name and major
        /// version. Suite entries are also shown when the installed suite is beta. For example, a
        /// non-public, uninstalled version 7 of X appears when a different installed beta version 7
        /// of X exists.
        /// </summary>
        private void UpdatePublicSoftwareList()
        {
            _PublicSoftwareList.LockUpdate();
            _PublicSoftwareList.Clear();
            var softwareList = _SoftwareList.ToArray();
            var installedSuite = softwareList.FirstOrDefault(s => s.Type == SoftwareType.Suite && s.IsInstalled);
            _PublicSoftwareList.AddRange(softwareList.Where(s =>
                s.IsInstalled ||
                s.ReleaseState == SoftwareReleaseState.Public ||
                _LoginService.GetUserType() == UserType.SelfManagedUser ||
                softwareList.Any(software => software.IsInstalled && software.ReleaseState == SoftwareReleaseState.Beta && !ReferenceEquals(s, software) && string.Equals(s.Name, software.Name, StringComparison.InvariantCulture) && string.Equals(s.MajorVersion, software.MajorVersion, StringComparison.InvariantCulture)) || 
                s.Type == SoftwareType.Suite && (installedSuite?.ReleaseState == SoftwareReleaseState.Beta))
                );
            _PublicSoftwareList.UnlockUpdate();
        }

        /// <summary>
        /// Converts a legacy add-on manifest into SoftwareAppData with English-only texts and no
        /// icon. The minimal major version is the first run of digits in SoftwareVersion: "V12.3"
        /// gives "12" and Version(12, 0), while "abc" matches an empty group that fails to parse,
        /// leaving "" and 0.0, so every installed ZENLELIO-INSPECT counts.
        /// </summary>
        private static async Task<SoftwareAppData> LegacyInspectAddOnDataToSoftwareAppData(LegacyInspectAddOnData legacyDataArg,
            IFileStreamProvider streamProvider
            , IReadOnlyList<ISoftwareExt> softwareList)
        {
            var minimalSoftwareMajorVersionStr = string.Empty;
            var minimalSoftwareMajorVersion = new Version(0, 0);
            var match = Regex.Match(legacyDataArg.SoftwareVersion, @"\D*(?<version>\d*).*");
            if (match.Success && match.Groups.TryGetValue("version", out var versionGroup) && versionGroup.Success &&
                int.TryParse(versionGroup.Value, out var versionNumber))
            {
                minimalSoftwareMajorVersionStr = versionGroup.Value;
                minimalSoftwareMajorVersion = new Version(versionNumber, 0);
            }

            var documents = await GetDocuments(streamProvider).ConfigureAwait(false);
            var requiredAppLicenses = GetRequiredAppLicenses(legacyDataArg.Licensing?.ProductCodes);
            // Only installed ZENLELIO-INSPECT entries at or above the minimal major version are
            // checked for unlocked products.
            var activeFor = GetActiveForProductsAndConfigurations(legacyDataArg.Licensing?.Licenses,
                softwareList.Where(software =>
        software.IsInstalled && string.Equals(software.Name, "ZENLELIO-INSPECT", StringComparison.InvariantCulture) &&
                software.GetMajorVersionAsVersion() >= minimalSoftwareMajorVersion).ToList());

            var softwareAppData = new SoftwareAppData
            {
                MinimalSoftwareMajorVersion = minimalSoftwareMajorVersionStr,
                Id = legacyDataArg.Id,
                Version = legacyDataArg.Version,
                Author = legacyDataArg.Author,
                DisplayName = new DictionaryData<string>
                {
                    { "en", legacyDataArg.Title }
                },
                Description = new DictionaryData<string>
                {
                    { "en", legacyDataArg.Description }
                },
                Icon = null,
                Documents =
                [
                    ..documents
                ],
                ActiveForProductsAndConfigurations =
                [
                    ..activeFor
                ],
                RequiredAppLicenses =
                [
                    ..requiredAppLicenses
                ],
                Message = new DictionaryData<string>()
            };
            return softwareAppData;
        }

        /// <summary>
        /// Opens the add-on as a zip and picks its manifest by extension: package.json for .package
        /// and metainfo.json for .addon. Any other extension logs a warning and returns null, and
        /// the comparison is case-sensitive. Parse or conversion exceptions are logged and give
        /// null.
        /// </summary>
        public async Task<ISoftwareApp?> GetLegacyInspectAddOnAsync(string addOnFile)
        {
            try
            {
                using var streamProvider = new ZipFileStreamProvider(addOnFile, _ZipFileService);
                var legacyInspectAddonData =  new LegacyInspectAddOnDataParser(streamProvider, _LoggerFactory, false);

                var dataFile = "";
                switch (Path.GetExtension(addOnFile))
                {
                    case ".package":
                        dataFile = "package.json";
                        break;
                    case ".addon":
                        dataFile = "metainfo.json";
                        break;
                    default:
                        _Logger.LogWarning("Tried to load not supported add-on {addOn}", addOnFile);
                        return null;
                }
                var data = (await legacyInspectAddonData.ParseAsync(dataFile).ConfigureAwait(false)).Item1;
                ISoftwareApp? addOn = null;
                if (data != null)
                {
                    // License activation is checked against the full software list as it is at
                    // this moment.
                    var cSoftwareAppData = await LegacyInspectAddOnDataToSoftwareAppData(data, streamProvider, _SoftwareList).ConfigureAwait(false);
                    addOn = new SoftwareAppModel(this, _WeakEventListenerService, _LicenseService,
                        _DefaultApplicationLauncherService, _FileService, _DirectoryService, _EnvironmentService, _LoggerFactory);
                    ((IModel)addOn).SetData(cSoftwareAppData, DataComparerFactory);
                    _Logger.LogInformation("Addon '{addOn}' was loaded", addOnFile);
                }

                // The completeness check only writes a warning; the add-on is returned in either
                // case.
                if (addOn == null || string.IsNullOrEmpty(addOn.Id) || string.IsNullOrEmpty(addOn.Author) || addOn.Description.Count == 0 || addOn.DisplayName.Count == 0 || addOn.Version == null)
                {
                    _Logger.LogWarning("Loaded add-on {addOn} is invalid because one or more values are not set, skipping file.\r\n{content}", addOnFile, addOn);
                }
                return addOn;
            }
            catch (Exception handledException)
            {
                _Logger.LogError(handledException, "Failed to load add-on {addOn}", addOnFile);  
            }
            return null;
        }
        #endregion

        #region Properties

        public IReadOnlyObservableCollection<ISoftware> SoftwareList => _SoftwareList;

        public IReadOnlyObservableCollection<ISoftware> PublicSoftwareList => _PublicSoftwareList;

        /// <summary>
        /// Blocks until GetConfigurationsAsync finishes; the disk is read on the first access and
        /// whenever the cache is empty.
        /// </summary>
        public IReadOnlyObservableCollection<ConfigurationDataConfiguration> ConfigurationList => GetConfigurationsAsync().Result;

        /// <summary>
        /// Blocks until GetAllProjectFileAssociationsAsync finishes; the directory is scanned on
        /// the first access and whenever the cache is empty.
        /// </summary>
        public IReadOnlyObservableCollection<IProjectFileAssociation> ProjectFileAssociationList => GetAllProjectFileAssociationsAsync().Result;

        /// <summary>
        /// Set by SetDataAsync before a rebuild starts; the rebuild reads whatever value is current
        /// when it runs.
        /// </summary>
        public RootDataSet Data { get; private set; }

        public IDataComparerFactory DataComparerFactory { get; private set; }

        /// <summary>
        /// Holds the current rebuild task; access goes through InterlockedHelpers because
        /// SetDataAsync replaces it while other callers may be reading it.
        /// </summary>
        public Task SetDataTask
        {
            get => InterlockedHelpers.GetObjectThreadSafe(ref _SetDataTask);
            private set => InterlockedHelpers.ExchangeObjectThreadSafe(ref _SetDataTask, value);
        }

        #endregion

        /// <summary>
        /// The per-favorite shape that LogFavoritesTelemetry serializes to JSON.
        /// </summary>
        internal record struct FavoriteData(string FavoriteType, string FavoriteId, string SoftwareName, string MajorVersion, string ProductId, string ProductName);

        /// <summary>
        /// One icon file of a software version; RawContent is also the key into _IconDictionary.
        /// </summary>
        private record IconsData(string SoftwareName, string MajorVersion, string Version, string FileName, string RawContent);

        /// <summary>
        /// Positional values start out null for new content; the settable properties let GetIcon
        /// fill them in later.
        /// </summary>
        private record IconEnumData(Enum? IconEnum, IDisposable? Stream)
        {
            public Enum? IconEnum { get; set; } = IconEnum;

            public IDisposable? Stream { get; set; } = Stream;
        }

        /// <summary>
        /// Logs every favorite of the installed applications, resolved to its solution, as one JSON
        /// array. A configuration favorite is reported under the solution it belongs to. Any other
        /// kind of favorite throws NotSupportedException and stops the logging.
        /// </summary>
        public void LogFavoritesTelemetry(EventId eventId)
        {
            var favorites = this.SoftwareList
                .ToArray()
                .Where(software => software.Type == SoftwareType.Application && software.IsInstalled)
                .SelectMany(software => software.Favorites)
                .Select(favorite =>
                {
                    ISolution solution = favorite switch
                    {
                        ISolution caseSolution => caseSolution,
                        ISolutionConfiguration caseConfiguration => caseConfiguration.GetSolution(),
                        _ => throw new NotSupportedException("Favorite should be either ISolution or ISolutionConfiguration")
                    };

                    return new FavoriteData
                    (
                        favorite.FavoriteType.ToString(), favorite.FavoriteId, solution.Software.Name,
                        solution.Software.MajorVersion, solution.Id, solution.Name
                    );
                })
                .ToArray();

            _TelemetryLogger.LogInformation(
                eventId,
                "Current state of favorites: {favorites}",
                Newtonsoft.Json.JsonConvert.SerializeObject(favorites));
        }

        #region Project File Association Methods

        /// <summary>
        /// Gets a project file association by its project file path.
        /// </summary>
        /// <param name="projectFilePath">The project file path.</param>
        /// <returns>The project file association, or null if not found.</returns>
        public Task<IProjectFileAssociation?> GetProjectFileAssociationAsync(string projectFilePath)
        {
            // Only null is checked here; a blank path is rejected later by
            // GetProjectFileAssociationFilePath.
            ArgumentNullException.ThrowIfNull(projectFilePath);
            return GetProjectFileAssociationIntAsync(projectFilePath);
        }

        public Task SaveProjectFileAssociationsAsync(string projectFilePath, string softwareName, string majorVersion, string? id, string displayName)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(projectFilePath);
            ArgumentException.ThrowIfNullOrWhiteSpace(softwareName);
            ArgumentException.ThrowIfNullOrWhiteSpace(majorVersion);
            // Although the parameter is nullable, a null or blank id is rejected like the other
            // arguments.
            ArgumentException.ThrowIfNullOrWhiteSpace(id);
            ArgumentException.ThrowIfNullOrWhiteSpace(displayName);

            return SaveProjectFileAssociationsIntAsync(projectFilePath, softwareName, majorVersion, id, displayName);
        }

        public Task<bool> DeleteProjectFileAssociationAsync(string projectFilePath)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(projectFilePath);

            var filePath = GetProjectFileAssociationFilePath(projectFilePath);
            
            // A missing file returns false at once, leaving any cached entry in place.
            if (_FileService.Exists(filePath))
            {
                return DeleteProjectFileAssociationIntAsync(projectFilePath, filePath);
            }
            _Logger.LogError("Error while deleting project file association: File does not exist");
            return Task.FromResult(false);
        }

        /// <summary>
        /// Maps a project path to its association file. The path is made absolute, upper-cased and
        /// normalized, then hashed with SHA-256 into 64 lowercase hex characters. Because of this,
        /// paths that differ only in case or relative form map to the same &lt;hash&gt;.json file
        /// in the association directory.
        /// </summary>
        private string GetProjectFileAssociationFilePath(string projectFilePath)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(projectFilePath);
            
            projectFilePath = PathHelpers.NormalizePathOrUrl(Path.GetFullPath(projectFilePath).ToUpperInvariant());
            var projectFilePathHash = string.Concat(SHA256.HashData(Encoding.UTF8.GetBytes(projectFilePath)).Aggregate(string.Empty, (current, b) => current + b.ToString("x2", System.Globalization.CultureInfo.InvariantCulture)));
            
            return Path.Combine(_EnvironmentService.ProjectFileAssociationDirectory, $"{projectFilePathHash}.json");
        }

        /// <summary>
        /// Builds a model from one association file. Parser errors, missing software name, major
        /// version, ID or project file, and exceptions each lead to a logged error and null, so
        /// callers skip the file. DisplayName is not required.
        /// </summary>
        private async Task<IProjectFileAssociation?> ParseProjectFileAssociationAsync(string filePath)
        {
            try
            {
                var (data, error) = await _ProjectFileAssociationParser.ParseAsync(filePath).ConfigureAwait(false);

                if (error != null)
                {
                    _Logger.LogError("Failed to parse association file {filePath}: {error}", filePath, error);
                    return null;
                }

                if (data == null || string.IsNullOrWhiteSpace(data.SoftwareName) ||
                    string.IsNullOrWhiteSpace(data.MajorVersion) || string.IsNullOrWhiteSpace(data.Id) ||
                    string.IsNullOrWhiteSpace(data.ProjectFile))
                {
                    _Logger.LogError(
                        "Association file {filePath} has missing required fields and will be skipped",
                        filePath);
                    return null;
                }

                var model = new ProjectFileAssociationModel(filePath, this, _FileService, _OpenProjectFileService,
                    _SimpleComponentModelService, _WeakEventListenerService, _LoggerFactory);
                ((IModel)model).SetData(data, DataComparerFactory);
                return model;
            }
            catch (Exception handledException)
            {
                _Logger.LogError(handledException,"Failed to parse association file {filePath} - file may be corrupted", filePath);
                return null;
            }
        }

        #endregion
    }
}
