/*
 * Builds the combined legacy software data by chaining several inner data-processing stages, each
 * resolved from the component model service on every transform. Setup can capture four source
 * settings from the caller, and only when all four were captured does an extra stage parse legacy
 * info for the embedded software entries whose path contains the legacy resource name. Software,
 * installation, dependency and icon data are read from embedded resources through inner stages
 * configured with no acquisition step. The software stage must run first because its output feeds
 * the info stage. Every resulting part then goes to a combine stage whose status and output become
 * this stage's result, and each inner stage is disposed after its output has been taken.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// Exports a <see cref="ILegacySoftwareDataProcessingStage" />
/// </summary>
/// <seealso cref="DataProcessingStage" />
/// <seealso cref="ILegacySoftwareDataProcessingStage" />
[Export(typeof(ILegacySoftwareDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class LegacySoftwareDataProcessingStage : DataProcessingStage, ILegacySoftwareDataProcessingStage
{
    /// <summary>
    /// Case-insensitive substring that decides which software entries' relative paths are sent to
    /// the legacy info stage.
    /// </summary>
    internal const string LEGACY_RESOURCES_NAME = "Resources.LegacySoftware";
    /// <summary>
    /// Embedded-resource base path for the software stage, the one inner stage whose failure stops
    /// the transform with an error.
    /// </summary>
    internal const string RESOURCES_INDEX_NAME = "Resources.LegacySoftware.index";
    private const string _RESOURCES_INSTALLATION_NAME = "Resources.LegacySoftware.installation";
    /// <summary>
    /// Ends in an underscore rather than a folder name, and is passed unchanged as the dependencies
    /// stage's base path.
    /// </summary>
    private const string _RESOURCES_DEPENDENCY_NAME = "Resources.LegacySoftware.dependencies.dependencies_";
    private const string _RESOURCES_ICON_NAME = "Resources.LegacySoftware.icons";

    /// <summary>
    /// Resolves every inner stage at transform time, with a fresh GetExportedValue call for each
    /// stage on every transform.
    /// </summary>
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

    /// <summary>
    /// These four fields are filled only by SetupAsyncInt and are needed together: if any of them
    /// is null, TransformAsyncInt skips the legacy info stage.
    /// </summary>
    private IAcquireStageTypeDataProcessingSetting _AcquireStageTypeDataProcessingSetting;
    private IStreamProviderStageTypeDataProcessingSetting _StreamProviderTypeDataProcessingSetting;
    private IUpdateSourceDataProcessingSetting _UpdateSourceDataProcessingSetting;
    private IBasePathDataProcessingSetting _BasePathDataProcessingSetting;

    [ImportingConstructor]
    public LegacySoftwareDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService)
    {
        _SimpleComponentModelService = simpleComponentModelService;
    }

    /// <inheritdoc />
    protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
    {
        InternalStatus = DataProcessingStatus.Initializing;
        // With no settings, none of the four fields is set, so setup goes straight to the base
        // implementation and the transform later uses an empty parsed-info part.
        if (settings.Count > 0)
        {
            // Each lookup stores the matched setting in a field for reuse in TransformAsyncInt.
            // The first lookup that returns false sets Faulted and returns its single error, so
            // the fields after it stay unset.
            if (!GetSingleSettingValue(settings, setting => setting.UpdateSource, source => !string.IsNullOrEmpty(source), out var updateSource, out _UpdateSourceDataProcessingSetting, out var error))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)>(
                    (settings, new[] {error}));
            }
            if (!GetSingleSettingValue(settings, setting => setting.BasePath, path => !string.IsNullOrEmpty(path), out var _, out _BasePathDataProcessingSetting, out error))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)>(
                    (settings, new[] { error }));
            }
            // This lookup and the next use the same Type selector and differ only in the setting
            // type stored in the out field.
            if (!GetSingleSettingValue(settings, setting => setting.Type, type => type is not null, out var _, out _AcquireStageTypeDataProcessingSetting, out error))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)>(
                    (settings, new[] { error }));
            }
            if (!GetSingleSettingValue(settings, setting => setting.Type, type => type is not null, out var _, out _StreamProviderTypeDataProcessingSetting, out error))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)>(
                    (settings, new[] { error }));
            }
        }

        // Reached only when every lookup succeeded or there were no settings. The settings are
        // passed on unchanged.
        return base.SetupAsyncInt(settings, cancellationToken);
    }

    /// <inheritdoc />
    protected override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
    {
        // Every expected input part is optional. A missing one is replaced by an empty part of the
        // same kind, so each inner stage and the combine step below always has an input even when
        // the caller supplied none.
        if (!GetSinglePart<ISoftwareDataProcessingPart>(parts, out var softwareDataProcessingPart, out _))
        {
            softwareDataProcessingPart = new SoftwareDataProcessingPart(Array.Empty<string>(), Array.Empty<(string, string, string)>(), Array.Empty<SoftwareData>());
        }
        if (!GetSinglePart<ISoftwareIndexDataProcessingPart>(parts, out var softwareIndexProcessingPart, out _))
        {
            softwareIndexProcessingPart = new SoftwareIndexDataProcessingPart(string.Empty, new SoftwareIndexData {Index = new ListData<SoftwareIndexDataIndex>()});
        }
        if (!GetSinglePart<IVersionIndexDataProcessingPart>(parts, out var versionIndexDataProcessingPart, out _))
        {
            versionIndexDataProcessingPart = new VersionIndexDataProcessingPart(Array.Empty<string>(), Array.Empty<(string, string, string)>(), Array.Empty<VersionIndexData>());
        }
        if (!GetSinglePart<IDependenciesDataProcessingPart>(parts, out var dependenciesDataProcessingPart, out _))
        {
            dependenciesDataProcessingPart = new DependenciesDataProcessingPart(Array.Empty<string>(), Array.Empty<(string, string, string)>(), Array.Empty<DependenciesData>());
        }
        if (!GetSinglePart<IInstallationFilesDataProcessingPart>(parts, out var installationFilesDataProcessingPart, out _))
        {
            installationFilesDataProcessingPart = new InstallationFilesDataProcessingPart(Array.Empty<string>(), Array.Empty<(string, string, string)>(), Array.Empty<InstallationFilesData>());
        }
        if (!GetSinglePart<IIconDataProcessingPart>(parts, out var iconDataProcessingPart, out _))
        {
            iconDataProcessingPart = new IconDataProcessingPart(Array.Empty<string>(), Array.Empty<(string, string, string)>(), Array.Empty<string>());
        }
        // Reads the embedded software index with no acquisition step and takes the caller's
        // software part as its only input. All inner stages get CancellationToken.None, so the
        // token passed to this method does not reach them.
        var legacySoftwareStage = _SimpleComponentModelService.GetExportedValue<ISoftwareDataProcessingStage>();
        await legacySoftwareStage.SetupAsync(new IDataProcessingSetting[] {
            new EmbeddedResourceBasePathDataProcessingSetting(RESOURCES_INDEX_NAME),
            new RelativePathStageTypeDataProcessingSetting(typeof(IEmbeddedResourceRelativePathDataProcessingStage)),
            new AcquireStageTypeDataProcessingSetting(typeof(INoAcquireDataProcessingStage)),
            new StreamProviderStageTypeDataProcessingSetting(typeof(IEmbeddedResourceStreamProviderDataProcessingStage))}, CancellationToken.None).ConfigureAwait(false);
        await legacySoftwareStage.TransformAsync(new IDataProcessingPart[] {softwareDataProcessingPart}, CancellationToken.None).ConfigureAwait(false);
        // This is the only inner stage checked before continuing. Its status becomes this stage's
        // status, and the input parts are returned unchanged with one error.
        if (legacySoftwareStage.Status != DataProcessingStatus.RanToCompletion)
        {
            InternalStatus = legacySoftwareStage.Status;
            return (settings, parts, new ILocalizationData[] {new StringLocalizationData("Legacy data not found in resources")});
        }

        // Default input for the combine stage, an empty parsed-info part. It is kept when the info
        // stage is skipped or does not run to completion.
        var legacySoftwareIndexStageOutputParts = (IReadOnlyList<IDataProcessingPart>) new IDataProcessingPart[] {new LegacyInfoParsedDataProcessingPart(Array.Empty<string>(), Array.Empty<(string, string, string)>(), Array.Empty<ILegacyInfoParsedDataProcessingPart.LegacyData>())};
        if (_UpdateSourceDataProcessingSetting is not null && _BasePathDataProcessingSetting is not null && _AcquireStageTypeDataProcessingSetting is not null && _StreamProviderTypeDataProcessingSetting is not null)
        {
            var legacySoftwareIndexStage = _SimpleComponentModelService.GetExportedValue<ILegacyInfoDataProcessingStage>();
            await legacySoftwareIndexStage.SetupAsync(new IDataProcessingSetting[] {
                _UpdateSourceDataProcessingSetting,
                _BasePathDataProcessingSetting,
                new RelativePathProviderDataProcessingSetting(new UpdateSourceRelativePathProvider()),
                _AcquireStageTypeDataProcessingSetting,
                _StreamProviderTypeDataProcessingSetting
            }, CancellationToken.None).ConfigureAwait(false);
            // Single() expects exactly one software part among the software stage's outputs and
            // throws otherwise.
            var softwareOutputPart = legacySoftwareStage.OutputParts.OfType<ISoftwareDataProcessingPart>().Single();
            // Keeps the positions of entries whose relative path contains the legacy resource
            // name, ignoring case. For example, paths [a/Resources.LegacySoftware/x, b/y] give
            // indexes [0]. Array.IndexOf returns the first match, so two identical paths yield the
            // same index twice.
            var indexes = softwareOutputPart.RelativePathArray.Where(i => i.Contains(LEGACY_RESOURCES_NAME, StringComparison.InvariantCultureIgnoreCase)).Select(j => Array.IndexOf(softwareOutputPart.RelativePathArray.ToArray(), j)).ToArray();
            // The same index list is applied to the path, path-parts and data arrays, so the three
            // stay aligned in the filtered part.
            var legacySoftwareToInfoParserStageInputParts = new IDataProcessingPart[] {new SoftwareDataProcessingPart(indexes.Select(index => softwareOutputPart.RelativePathArray[index]).ToArray(), indexes.Select(index => softwareOutputPart.RelativePathPartsArray[index]).ToArray(), indexes.Select(index => softwareOutputPart.DataArray[index]).ToArray())};
            await legacySoftwareIndexStage.TransformAsync(legacySoftwareToInfoParserStageInputParts, CancellationToken.None).ConfigureAwait(false);
            // A run that does not complete is not reported, and the empty default part stays in
            // place.
            if (legacySoftwareIndexStage.Status == DataProcessingStatus.RanToCompletion)
            {
                legacySoftwareIndexStageOutputParts = legacySoftwareIndexStage.OutputParts;
            }
            await legacySoftwareIndexStage.DisposeAsync().ConfigureAwait(false);
        }
        // The installation, dependencies and icon stages run like the software stage, each on its
        // own embedded-resource base path with its matching input part. Their statuses are not
        // checked.
        var legacyInstallationFilesStage = _SimpleComponentModelService.GetExportedValue<IFileInstallationFilesDataProcessingStage>();
        await legacyInstallationFilesStage.SetupAsync(new IDataProcessingSetting[] {
            new EmbeddedResourceBasePathDataProcessingSetting(_RESOURCES_INSTALLATION_NAME),
            new RelativePathStageTypeDataProcessingSetting(typeof(IEmbeddedResourceRelativePathDataProcessingStage)),
            new AcquireStageTypeDataProcessingSetting(typeof(INoAcquireDataProcessingStage)),
            new StreamProviderStageTypeDataProcessingSetting(typeof(IEmbeddedResourceStreamProviderDataProcessingStage))}, CancellationToken.None).ConfigureAwait(false);
        await legacyInstallationFilesStage.TransformAsync(new IDataProcessingPart[] { installationFilesDataProcessingPart }, CancellationToken.None).ConfigureAwait(false);
        var legacyDependenciesStage = _SimpleComponentModelService.GetExportedValue<IDependenciesDataProcessingStage>();
        await legacyDependenciesStage.SetupAsync(new IDataProcessingSetting[] {
            new EmbeddedResourceBasePathDataProcessingSetting(_RESOURCES_DEPENDENCY_NAME),
            new RelativePathStageTypeDataProcessingSetting(typeof(IEmbeddedResourceRelativePathDataProcessingStage)),
            new AcquireStageTypeDataProcessingSetting(typeof(INoAcquireDataProcessingStage)),
            new StreamProviderStageTypeDataProcessingSetting(typeof(IEmbeddedResourceStreamProviderDataProcessingStage))}, CancellationToken.None).ConfigureAwait(false);
        await legacyDependenciesStage.TransformAsync(new IDataProcessingPart[] { dependenciesDataProcessingPart }, CancellationToken.None).ConfigureAwait(false);
        var legacyIconStage = _SimpleComponentModelService.GetExportedValue<IIconDataProcessingStage>();
        await legacyIconStage.SetupAsync(new IDataProcessingSetting[] {
            new EmbeddedResourceBasePathDataProcessingSetting(_RESOURCES_ICON_NAME),
            new RelativePathStageTypeDataProcessingSetting(typeof(IEmbeddedResourceRelativePathDataProcessingStage)),
            new AcquireStageTypeDataProcessingSetting(typeof(INoAcquireDataProcessingStage)),
            new StreamProviderStageTypeDataProcessingSetting(typeof(IEmbeddedResourceStreamProviderDataProcessingStage))}, CancellationToken.None).ConfigureAwait(false);
        await legacyIconStage.TransformAsync(new IDataProcessingPart[] { iconDataProcessingPart }, CancellationToken.None).ConfigureAwait(false);

        // Parts are concatenated in a fixed order: parsed legacy info, software index, software
        // stage output, version index, dependencies, installation files, then icons. Only the
        // installation files output gets a null fallback.
        var legacyCombineStage = _SimpleComponentModelService.GetExportedValue<ICombineLegacySoftwareDataProcessingStage>();
        await legacyCombineStage.SetupAsync(CancellationToken.None).ConfigureAwait(false);
        await legacyCombineStage.TransformAsync(
            legacySoftwareIndexStageOutputParts.
                Concat(new IDataProcessingPart[] {
                    softwareIndexProcessingPart
                }).
                Concat(legacySoftwareStage.OutputParts).
                Concat(new IDataProcessingPart[] {
                    versionIndexDataProcessingPart
                }).
                Concat(legacyDependenciesStage.OutputParts).
                Concat(legacyInstallationFilesStage.OutputParts ?? Array.Empty<IDataProcessingPart>()).
                Concat(legacyIconStage.OutputParts).ToList(), CancellationToken.None).ConfigureAwait(false);
        // The combine stage's status becomes this stage's status, and its output is read before
        // the inner stages are disposed below.
        InternalStatus = legacyCombineStage.Status;
        var outputParts = legacyCombineStage.OutputParts;

        // The legacy info stage was already disposed inside its own branch, so it is not in this
        // list.
        await legacySoftwareStage.DisposeAsync().ConfigureAwait(false);
        await legacyInstallationFilesStage.DisposeAsync().ConfigureAwait(false);
        await legacyDependenciesStage.DisposeAsync().ConfigureAwait(false);
        await legacyIconStage.DisposeAsync().ConfigureAwait(false);
        await legacyCombineStage.DisposeAsync().ConfigureAwait(false);

        // The error list is always empty here. If combining did not run to completion, the
        // caller's parts are returned unchanged.
        return (settings, legacyCombineStage.Status == DataProcessingStatus.RanToCompletion ? outputParts : parts, Array.Empty<ILocalizationData>());
    }
}
