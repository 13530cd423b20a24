/*
 * Attaches one stream provider, taken from settings, to every relative path in the incoming
 * relative-path part. Setup faults if no non-null provider setting is found and otherwise stores
 * the provider. Transform reuses that stored provider, so Setup must run first. Unlike the local
 * and embedded stages, paths are passed on as given, without being resolved against a base.
 */
using System.ComponentModel.Composition;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof(IZipFileStreamProviderDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class ZipFileStreamProviderDataProcessingStage : DataProcessingStage, IZipFileStreamProviderDataProcessingStage
    {
        /// <summary>
        /// Set by Setup and read by Transform. Instances are NonShared, so each import holds its
        /// own provider.
        /// </summary>
        private IFileStreamProvider? _StreamProvider;

        protected sealed override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<Base.ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Initializing;

            if (!GetSingleSettingValue<IFileStreamProviderDataProcessingSetting, IFileStreamProvider>(settings, setting => setting.FileStreamProvider, fileStreamProvider => fileStreamProvider != null, out _StreamProvider, out var setting, out var issue))
            {
                InternalStatus = DataProcessingStatus.Faulted;

                return (settings, new[] { issue! });
            }

            return await base.SetupAsyncInt(settings, cancellationToken).ConfigureAwait(false);
        }

        protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<Base.ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Running;

            // Without a relative-path part holding a non-null path list, the stage faults and
            // returns the parts unchanged, with that issue as the only error.
            if (!GetSinglePartValue<IRelativePathDataProcessingPart, IReadOnlyList<string>>(parts, part => part.RelativePathArray, pathArray => pathArray != null, out var paths, out var relativePathDataProcessingPart, out var issue))
            {
                InternalStatus = DataProcessingStatus.Faulted;

                return Task.FromResult((settings, parts, (IReadOnlyList<Base.ILocalizationData>)new[] { issue! }));
            }

            // Only blank entries change, becoming null, e.g. ["a.xml", " "] becomes ["a.xml",
            // null]. The length is kept so indexes still match RelativePathPartsArray.
            paths = paths.Select(p => (!string.IsNullOrWhiteSpace(p)) ? p : null!).ToList();

            InternalStatus = DataProcessingStatus.RanToCompletion;

            return Task.FromResult((
                settings,
                (IReadOnlyList<IDataProcessingPart>)parts
                    .Except([relativePathDataProcessingPart])
                    .Concat(
                    [
                        new StreamProviderDataProcessingPart(paths, relativePathDataProcessingPart.RelativePathPartsArray, paths.Select(_ => _StreamProvider!).ToList())
                    ])
                    .ToList(),
                (IReadOnlyList<Base.ILocalizationData>)Array.Empty<Base.ILocalizationData>()));
        }
    }
}
