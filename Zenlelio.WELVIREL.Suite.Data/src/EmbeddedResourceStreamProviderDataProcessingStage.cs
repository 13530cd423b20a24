/*
 * Turns a list of relative paths into stream-provider entries whose streams are read from
 * resources embedded in this assembly. Setup stores an optional base path, using "." when no valid
 * setting is found. Transform uses that base path to normalize each path and then replaces the
 * relative-path part with a stream-provider part. Setup must run before Transform, because the
 * normalization reads the stored base path.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;

namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so the base path stored by one
    /// pipeline is not seen by another.
    /// </summary>
    [Export(typeof(IEmbeddedResourceStreamProviderDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class EmbeddedResourceStreamProviderDataProcessingStage : DataProcessingStage, IEmbeddedResourceStreamProviderDataProcessingStage
    {
        /// <summary>
        /// Written in Setup and read in Transform; it is "." when no base path setting is supplied.
        /// </summary>
        private string? _BasePath;

        protected sealed override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<Base.ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Initializing;

            // A missing or null base path setting is not an error here; the stage falls back to
            // the current directory rather than faulting.
            if (!GetSingleSettingValue<IBasePathDataProcessingSetting, string>(settings, setting => setting.BasePath, type => type != null, out _BasePath, out var setting, out var issue))
            {
                _BasePath = ".";
            }

            return await base.SetupAsyncInt(settings, cancellationToken).ConfigureAwait(false);
        }

        protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<Base.ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Running;

            // When no relative-path part with a non-null path list is found, the stage faults and
            // returns the parts unchanged, with that issue as the only error.
            if (!GetSinglePartValue<IRelativePathDataProcessingPart, IReadOnlyList<string>>(parts, part => part.RelativePathArray, pathArray => pathArray != null, out var paths, out var relativePathDataProcessingPart, out var issue))
            {
                InternalStatus = DataProcessingStatus.Faulted;

                return Task.FromResult((settings, parts, (IReadOnlyList<Base.ILocalizationData>)new[] { issue! }));
            }

            // The provider only serves reads: write requests throw, and blank names throw. The
            // lookup uses only the file name, so "data/x.json" and "x.json" both look up the
            // resource "x.json".
            IFileStreamProvider streamProvider = new CustomStreamProvider((fileRelativePath, isReadOnly) =>
            {
                if (!isReadOnly) throw new NotSupportedException(nameof(isReadOnly));

                if (string.IsNullOrWhiteSpace(fileRelativePath)) throw new ArgumentNullException(nameof(fileRelativePath));

                return Task.FromResult(typeof(EmbeddedResourceStreamProviderDataProcessingStage).Assembly.GetManifestResourceStream(Path.GetFileName(fileRelativePath)));
            });

            // Resolving against the base and back removes "." and ".." segments, e.g. base "." and
            // "a/../b.json" give "b.json". Blank entries become null so that indexes stay aligned
            // with RelativePathPartsArray.
            paths = paths.Select(p => (!string.IsNullOrWhiteSpace(p)) ? Path.GetRelativePath(_BasePath!, Path.GetFullPath(Path.Combine(_BasePath!, p))) : null!).ToArray();

            InternalStatus = DataProcessingStatus.RanToCompletion;

            return Task.FromResult((
                settings,
                (IReadOnlyList<IDataProcessingPart>)parts
                    .Except([relativePathDataProcessingPart])
                    .Concat(
                    [
                        new StreamProviderDataProcessingPart(paths, relativePathDataProcessingPart.RelativePathPartsArray, paths.Select(_ => streamProvider).ToArray())
                    ])
                    .ToList(),
                (IReadOnlyList<Base.ILocalizationData>)Array.Empty<Base.ILocalizationData>()));
        }
    }
}
