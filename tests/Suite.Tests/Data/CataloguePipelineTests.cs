/*
 * Runs the SuiteData pipeline over a temporary catalogue folder that each test writes, then checks
 * the parts each stage produces. The MEF container takes the SuiteData assembly without its parts
 * for the no-acquire and local-stream-provider contracts. In their place it adds two nested
 * stages: one passes settings and parts through, and the other opens files from the folder. The
 * constructor publishes the folder path, a null logger factory and a ContainerService over the
 * container itself; Dispose removes the container and the folder. RunAsync sets up and transforms
 * the root stage, while the last tests call a data service, the combine stage and the legacy index
 * parser directly.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Xunit;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Data;
using Zenlelio.WELVIREL.Suite.Data.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Suite.Tests.Data;

/// <summary>
/// The catalogue pipeline (root stage from the MEF container of SuiteData) on a catalogue folder the
/// test writes: software index, software, version index, dependencies and installation files.
/// </summary>
public sealed class CataloguePipelineTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own empty folder.
    /// </summary>
    private readonly string _Directory = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Removing SuiteData's exporters of the two contracts leaves the nested stages as their only
    /// exporters, which ContainerService's Single() lookup requires.
    /// </summary>
    private readonly CompositionContainer _Container = new(new AggregateCatalog(
        new FilteredCatalog(new AssemblyCatalog(typeof(IRootDataProcessingStage).Assembly), part => !part.ExportDefinitions.Any(export =>
            export.ContractName == AttributedModelServices.GetContractName(typeof(INoAcquireDataProcessingStage)) || export.ContractName == AttributedModelServices.GetContractName(typeof(ILocalStreamProviderDataProcessingStage)))),
        new TypeCatalog(typeof(PassThroughAcquireStage), typeof(FolderStreamProviderStage))));

    public CataloguePipelineTests()
    {
        // FolderStreamProviderStage's constructor imports this string under the FOLDER contract
        // name; without it that stage cannot be composed.
        _Container.ComposeExportedValue(FolderStreamProviderStage.FOLDER, _Directory);
        _Container.ComposeExportedValue<ILoggerFactory>(NullLoggerFactory.Instance);
        // The wrapper gives the pipeline the program's container contract over this same
        // container, so stages named by type in the settings are resolved here.
        _Container.ComposeExportedValue<ISimpleComponentModelServiceContract>(new ContainerService(_Container));
    }

    public void Dispose()
    {
        // Disposes the container, then deletes the folder recursively with everything the tests
        // wrote.
        _Container.Dispose();
        Directory.Delete(_Directory, true);
    }

    private void Write(string relativePath, string content)
    {
        var path = Path.Combine(_Directory, relativePath);
        // Missing parent folders are created first, so nested paths such as
        // Foo/2/2.1/dependencies.json can be written in any order; an existing file is
        // overwritten.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
    }

    /// <summary>
    /// Lays out a catalogue: the given software index at the root, and under Foo its software file,
    /// a version index listing 2.1 for major version 2, and that version's dependencies and
    /// installation files. Only the index varies between tests.
    /// </summary>
    private void WriteCatalogue(string softwareIndex)
    {
        Write("software-index.json", softwareIndex);
        Write("Foo/software.json", """{ "software": { "name": "Foo", "majorVersion": "2", "type": "Application", "displayName": { "en": "Foo" } } }""");
        Write("Foo/2/version-index.json", """{ "index": [ { "version": "2.1" } ] }""");
        Write("Foo/2/2.1/dependencies.json", """{ "dependencies": { "releaseState": "Final" } }""");
        Write("Foo/2/2.1/installation-files.json", """{ "installationFiles": { "installer": "setup.exe", "files": [ { "name": "setup.exe", "hash": "00" } ] } }""");
    }

    private async Task<IDataProcessingStage> RunAsync()
    {
        // A new root stage comes from the container on each run.
        var root = _Container.GetExportedValue<IRootDataProcessingStage>();
        // The settings pick the two nested stages by type, no release notes stage, the folder as
        // base path, and the program's own relative path provider.
        await root.SetupAsync(
        [
            new AcquireStageTypeDataProcessingSetting(typeof(PassThroughAcquireStage)),
            new BasePathDataProcessingSetting(_Directory),
            new RelativePathProviderDataProcessingSetting(new UpdateSourceRelativePathProvider()),
            new StreamProviderStageTypeDataProcessingSetting(typeof(FolderStreamProviderStage)),
            new ReleaseNotesStageTypeDataProcessingSetting(typeof(INoReleaseNotesDataProcessingStage)),
        ]);
        // A failing stage does not throw here; callers read the outcome from Status and Errors.
        await root.TransformAsync();
        return root;
    }

    [Fact]
    public async Task CatalogueFolderGivesSoftwareVersionDependenciesAndInstallationFiles()
    {
        // The index names Foo/software.json, the one software file WriteCatalogue writes.
        WriteCatalogue("""{ "index": [ { "fileName": "Foo/software.json" } ] }""");

        var root = await RunAsync();

        Assert.Equal(DataProcessingStatus.RanToCompletion, root.Status);
        // Each kind of output part holds a data array; Single demands exactly one part of each
        // kind and one entry in it.
        var software = Assert.Single(root.OutputParts.OfType<ISoftwareDataProcessingPart>().Single().DataArray);
        Assert.Equal(("Foo", "2"), (software.Software.Name, software.Software.MajorVersion));
        Assert.Equal("2.1", root.OutputParts.OfType<IVersionIndexDataProcessingPart>().Single().DataArray.Single().Index.Single().Version);
        // The file spells the state Final, and the comparison ignores case.
        Assert.Equal("final", root.OutputParts.OfType<IDependenciesDataProcessingPart>().Single().DataArray.Single().Dependencies.ReleaseState, ignoreCase: true);
        Assert.Equal("setup.exe", root.OutputParts.OfType<IInstallationFilesDataProcessingPart>().Single().DataArray.Single().InstallationFiles.Installer);
    }

    [Fact]
    public async Task MalformedSoftwareIndexStopsThePipelineWithTheParseError()
    {
        // The index opens an array and never closes it, so it cannot be parsed.
        WriteCatalogue("""{ "index": [ """);

        var root = await RunAsync();

        Assert.NotEqual(DataProcessingStatus.RanToCompletion, root.Status);
        // Exactly one error is expected, and its localized text names the file that failed to
        // parse.
        Assert.Equal("Can not parse software-index.json", ResourcesLocalization.Localize(Assert.Single(root.Errors)));
    }

    [Fact]
    public async Task InstalledFolderWhoseReleaseNotesAreAllWebLinksGivesItsSoftware()
    {
        // No software index this time: the installed folder holds Foo.json at its root, and
        // Foo/2/dependencies.json gives release notes only as a web URL.
        Write("Foo.json", """{ "software": { "name": "Foo", "majorVersion": "2", "type": "Application", "displayName": { "en": "Foo" }, "installerDisplayName": "Foo" } }""");
        Write("Foo/2/dependencies.json", """{ "dependencies": { "releaseNotes": { "url": { "en": "https://example.com/notes" } } } }""");
        var directoryService = Substitute.For<IDirectoryServiceContract>();
        directoryService.Exists(_Directory).Returns(true);
        // Directory.GetFiles without a search option looks at the top level only, so Foo.json is
        // returned and Foo/2/dependencies.json is not.
        directoryService.GetFiles(_Directory, "*.json", true, false, false).Returns(Directory.GetFiles(_Directory, "*.json"));
        // Exports composed after construction are still visible to later lookups in the container.
        _Container.ComposeExportedValue(directoryService);
        _Container.ComposeExportedValue(Substitute.For<IRegistryServiceContract>());
        var environmentService = Substitute.For<IEnvironmentServiceContract>();
        // The installed software directory points at this test's folder.
        environmentService.InstalledSoftwareDirectory.Returns(_Directory);

        var parts = await SoftwareDataService.GetInstalledSoftwareDataPartsAsync(environmentService, _Container.GetExportedValue<ISimpleComponentModelServiceContract>());
        // The dictionary stands for one registry entry. The files carry only major version 2, so
        // the version 2.1 that is checked can come only from this entry's display version.
        var data = await SoftwareDataService.PartsToDataAsync(parts, true, false,
            [new Dictionary<string, string> { [RegistryKeys.DISPLAY_NAME_KEY] = "Foo", [RegistryKeys.DISPLAY_VERSION_KEY] = "2.1" }], NullLogger.Instance);

        Assert.NotNull(data);
        var software = Assert.Single(data.SoftwareDictionary.Values);
        Assert.Equal(("Foo", "2.1"), (software.Software.Software.Name, software.VersionIndex.Version));
    }

    [Fact]
    public async Task LegacySoftwareWithUpdateSourceDataAddsTheDependenciesOfEveryEntry()
    {
        _Container.ComposeExportedValue(Substitute.For<IRegistryServiceContract>());
        // Prefix of the embedded resource names that the parts below carry as their file names.
        const string resources = "Zenlelio.WELVIREL.Suite.Data.Resources.LegacySoftware.";
        SoftwareData Software(string majorVersion) => new() { Software = new() { Name = "Inspect", MajorVersion = majorVersion } };
        DependenciesData DependentFrom(string name) => new() { Dependencies = new() { DependentFrom = [new() { Name = name, VersionRange = [] }] } };
        // Builds legacy data for a major version, for example "7", with version "7.1" and one
        // dependency whose two version slots hold 2.0 and 2.1, as the parser fills them from
        // MinimalVersion and CurrentVersion.
        ILegacyInfoParsedDataProcessingPart.LegacyData Legacy(string majorVersion, string dependency) => new(majorVersion, majorVersion + ".1", string.Empty, [], string.Empty, [(dependency, "2.0", "2.1")]);
        var stage = _Container.GetExportedValue<ICombineLegacySoftwareDataProcessingStage>();
        await stage.SetupAsync(CancellationToken.None);

        // In each part, the file name list, the default entries and the data list line up by
        // index.
        await stage.TransformAsync(
        [
            new LegacyInfoParsedDataProcessingPart([], [], [Legacy("7", "gigedriver"), Legacy("8", "gomsynchronizationservice")]),
            new SoftwareIndexDataProcessingPart(string.Empty, new SoftwareIndexData { Index = [] }),
            new SoftwareDataProcessingPart([resources + "index.Inspect_7.json", resources + "index.Inspect_8.json"], [default, default], [Software("7"), Software("8")]),
            new VersionIndexDataProcessingPart([], [], []),
            new DependenciesDataProcessingPart([resources + "dependencies.Inspect_7.json", resources + "dependencies.Inspect_8.json"], [default, default], [DependentFrom("InstallGigE"), DependentFrom("ConnectedQualityToolsInstaller")]),
            new InstallationFilesDataProcessingPart([], [], []),
            new IconDataProcessingPart([], [], []),
        ]);

        // The input index part is empty, so every entry read here was added by the stage.
        var index = stage.OutputParts.OfType<ISoftwareIndexDataProcessingPart>().Single().Data.Index.Select(entry => entry.FileName);
        // Each software entry is followed by an entry for the installer its dependencies name, in
        // the order of the parts' entries: Inspect 7, its GigE installer, then Inspect 8 and its
        // installer.
        Assert.Equal(["Inspect_7.json", "InstallGigE_2.json", "Inspect_8.json", "ConnectedQualityToolsInstaller_2.json"], index);
    }

    [Fact]
    public void LegacyIndexFileWithSpacedEqualsSignsAndQuotedValuesGivesItsValues()
    {
        // Sections with spaces around each equals sign and quoted values; the parser must strip
        // both.
        var content = string.Join(Environment.NewLine,
            "[Update]", "Version = \"DALNETRO_Suite_8.0_202510311418\"", "VersionString = \"8.0\"", "Revision = \"62549\"", "ReleaseNotesURL = \"gomsuite/8.0/changelog_000.htm\"", "",
            "[3rdparty]", "gigedriver = \"GigE\"", "",
            "[SHA256SUM]", "Setup.exe = \"ab12\"", "GigE_Driver.exe = \"cd34\"", "",
            "[MinimalVersion]", "runtime = \"8.0.14\"", "[CurrentVersion]", "runtime = \"8.0.20\"");

        var data = new LegacyIndexInfoParser(NullLoggerFactory.Instance).Parse(content)!;

        // The expected version is 8.0.0 followed by the digits after the last underscore of
        // Version and then the Revision value.
        Assert.Equal(("8.0", "8.0.0.202510311418.62549", "gomsuite/8.0/changelog_000.htm"), (data.MajorVersion, data.Version, data.ReleaseNotesPath));
        // Each SHA256SUM line becomes a file with its hash. The 3rdparty section names GigE, and
        // the flag is expected to be true only for GigE_Driver.exe.
        Assert.Equal([("Setup.exe", "ab12", false), ("GigE_Driver.exe", "cd34", true)], data.InstallationFiles);
        // The runtime entries of MinimalVersion and CurrentVersion join into one tuple, 8.0.14
        // then 8.0.20.
        Assert.Equal([("runtime", "8.0.14", "8.0.20")], data.Dependencies);
    }

    // The program's acquire and stream provider stages open files through IFileServiceContract,
    // which carries a WPF type; these two stand in for them on the test's folder, also under the
    // contracts of the program's own stages on local files.
    [Export(typeof(PassThroughAcquireStage))]
    [Export(typeof(INoAcquireDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class PassThroughAcquireStage : DataProcessingStage, INoAcquireDataProcessingStage
    {
        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
        {
            // Marks itself done and returns settings and parts exactly as received, with no
            // errors.
            InternalStatus = DataProcessingStatus.RanToCompletion;
            return Task.FromResult((settings, parts, (IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData>)[]));
        }
    }

    [Export(typeof(FolderStreamProviderStage))]
    [Export(typeof(ILocalStreamProviderDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [method: ImportingConstructor]
    internal sealed class FolderStreamProviderStage([Import(FolderStreamProviderStage.FOLDER)] string folder) : DataProcessingStage, ILocalStreamProviderDataProcessingStage, IFileStreamProvider
    {
        /// <summary>
        /// Contract name that ties the constructor's import to the folder string composed by the
        /// test constructor.
        /// </summary>
        public const string FOLDER = "CatalogueFolder";

        // The program builds relative paths with '\\', as on Windows.
        private string Native(string relativePath) => Path.Combine(folder, relativePath.Replace('\\', Path.DirectorySeparatorChar));

        /// <summary>
        /// The file is opened read-only whatever isReadOnly says, and the caller owns and disposes
        /// the stream.
        /// </summary>
        public Task<Stream> GetStreamAsync(string relativePath, bool isReadOnly) => Task.FromResult<Stream>(File.OpenRead(Native(relativePath)));

        /// <summary>
        /// Listing paths is not supported; only single files given by relative path are served.
        /// </summary>
        public Task<IEnumerable<string>> GetRelativePathsAsync() => throw new NotSupportedException();

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
        {
            // Exactly one relative-path part must arrive; Single throws otherwise.
            var part = parts.OfType<IRelativePathDataProcessingPart>().Single();
            // The providers line up with the paths, with null for an empty path or a missing file;
            // for example ["Foo\\software.json", ""] gives [this, null] when that file exists.
            var providers = part.RelativePathArray.Select(path => !string.IsNullOrEmpty(path) && File.Exists(Native(path)) ? this : null).ToArray();
            InternalStatus = DataProcessingStatus.RanToCompletion;
            // The relative-path part is replaced by a stream provider part carrying the same
            // arrays plus the providers, and the other parts keep their order.
            return Task.FromResult((settings,
                (IReadOnlyList<IDataProcessingPart>)[.. parts.Except([part]), new StreamProviderDataProcessingPart(part.RelativePathArray, part.RelativePathPartsArray, providers)],
                (IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData>)[]));
        }
    }

    /// <summary>The program's container contract over the test's MEF container.</summary>
    private sealed class ContainerService(CompositionContainer container) : ISimpleComponentModelServiceContract
    {
        public TContract GetExportedValue<TContract>() where TContract : class => container.GetExportedValue<TContract>();

        /// <summary>
        /// The contract name is taken from the type, and Single throws if two parts export it,
        /// which is why the catalogue is filtered.
        /// </summary>
        public TResult GetExportedValue<TResult>(Type contractType) where TResult : class =>
            (TResult)container.GetExports(contractType, null, AttributedModelServices.GetContractName(contractType)).Single().Value!;

        /// <summary>
        /// Every other member of the contract throws NotSupportedException instead of answering.
        /// </summary>
        public void ExportValue<TContract>(TContract value) where TContract : class => throw new NotSupportedException();
        public void ExportReplaceableValue<TContract>(TContract value) where TContract : class => throw new NotSupportedException();
        public ILazyBuilder<TContract> GetExportedValueLazyInitialize<TContract>() where TContract : class => throw new NotSupportedException();
        public IReadOnlyList<TContract> GetExportedValues<TContract>() where TContract : class => throw new NotSupportedException();
        public IReadOnlyList<TContract> TryGetExportedValues<TContract>() where TContract : class => throw new NotSupportedException();
        public TViewModelContract GetContractedViewModel<TViewModelContract>() where TViewModelContract : class => throw new NotSupportedException();
        public ILazyBuilder<TViewModelContract> GetContractedViewModelLazyInitialize<TViewModelContract>() where TViewModelContract : class => throw new NotSupportedException();
        public IReadOnlyList<TViewModelContract> GetContractedViewModels<TViewModelContract>(ushort startLevel = ushort.MinValue, ushort endLevel = ushort.MaxValue) where TViewModelContract : class => throw new NotSupportedException();
        public IReadOnlyList<TViewModelContract> GetContractedViewModelsWithException<TViewModelContract>(ushort startLevel = ushort.MinValue, ushort endLevel = ushort.MaxValue) where TViewModelContract : class => throw new NotSupportedException();
    }
}
