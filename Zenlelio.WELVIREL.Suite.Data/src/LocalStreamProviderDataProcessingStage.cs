/*
 * Resolves relative paths against a required base directory and pairs each path whose file exists
 * with a local file stream provider. Setup faults when no base path setting is present. Transform
 * builds full paths, checks that each file exists through the injected file service, and swaps the
 * relative-path part for a stream-provider part whose paths are normalized relative to the base.
 * Transform depends on Setup having stored the base path.
 */
using System.ComponentModel.Composition;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof(ILocalStreamProviderDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class LocalStreamProviderDataProcessingStage : DataProcessingStage, ILocalStreamProviderDataProcessingStage
    {
        /// <summary>
        /// Injected through MEF; it is used both by the stream provider and for the existence
        /// checks in Transform.
        /// </summary>
        private readonly IFileServiceContract _FileService;
        private string? _BasePath;

        [ImportingConstructor]
        public LocalStreamProviderDataProcessingStage([Import] IFileServiceContract fileService)
        {
            _FileService = fileService;
        }

        protected sealed override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<Base.ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Initializing;

            // Unlike the embedded-resource stage, a missing base path is a fault here, and its
            // issue is returned as the only error.
            if (!GetSingleSettingValue<IBasePathDataProcessingSetting, string>(settings, setting => setting.BasePath, type => type != null, out _BasePath, out var setting, out var issue))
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
            // returns the parts unchanged.
            if (!GetSinglePartValue<IRelativePathDataProcessingPart, IReadOnlyList<string>>(parts, part => part.RelativePathArray, pathArray => pathArray != null, out var paths, out var relativePathDataProcessingPart, out var issue))
            {
                InternalStatus = DataProcessingStatus.Faulted;

                return Task.FromResult((settings, parts, (IReadOnlyList<Base.ILocalizationData>)new[] { issue! }));
            }

            // A single provider rooted at the base path is shared by every file that exists.
            IFileStreamProvider streamProvider = new LocalFileStreamProvider(_BasePath!, _FileService);

            // Blank entries become null, and the others become absolute, e.g. base "/data" and
            // "sub/../x.txt" give "/data/x.txt".
            var pathList = paths
                .Select(p => ((!string.IsNullOrWhiteSpace(p)) ? Path.GetFullPath(Path.Combine(_BasePath!, p)) : default))
                .ToList();

            // Files that do not exist get a null provider but keep their slot, so the path and
            // provider arrays stay index-aligned.
            var streamProviderArray = pathList.Select(p => ((p != null) && _FileService.Exists(p)) ? streamProvider : default).ToArray();

            // Converting back gives "x.txt" for the example above, which is the form later parts
            // see.
            paths = pathList.Select(p => (!string.IsNullOrWhiteSpace(p)) ? Path.GetRelativePath(_BasePath!, p) : null!).ToArray();

            InternalStatus = DataProcessingStatus.RanToCompletion;

            return Task.FromResult((
                settings,
                (IReadOnlyList<IDataProcessingPart>)parts
                    .Except([relativePathDataProcessingPart])
                    .Concat(
                    [
                        new StreamProviderDataProcessingPart(paths, relativePathDataProcessingPart.RelativePathPartsArray, streamProviderArray)
                    ])
                    .ToList(),
                (IReadOnlyList<Base.ILocalizationData>)Array.Empty<Base.ILocalizationData>()));
        }
    }
}
