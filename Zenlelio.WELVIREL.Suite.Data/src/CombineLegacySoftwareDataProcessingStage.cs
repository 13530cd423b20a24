/*
 * Merges legacy software descriptions into the software, version-index, installation-files,
 * dependencies and icon data that pass through the processing pipeline. The legacy descriptions
 * are entries whose paths contain "Resources.LegacySoftware". TransformAsyncInt takes the required
 * parts and copies their arrays into working lists. For each legacy software entry it calls
 * UpdateSoftwareData once with the version from parsed legacy info, and again when the registry
 * reports a different installed version. UpdateSoftwareData edits those lists through
 * AddNewVersion, UpdateInstallationFiles, UpdateDependencies and AddDependencies. Each kind of
 * data is held in parallel lists, so an entry's path, path parts and data share one index. At the
 * end the consumed input parts are replaced by new parts built from the edited lists.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data
{
	/// <summary>
	/// NonShared creation means each import receives its own instance, so no state is shared
	/// between pipelines through this stage.
	/// </summary>
	[Export(typeof(ICombineLegacySoftwareDataProcessingStage))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal class CombineLegacySoftwareDataProcessingStage
		: DataProcessingStage, ICombineLegacySoftwareDataProcessingStage
	{
		#region private fields

		/// <summary>
		/// Used to detect colin dependencies, whose major version keeps two segments in
		/// AddDependencies, and as a target name in the mapping table.
		/// </summary>
		private const string _COLIN_SOFTWARE_NAME = "colin3d";
		private const string _T_SCAN_SOFTWARE_NAME = "T-SCAN_hawk";
		/// <summary>
		/// Replaces the T-SCAN dependency name only when building embedded resource names; index
		/// entries and path parts keep the unmodified dependency name.
		/// </summary>
		private const string _T_SCAN_SOFTWARE_FOLDER_NAME = "TScanHawk";
		/// <summary>
		/// Prefix of the embedded resource names from which AddDependencies loads software,
		/// installation-files and dependencies data for a dependency.
		/// </summary>
		private const string _RESOURCES_DEPENDENCIES_NAME = "Resources.LegacySoftware.dependencies";
		private const string _RESOURCES_VERSION_NAME = "version";

		/// <summary>
		/// Each pair links a ZqsName, which UpdateDependencies writes back as the dependency's
		/// name, to a DorverioName, the text searched for in the parsed legacy dependency names.
		/// </summary>
		private readonly List<(string ZqsName, string DorverioName)> _DependencyNameMappings =
		[
			("InstallGigE", "gigedriver"),
			("ConnectedQualityToolsInstaller", "gomsynchronizationservice"),
			(_T_SCAN_SOFTWARE_NAME, "tscan_hawk"),
			("colin3D", _COLIN_SOFTWARE_NAME),
			("ARAMIS_24M_Emergent_driver", "evtrmaxdriver")
		];
		
		#endregion

		#region Constructors

		[ImportingConstructor]
		public CombineLegacySoftwareDataProcessingStage(
			[Import] ISimpleComponentModelServiceContract simpleComponentModelService,
			[Import] ILoggerFactory loggerFactory)
			: base()
		{
			_SimpleComponentModelService = simpleComponentModelService;
			// The logger is created from the injected factory, while the registry helpers further
			// down get null loggers, so only this stage's own messages are written.
			_Logger = new(loggerFactory);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Every required part must be present; if one lookup fails, the stage is marked Faulted
		/// and returns the inputs unchanged with that single error. Only the parsed legacy info
		/// part is optional.
		/// </summary>
		protected override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
		{
			InternalStatus = DataProcessingStatus.Running;

			var errors = new List<ILocalizationData>();

			if (!GetSinglePart<ISoftwareDataProcessingPart>(parts, out var softwareDataProcessingPart, out var localizationData))
			{
				InternalStatus = DataProcessingStatus.Faulted;

				return (settings, parts, [localizationData]);
			}

			if (!GetSinglePart<ISoftwareIndexDataProcessingPart>(parts, out var softwareIndexProcessingPart, out localizationData))
			{
				InternalStatus = DataProcessingStatus.Faulted;

				return (settings, parts, [localizationData]);
			}

			// The legacy info part counts only if its DataArray has at least one element and the
			// first one is not null. Otherwise a warning is logged and parsedDataProcessingPart
			// may stay null, so legacy lookups below yield null and only registry versions are
			// applied.
			if (!GetSinglePartValue<ILegacyInfoParsedDataProcessingPart, IReadOnlyList<ILegacyInfoParsedDataProcessingPart.LegacyData>>(
				parts,
				(part) => part.DataArray,
				(dataArray) => dataArray is { Count: > 0 } && dataArray[0] is not null,
				out var legacyDataArray,
				out var parsedDataProcessingPart,
				out localizationData))
			{
				_Logger.LogWarning("No legacy information in update source available");
			}

			if (!GetSinglePart<IVersionIndexDataProcessingPart>(parts, out var versionIndexDataProcessingPart, out localizationData))
			{
				InternalStatus = DataProcessingStatus.Faulted;

				return (settings, parts, [localizationData]);
			}

			if (!GetSinglePart<IDependenciesDataProcessingPart>(parts, out var dependenciesDataProcessingPart, out localizationData))
			{
				InternalStatus = DataProcessingStatus.Faulted;

				return (settings, parts, [localizationData]);
			}

			if (!GetSinglePart<IInstallationFilesDataProcessingPart>(parts, out var installationFilesDataProcessingPart, out localizationData))
			{
				InternalStatus = DataProcessingStatus.Faulted;

				return (settings, parts, [localizationData]);
			}

			if (!GetSinglePart<IIconDataProcessingPart>(parts, out var iconDataProcessingPart, out localizationData))
			{
				InternalStatus = DataProcessingStatus.Faulted;

				return (settings, parts, [localizationData]);
			}

			var indexData = softwareIndexProcessingPart.Data;
			// Arrays are copied into lists so the helpers can append and replace entries without
			// touching the incoming parts. A null array becomes an empty list.
			var versionIndexRelativePathList = versionIndexDataProcessingPart.RelativePathArray?.ToList() ?? [];
			var versionIndexRelativePathPartsList = versionIndexDataProcessingPart.RelativePathPartsArray?.ToList() ?? [];
			var versionIndexDataList = versionIndexDataProcessingPart.DataArray?.ToList() ?? [];

			var softwareRelativePathList = softwareDataProcessingPart.RelativePathArray?.ToList() ?? [];
			var softwareRelativePathPartsList = softwareDataProcessingPart.RelativePathPartsArray?.ToList() ?? [];
			var softwareDataList = softwareDataProcessingPart.DataArray?.ToList() ?? [];

			var installationFilesRelativePathList = installationFilesDataProcessingPart.RelativePathArray?.ToList() ?? [];
			var installationFilesRelativePathPartsList = installationFilesDataProcessingPart.RelativePathPartsArray?.ToList() ?? [];
			var installationFilesDataList = installationFilesDataProcessingPart.DataArray?.ToList() ?? [];

			var dependenciesRelativePathList = dependenciesDataProcessingPart.RelativePathArray?.ToList() ?? [];
			var dependenciesRelativePathPartsList = dependenciesDataProcessingPart.RelativePathPartsArray?.ToList() ?? [];
			var dependenciesDataList = dependenciesDataProcessingPart.DataArray?.ToList() ?? [];

			// Icon paths stay arrays because they are only replaced in place, never grown.
			// UpdateSoftwareData reads the original part's paths but writes into these copies.
			var iconRelativePathArray = iconDataProcessingPart.RelativePathArray?.ToArray() ?? [];
			var iconRelativePathPartsArray = iconDataProcessingPart.RelativePathPartsArray?.ToArray() ?? [];
			var iconDataList = iconDataProcessingPart.IconsArray ?? [];

			// Paths and data are paired by index, so both arrays must have the same order. The
			// result is materialized before the loop, so software that AddDependencies appends
			// later is not itself treated as legacy software.
			var legacySoftwareDataList =
				softwareRelativePathList
				.Select((path, index) => path.Contains("Resources.LegacySoftware", StringComparison.InvariantCultureIgnoreCase)
					? softwareDataList[index]
					: null)
				.Where((data) => { return data is not null; })
				.ToList();

			// The registry is read once per run and the list is reused for every legacy entry.
			var registryList = await RegistryInfoHelpers.GetInstalledSoftwareRegistryInfoAsync(_SimpleComponentModelService.GetExportedValue<IRegistryServiceContract>(), new NullLogger<CombineLegacySoftwareDataProcessingStage>());

			var isDefaultLegacyInfo = false;
			foreach (var data in legacySoftwareDataList)
			{
				// Reset for each entry, so an entry that is updated only from its registry version
				// still gets its dependencies loaded.
				isDefaultLegacyInfo = false;

				// Legacy data is matched by major version alone. The first match wins, and the
				// result is null when the optional part was not found.
				var legacyData = parsedDataProcessingPart?.DataArray?.FirstOrDefault(i => i.MajorVersion == data.Software.MajorVersion);

				if (legacyData is not null)
				{
					await UpdateSoftwareData(softwareDataList, data, softwareRelativePathList, indexData, versionIndexRelativePathList, versionIndexRelativePathPartsList, versionIndexDataList, legacyData, installationFilesRelativePathList, installationFilesRelativePathPartsList, installationFilesDataList, dependenciesRelativePathList, dependenciesRelativePathPartsList, dependenciesDataList, errors, softwareRelativePathPartsList, iconDataProcessingPart, iconRelativePathArray, iconRelativePathPartsArray, isDefaultLegacyInfo);

					// After an update that used legacy data from the update source, this flag
					// stays true for the rest of this entry. A later call to UpdateSoftwareData
					// for the same entry then skips AddDependencies, so embedded dependency
					// resources are loaded only once per entry.
					isDefaultLegacyInfo = true;
				}

				var registryInstallationVersionAndLocation = RegistryInfoHelpers.GetRegistryInstallationVersionAndInstallationLocation(registryList, data.Software.MajorVersion, data.Software.InstallerDisplayName, data.Software.VersionInformationInRegistry, NullLogger.Instance);

				if (!string.IsNullOrWhiteSpace(registryInstallationVersionAndLocation?.InstalledVersion))
				{
					// A second update runs only when the installed version differs from the legacy
					// one. For example, legacy "3.2.1" with registry "3.2.0" lists both versions
					// in the version index and creates a separate installation-files and
					// dependencies entry for "3.2.0".
					if (legacyData == null || !legacyData.Version.Equals(registryInstallationVersionAndLocation.InstalledVersion, StringComparison.InvariantCultureIgnoreCase))
					{
						legacyData = new(data.Software.MajorVersion, registryInstallationVersionAndLocation.InstalledVersion, string.Empty, null, string.Empty, null);

						await UpdateSoftwareData(softwareDataList, data, softwareRelativePathList, indexData, versionIndexRelativePathList, versionIndexRelativePathPartsList, versionIndexDataList, legacyData, installationFilesRelativePathList, installationFilesRelativePathPartsList, installationFilesDataList, dependenciesRelativePathList, dependenciesRelativePathPartsList, dependenciesDataList, errors, softwareRelativePathPartsList, iconDataProcessingPart, iconRelativePathArray, iconRelativePathPartsArray, isDefaultLegacyInfo);
					}
				}
			}

			// All consumed parts are dropped, including the parsed legacy part, and replaced by
			// parts rebuilt from the edited lists. Parts of other types pass through untouched.
			var partList = parts
				.Except([parsedDataProcessingPart, softwareDataProcessingPart, versionIndexDataProcessingPart, dependenciesDataProcessingPart, installationFilesDataProcessingPart, iconDataProcessingPart, softwareIndexProcessingPart])
				.Concat([new SoftwareIndexDataProcessingPart(softwareIndexProcessingPart.RelativePath, indexData), new SoftwareDataProcessingPart(softwareRelativePathList, softwareRelativePathPartsList, softwareDataList), new IconDataProcessingPart(iconRelativePathArray, iconRelativePathPartsArray, iconDataList), new VersionIndexDataProcessingPart(versionIndexRelativePathList, versionIndexRelativePathPartsList, versionIndexDataList), new DependenciesDataProcessingPart(dependenciesRelativePathList, dependenciesRelativePathPartsList, dependenciesDataList), new InstallationFilesDataProcessingPart(installationFilesRelativePathList, installationFilesRelativePathPartsList, installationFilesDataList)])
				.ToList();

			// Errors collected from dependency mapping do not fault the stage; they only change
			// the final status.
			InternalStatus = errors.Count > 0 ? DataProcessingStatus.ExternalDataProcessingErrorsOccurred : DataProcessingStatus.Succeeded;

			return (settings, partList, errors.ToArray());
		}

		/// <summary>
		/// Loads every dependency that is not yet known from embedded resources and adds it to the
		/// software, index and version-index lists. When a dependency's preferred version is new,
		/// it also adds that version's installation-files and dependencies data. Dependencies of
		/// the loaded dependencies are not followed further.
		/// </summary>
		internal async Task AddDependencies(
			ICollection<DependenciesDataDependency> dependencies,
			ICollection<SoftwareData> softwareDataList,
			SoftwareIndexData indexData,
			ICollection<string> softwareRelativePathList,
			ICollection<(string, string, string)> softwareRelativePathPartsList,
			List<string> versionIndexRelativePathList,
			ICollection<(string, string, string)> versionIndexRelativePathPartsList,
			List<VersionIndexData> versionIndexDataList,
			SoftwareData data,
			ICollection<InstallationFilesData> installationFilesDataList,
			ICollection<(string, string, string)> installationFilesRelativePathPartsList,
			ICollection<string> installationFilesRelativePathList,
			ICollection<DependenciesData> dependenciesDataList,
			ICollection<(string, string, string)> dependenciesRelativePathPartsList,
			ICollection<string> dependenciesRelativePathList)
		{
			if (dependencies is not null and { Count: > 0 })
			{
				foreach (var dependency in dependencies)
				{
					// The major version is the first dot-separated segment of the preferred
					// version, for example "5.1.0" gives "5". For colin dependencies two segments
					// are kept, so "3.2.1" gives "3.2"; this expects at least two segments.
					var majorVersion = dependency.PreferredVersion.Split('.')[0];

					if (dependency.Name.Contains(_COLIN_SOFTWARE_NAME, StringComparison.InvariantCultureIgnoreCase))
					{
						var versions = dependency.PreferredVersion.Split('.');

						majorVersion = versions[0] + "." + versions[1];
					}

					var dependencyName = dependency.Name;

					if (dependencyName.Equals(_T_SCAN_SOFTWARE_NAME, StringComparison.InvariantCultureIgnoreCase))
					{
						dependencyName = _T_SCAN_SOFTWARE_FOLDER_NAME;
					}

					// Software is loaded only when no entry has the exact dependency name and
					// major version, so each name and major version pair is added once per run.
					if (!softwareDataList.Where((soft) => { return soft is not null && soft.Software.Name == dependency.Name && soft.Software.MajorVersion == majorVersion; }).Any())
					{
						var stage = _SimpleComponentModelService.GetExportedValue<ISoftwareDataProcessingStage>();

						// The nested stage reads from embedded resources and skips acquisition,
						// using this stage's resource path as its base path.
						await stage.SetupAsync([new EmbeddedResourceBasePathDataProcessingSetting($"{_RESOURCES_DEPENDENCIES_NAME}.{dependencyName}.{_RESOURCES_VERSION_NAME}"), new RelativePathStageTypeDataProcessingSetting(typeof(IEmbeddedResourceRelativePathDataProcessingStage)), new AcquireStageTypeDataProcessingSetting(typeof(INoAcquireDataProcessingStage)), new StreamProviderStageTypeDataProcessingSetting(typeof(IEmbeddedResourceStreamProviderDataProcessingStage))]).ConfigureAwait(false);

						await stage.TransformAsync().ConfigureAwait(false);

						var softwareDataProcessingPart = stage.OutputParts.OfType<ISoftwareDataProcessingPart>().FirstOrDefault();

						await
						stage.DisposeAsync().ConfigureAwait(false);

						// The index file name joins the name and major version, for example
						// "gigedriver_5.json".
						var indexRelativePath = $"{dependency.Name}_{majorVersion}.json";

						indexData.Index.Add(new SoftwareIndexDataIndex { FileName = indexRelativePath });
						// Only the first element of the loaded part is used. A null is added when
						// the nested stage produced no software part, which keeps the path and
						// data lists aligned.
						softwareDataList.Add(softwareDataProcessingPart?.DataArray[0]);
						softwareRelativePathList.Add(indexRelativePath);
						softwareRelativePathPartsList.Add((dependency.Name, majorVersion, string.Empty));

						// Passing no version creates an empty version index for this name and
						// major version, so the lookup below finds it.
						AddNewVersion(versionIndexRelativePathList, versionIndexRelativePathPartsList, versionIndexDataList, dependency.Name, majorVersion, null);
					}

					// On no match FirstOrDefault yields a tuple with all three items null, which
					// the check below treats as "not found".
					var relativePathPartsTuple = versionIndexRelativePathPartsList
						.FirstOrDefault(i => i.Item1 == dependency.Name && i.Item2 == majorVersion);

					if (relativePathPartsTuple is not { Item1: null, Item2: null, Item3: null })
					{
						// The tuple is located by value equality, giving the position shared with
						// versionIndexDataList.
						var index = Array.IndexOf(versionIndexRelativePathPartsList.ToArray(), relativePathPartsTuple);

						// Further data is loaded only for a preferred version not yet listed, so a
						// version shared by several legacy entries is fetched only once.
						if (versionIndexDataList[index].Index.All(v => v.Version != dependency.PreferredVersion))
						{
							versionIndexDataList[index].Index.Add(new() { Version = dependency.PreferredVersion });

							var installationsFileStage = _SimpleComponentModelService.GetExportedValue<IFileInstallationFilesDataProcessingStage>();

							// The resource folder is chosen by the major version of the software
							// that declared the dependency, not the dependency's own major
							// version. The stored paths below, however, use the dependency's major
							// version.
							await installationsFileStage.SetupAsync([new EmbeddedResourceBasePathDataProcessingSetting($"{_RESOURCES_DEPENDENCIES_NAME}.{dependencyName}._{data.Software.MajorVersion}.{"installation-files.json"}"), new RelativePathStageTypeDataProcessingSetting(typeof(IEmbeddedResourceRelativePathDataProcessingStage)), new AcquireStageTypeDataProcessingSetting(typeof(INoAcquireDataProcessingStage)), new StreamProviderStageTypeDataProcessingSetting(typeof(IEmbeddedResourceStreamProviderDataProcessingStage))]).ConfigureAwait(false);

							await installationsFileStage.TransformAsync().ConfigureAwait(false);

							// Results are appended only when the nested stage ran to completion.
							// The stage is disposed either way.
							if (installationsFileStage.Status == DataProcessingStatus.RanToCompletion)
							{
								var installationFilesDataProcessingPart = installationsFileStage.OutputParts.OfType<IInstallationFilesDataProcessingPart>().FirstOrDefault();

								installationFilesDataList.Add(installationFilesDataProcessingPart?.DataArray[0]);
								installationFilesRelativePathPartsList.Add((dependency.Name, majorVersion, dependency.PreferredVersion));
								installationFilesRelativePathList.Add(Path.Combine(dependency.Name, majorVersion, dependency.PreferredVersion, "installation-files.json"));
							}

							await
							installationsFileStage.DisposeAsync().ConfigureAwait(false);

							var dependenciesStage = _SimpleComponentModelService.GetExportedValue<IDependenciesDataProcessingStage>();

							await dependenciesStage.SetupAsync([new EmbeddedResourceBasePathDataProcessingSetting($"{_RESOURCES_DEPENDENCIES_NAME}.{dependencyName}._{data.Software.MajorVersion}.{"dependencies.json"}"), new RelativePathStageTypeDataProcessingSetting(typeof(IEmbeddedResourceRelativePathDataProcessingStage)), new AcquireStageTypeDataProcessingSetting(typeof(INoAcquireDataProcessingStage)), new StreamProviderStageTypeDataProcessingSetting(typeof(IEmbeddedResourceStreamProviderDataProcessingStage))]).ConfigureAwait(false);

							await dependenciesStage.TransformAsync().ConfigureAwait(false);

							if (dependenciesStage.Status == DataProcessingStatus.RanToCompletion)
							{
								var dependenciesDataProcessingPart = dependenciesStage.OutputParts.OfType<IDependenciesDataProcessingPart>().FirstOrDefault();

								dependenciesDataList.Add(dependenciesDataProcessingPart?.DataArray[0]);
								dependenciesRelativePathPartsList.Add((dependency.Name, majorVersion, dependency.PreferredVersion));
								dependenciesRelativePathList.Add(Path.Combine(dependency.Name, majorVersion, dependency.PreferredVersion, "dependencies.json"));
							}

							await
							dependenciesStage.DisposeAsync().ConfigureAwait(false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds a version to the version index of a name and major version, creating the index, its
		/// path and its path parts when they are absent. All three lists are parallel and are
		/// extended together.
		/// </summary>
		internal static void AddNewVersion(
			List<string> versionIndexRelativePathList,
			ICollection<(string, string, string)> versionIndexRelativePathPartsList,
			List<VersionIndexData> versionIndexDataList,
			string name,
			string majorVersion,
			string version)
		{
			// Blank identifiers or missing lists make this a silent no-op.
			if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(majorVersion) || versionIndexRelativePathList is null || versionIndexRelativePathPartsList is null || versionIndexDataList is null)
			{
				return;
			}

			// The key is the combined path, for example name "colin3d" and major version "3.2"
			// give colin3d, 3.2, version-index.json joined with the platform separator.
			var relativePath = Path.Combine(name, majorVersion, "version-index.json");

			var index = versionIndexRelativePathList.IndexOf(relativePath);

			if (index == -1)
			{
				versionIndexRelativePathList.Add(relativePath);

				versionIndexRelativePathPartsList.Add((name, majorVersion, string.Empty));

				VersionIndexData data;

				versionIndexDataList.Add(data = new()
				{
					FileVersion = "1.0",
					Schema = "http://schemas.example:84/docs/API/JsonSchema/Client/schemas/version-index_schema.json",
					Index = !string.IsNullOrEmpty(version) ? [new() { Version = version }] : []
				});
			}
			else
			{
				// An existing index gets the version appended without a duplicate check; the
				// callers check for duplicates before calling.
				versionIndexDataList[index].Index.Add(new() { Version = version });
			}
		}

		/// <summary>
		/// Keeps only the last two dot-separated segments of an embedded resource name, so
		/// "Res.LegacySoftware.tool_2.json" becomes "tool_2.json". A name without a dot is returned
		/// as it is, and null stays null.
		/// </summary>
		internal static string GetResourceFileName(string? file)
		{
			if(file is null)
			{
				return null;
			}

			var fileNameArray = file.Split('.');
			return fileNameArray.Length < 2 ? file : string.Concat(fileNameArray[^2], '.', fileNameArray[^1]);
		}

		/// <summary>
		/// Rewrites the installation-files entry for a software major version so it lists the
		/// legacy files and installer, and moves its path under name, major version and legacy
		/// version.
		/// </summary>
		internal static void UpdateInstallationFiles(
			List<string> relativePathList,
			List<(string, string, string)> relativePathPartsList,
			List<InstallationFilesData> dataArray,
			SoftwareDataSoftware software,
			ILegacyInfoParsedDataProcessingPart.LegacyData legacyData)
		{
			if (string.IsNullOrWhiteSpace(software?.Name) || string.IsNullOrWhiteSpace(software.MajorVersion) || string.IsNullOrWhiteSpace(legacyData.Version) || relativePathList is null || relativePathPartsList is null || dataArray is null)
			{
				return;
			}

			// The first choice is an entry that still has its embedded legacy resource path and
			// whose file name, without extension, ends with the major version.
			var index = relativePathList.FindIndex((path) => { return path.Contains("Resources.LegacySoftware", StringComparison.InvariantCultureIgnoreCase) && Path.GetFileNameWithoutExtension(path).EndsWith(software.MajorVersion, StringComparison.InvariantCulture); });

			// Every legacy file is marked as legacy software. When legacyData has no files, the
			// entry's file list is replaced with an empty list.
			var files = legacyData.InstallationFiles?.Count > 0 ? new ListData<InstallationFilesDataFiles>(legacyData.InstallationFiles.Select(file => new InstallationFilesDataFiles() { Hash = file.Hash, Name = file.FileName, IsLegacyThirdPartyDriver = file.IsLegacyThirdPartyDriver, IsLegacySoftware = true }).ToList()) : new ListData<InstallationFilesDataFiles>();

			if (index == -1)
			{
				// If an earlier call already rewrote the legacy entry, its resource path no longer
				// matches. In that case an entry with the same name and major version is copied,
				// and that copy receives the new version. With no such entry nothing changes.
				var newIndex = relativePathPartsList.FindIndex((parts) => { return string.Equals(parts.Item1, software.Name, StringComparison.InvariantCulture) && string.Equals(parts.Item2, software.MajorVersion, StringComparison.InvariantCulture); });

				if (newIndex == -1)
				{
					return;
				}

				index = relativePathList.Count;

				relativePathList.Add(relativePathList[newIndex]);
				relativePathPartsList.Add(relativePathPartsList[newIndex]);

				dataArray.Add(new InstallationFilesData(dataArray[newIndex]));
			}

			dataArray[index].InstallationFiles.Files = files;
			dataArray[index].InstallationFiles.Installer = legacyData.InstallationFile;

			// The path parts are value tuples, so the list returns a copy; the copy is changed and
			// written back.
			var pathPartsTmpArray = relativePathPartsList[index];

			pathPartsTmpArray.Item3 = legacyData.Version;
			pathPartsTmpArray.Item1 = software.Name;
			pathPartsTmpArray.Item2 = software.MajorVersion;

			relativePathPartsList[index] = pathPartsTmpArray;
			relativePathList[index] = Path.Combine(software.Name, software.MajorVersion, legacyData.Version, "installation-files.json");
		}

		/// <summary>
		/// Rewrites the dependencies entry for a software major version, mapping each of its
		/// dependencies to the legacy name and versions. It returns that dependency list, which
		/// UpdateSoftwareData passes to AddDependencies. On a failed guard or no matching entry it
		/// returns an empty list.
		/// </summary>
		internal ListData<DependenciesDataDependency> UpdateDependencies(
			List<string> relativePathList,
			List<(string, string, string)> relativePathPartsList,
			List<DependenciesData> dataArray,
			SoftwareDataSoftware software,
			ICollection<ILocalizationData> errors,
			ILegacyInfoParsedDataProcessingPart.LegacyData legacyData)
		{
			if (string.IsNullOrWhiteSpace(software?.Name) || string.IsNullOrWhiteSpace(software.MajorVersion) || string.IsNullOrWhiteSpace(legacyData.Version) || relativePathList is null || relativePathPartsList is null || dataArray is null)
			{
				return [];
			}

			// Locates the entry the same way as UpdateInstallationFiles: first an embedded legacy
			// path, then a copy of an entry already moved to this name and major version.
			var index = relativePathList.FindIndex((path) => { return path.Contains("Resources.LegacySoftware", StringComparison.InvariantCultureIgnoreCase) && Path.GetFileNameWithoutExtension(path).EndsWith(software.MajorVersion, StringComparison.InvariantCulture); });

			if (index == -1)
			{
				var newIndex = relativePathPartsList.FindIndex((parts) => { return string.Equals(parts.Item1, software.Name, StringComparison.InvariantCulture) && string.Equals(parts.Item2, software.MajorVersion, StringComparison.InvariantCulture); });

				if (newIndex == -1)
				{
					return [];
				}

				index = relativePathList.Count;

				relativePathList.Add(relativePathList[newIndex]);
				relativePathPartsList.Add(relativePathPartsList[newIndex]);

				dataArray.Add(new DependenciesData(dataArray[newIndex]));
			}
			
			var dependentFromArray = dataArray[index].Dependencies.DependentFrom;

			// When the legacy data carries no dependencies, the entries stay as they are but the
			// path is still moved to the legacy version.
			if (legacyData.Dependencies is not null)
			{
				foreach (var dependency in dependentFromArray)
				{
					// The match is a substring test in one direction: the mapped ZqsName must
					// contain the dependency's current name, ignoring case. A missing match yields
					// the default pair of nulls.
					var mapping = _DependencyNameMappings.FirstOrDefault(m => m.ZqsName.Contains(dependency.Name, StringComparison.OrdinalIgnoreCase));

					if (mapping.ZqsName is null && mapping.DorverioName is null)
					{
						errors.Add(new StringLocalizationData("Dependency name '{0}' for software '{1} {2}' (coming from default config file in project resources) not found in legacy software map", () => dependency.Name, () => software.Name, () => software.MajorVersion));
						continue;
					}

					var dependencyTmp = legacyData.Dependencies.FirstOrDefault(i => i.Item1.Contains(mapping.DorverioName, StringComparison.OrdinalIgnoreCase));

					// A missing legacy dependency is only logged, not reported as an error, and
					// the dependency keeps its current values.
					if (dependencyTmp is { Item1: null, Item2: null, Item3: null })
					{
						_Logger.LogWarning("Dependency name '{dependencyName}' for software '{softwareName} {softwareMajorVersion}' (parsed from legacy software index file) not found in legacy software map", () => dependency.Name, () => software.Name, () => software.MajorVersion);
						continue;
					}

					// Item2 is used as the version range and Item3 as the preferred version, so
					// both must be present.
					if (string.IsNullOrEmpty(dependencyTmp.Item2) || string.IsNullOrEmpty(dependencyTmp.Item3))
					{
						errors.Add(new StringLocalizationData("\"Missing or compromised version range data in default config file of '{0}' for software '{1} {2}", () => dependency.Name, () => software.Name, () => software.MajorVersion));
						continue;
					}

					dependency.Name = mapping.ZqsName;
					// An existing range that contains a comma is kept. Otherwise the range becomes
					// the single legacy range value.
					if (!dependency.VersionRange.Any((v) => { return v.Contains(','); }))
					{
						dependency.VersionRange = [dependencyTmp.Item2];
					}
					dependency.PreferredVersion = dependencyTmp.Item3;
				}
			}

			dataArray[index].Dependencies.DependentFrom = dependentFromArray;

			var pathPartsTmpArray = relativePathPartsList[index];

			pathPartsTmpArray.Item3 = legacyData.Version;
			pathPartsTmpArray.Item1 = software.Name;
			pathPartsTmpArray.Item2 = software.MajorVersion;

			relativePathPartsList[index] = pathPartsTmpArray;
			relativePathList[index] = Path.Combine(software.Name, software.MajorVersion, legacyData.Version, "dependencies.json");

			return dependentFromArray;
		}

		/// <summary>
		/// Applies one legacy version to one software entry: shortens its path, registers it in the
		/// software index, records the version, then updates installation files, dependencies and
		/// icons. isDefaultLegacyInfo skips AddDependencies when this entry was already updated
		/// once in this run.
		/// </summary>
		private async Task UpdateSoftwareData(
			List<SoftwareData> softwareDataList,
			SoftwareData data,
			List<string> softwareRelativePathList,
			SoftwareIndexData indexData,
			List<string> versionIndexRelativePathList,
			List<(string, string, string)> versionIndexRelativePathPartsList,
			List<VersionIndexData> versionIndexDataList,
			ILegacyInfoParsedDataProcessingPart.LegacyData legacyData,
			List<string> installationFilesRelativePathList,
			List<(string, string, string)> installationFilesRelativePathPartsList,
			List<InstallationFilesData> installationFilesDataList,
			List<string> dependenciesRelativePathList,
			List<(string, string, string)> dependenciesRelativePathPartsList,
			List<DependenciesData> dependenciesDataList,
			List<ILocalizationData> errors,
			List<(string, string, string)> softwareRelativePathPartsList,
			IIconDataProcessingPart iconDataProcessingPart,
			string[] iconRelativePathArray,
			(string, string, string)[] iconRelativePathPartsArray,
			bool isDefaultLegacyInfo)
		{
			// The entry's position ties it to its relative path in the parallel software lists.
			var index = Array.IndexOf(softwareDataList.ToArray(), data);

			var fileName = GetResourceFileName(softwareRelativePathList[index]);

			softwareRelativePathList[index] = fileName;

			// The index is checked case-insensitively, so a repeated update of the same entry does
			// not add its file twice.
			if (!indexData.Index.Any((dataIndex) => { return dataIndex.FileName.Equals(fileName, StringComparison.InvariantCultureIgnoreCase); }))
			{
				indexData.Index.Add(new SoftwareIndexDataIndex { FileName = fileName });
			}

			AddNewVersion(versionIndexRelativePathList, versionIndexRelativePathPartsList, versionIndexDataList, data.Software.Name, data.Software.MajorVersion, legacyData.Version);

			UpdateInstallationFiles(installationFilesRelativePathList, installationFilesRelativePathPartsList, installationFilesDataList, data.Software, legacyData);

			var dependencies = UpdateDependencies(dependenciesRelativePathList, dependenciesRelativePathPartsList, dependenciesDataList, data.Software, errors, legacyData);

			if (!isDefaultLegacyInfo)
			{
				await AddDependencies(dependencies, softwareDataList, indexData, softwareRelativePathList, softwareRelativePathPartsList, versionIndexRelativePathList, versionIndexRelativePathPartsList, versionIndexDataList, data, installationFilesDataList, installationFilesRelativePathPartsList, installationFilesRelativePathList, dependenciesDataList, dependenciesRelativePathPartsList, dependenciesRelativePathList).ConfigureAwait(false);
			}

			// Paths are read from the part's original array, but IndexOf searches the working
			// copy. Icons already rewritten by an earlier update are no longer found there and are
			// skipped.
			var legacyIconRelativePaths = iconDataProcessingPart.RelativePathArray?.Where((path) => { return path.Contains("Resources.LegacySoftware", StringComparison.InvariantCultureIgnoreCase) && path.Contains(data.Software.MajorVersion, StringComparison.InvariantCulture); }).ToList();

			if (legacyIconRelativePaths?.Count > 0)
			{
				foreach (var file in legacyIconRelativePaths)
				{
					var iconIndex = Array.IndexOf(iconRelativePathArray, file);

					if (iconIndex > -1)
					{
						// For example, an icon resource path becomes name, major version and the
						// short file name from GetResourceFileName.
						iconRelativePathArray[iconIndex] = Path.Combine(data.Software.Name, data.Software.MajorVersion, GetResourceFileName(file));
						iconRelativePathPartsArray[iconIndex] = (data.Software.Name, data.Software.MajorVersion, string.Empty);
					}
				}
			}
		}

		#endregion

		#region private fields

		/// <summary>
		/// Used to resolve the registry service and the nested processing stages each time they are
		/// needed.
		/// </summary>
		private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

		private readonly Logger<CombineLegacySoftwareDataProcessingStage> _Logger;

		#endregion
	}
}
