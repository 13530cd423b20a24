/*
 * Maps each software data entry to the relative path of its version index file and replaces the
 * software part with a relative-path part. Paths come from the inherited relative path provider,
 * keyed by software name and major version.
 */
using System.ComponentModel.Composition;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof(IVersionIndexRelativePathDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class VersionIndexRelativePathDataProcessingStage : BaseRelativePathDataProcessingStage, IVersionIndexRelativePathDataProcessingStage
    {
        protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<Base.ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Running;

            // When no software part with a non-null data array is found, the stage faults and
            // returns the parts unchanged, with that issue as the only error.
            if (!GetSinglePartValue<ISoftwareDataProcessingPart, IReadOnlyList<SoftwareData>>(parts, part => part.DataArray, d => d != null, out var swData, out var swDataProcessingPart, out var issue))
            {
                InternalStatus = DataProcessingStatus.Faulted;

                return Task.FromResult((settings, parts, (IReadOnlyList<Base.ILocalizationData>)new[] { issue }));
            }

            var paths = swData
                .Select(data =>
                {
                    // Missing software, name or major version become empty strings, and the minor
                    // version is always empty.
                    var version = (SoftwareContentTypeName: data?.Software?.Name ?? string.Empty, SoftwareMajorVersion: data?.Software?.MajorVersion ?? string.Empty, SoftwareMinorVersion: string.Empty);

                    // A null data entry yields a null path but still keeps its version tuple, so
                    // all three output arrays have the same length and order.
                    return (Path: (data != null) ? _RelativePathProvider.GetVersionIndexFilePath(version.SoftwareContentTypeName, version.SoftwareMajorVersion) : null, Version: version);
                })
                .ToList();

            InternalStatus = DataProcessingStatus.RanToCompletion;

            return Task.FromResult((
                settings,
                (IReadOnlyList<IDataProcessingPart>)parts
                    .Except([swDataProcessingPart])
                    .Concat(
                    [
                        new RelativePathDataProcessingPart(
                            paths.Select(tuple => tuple.Path!).ToArray(),
                            paths.Select(tuple => tuple.Version).ToArray(),
                            paths.Select(_ => false).ToArray())
                    ])
                    .ToList(),
                (IReadOnlyList<Base.ILocalizationData>)Array.Empty<Base.ILocalizationData>()));
        }
    }
}
