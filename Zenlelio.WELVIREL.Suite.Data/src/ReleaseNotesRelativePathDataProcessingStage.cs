/*
 * Collects the release note file paths for each dependencies entry and replaces the dependencies
 * part with a relative path part. An entry can yield zero paths or several, so the output arrays
 * are not index-aligned with the input list, unlike the per-item stages.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Data;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof(IReleaseNotesRelativePathDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class ReleaseNotesRelativePathDataProcessingStage : BaseRelativePathDataProcessingStage, IReleaseNotesRelativePathDataProcessingStage
    {
        protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Running;
            // On failure, the settings and parts are returned as given, with the lookup's
            // localization error.
            if (!GetSinglePartValue<IDependenciesDataProcessingPart, IReadOnlyList<DependenciesData>>(parts, part => part.DataArray, d => d is not null, out var dataArray, out var dataArrayPart, out var localization))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> localizations)>((settings, parts, new ILocalizationData[] { localization }));
            }
            // Zip pairs each RelativePathPartsArray entry with the data item at the same index and
            // stops at the shorter sequence. The URL values pass through a HashSet, so a URL
            // listed under two keys yields one path, and each path carries its entry's folder
            // tuple. A null anywhere in the chain gives an empty list, and blank paths are
            // dropped. For example, the items {en: u1, de: u1} and null produce exactly one path.
            List<(string filePath, (string softwareName, string softwareVersion, string softwareUniqueId) part)> pathsAndMetadata = dataArrayPart.RelativePathPartsArray.Zip(dataArray, (first, second) => second?.Dependencies?.ReleaseNotes?.Url?.Select(pair => pair.Value)?.ToHashSet()?.Select(url => (filePath: _RelativePathProvider.GetReleaseNotesFilePath(url, first.Folder, first.FolderVersion, first.FolderSubVersion), part: first))?.ToList() ?? new()).SelectMany(list => list).Where(tuple => !String.IsNullOrWhiteSpace(tuple.filePath)).ToList();
            InternalStatus = DataProcessingStatus.RanToCompletion;
            return Task.FromResult((settings, parts: (IReadOnlyList<IDataProcessingPart>)parts.Except(new[] { dataArrayPart }).Concat(new IDataProcessingPart[] { new RelativePathDataProcessingPart([.. pathsAndMetadata.Select(tuple => tuple.filePath)], [.. pathsAndMetadata.Select(tuple => tuple.part)], [.. pathsAndMetadata.Select(_ => false)]) }).ToList(), (IReadOnlyList<ILocalizationData>)Array.Empty<ILocalizationData>()));
        }
    }
}
