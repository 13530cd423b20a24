/*
 * Maps each software data item in the single software part to a legacy info file path, then swaps
 * that part for a relative path part. That part holds three index-aligned arrays: the path, the
 * name/version/id metadata and a false flag. The status becomes Faulted when the input can't be
 * taken, or RanToCompletion otherwise.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Data;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof(ILegacyInfoRelativePathDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class LegacyInfoRelativePathDataProcessingStage : BaseRelativePathDataProcessingStage, ILegacyInfoRelativePathDataProcessingStage
    {
        protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Running;
            // When the lookup reports failure, the stage returns the incoming settings and parts
            // unchanged, with its one localization error.
            if (!GetSinglePartValue<ISoftwareDataProcessingPart, IReadOnlyList<SoftwareData>>(parts, part => part.DataArray, d => d is not null, out var dataArray, out var dataArrayPart, out var localization))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> localizations)>((settings, parts, new ILocalizationData[] { localization }));
            }
            // A null item or a missing Software gives an empty name and version, and the unique id
            // is always empty. For example, Name "App" with MajorVersion "3" gives ("App", "3",
            // ""), and the path is built from "3" alone.
            List<(string filePath, (string softwareName, string softwareVersion, string softwareUniqueId) part)> pathsAndMetadata = dataArray.Select(data =>
            {
                (string softwareName, string softwareVersion, string softwareUniqueId) part =
                (
                    data?.Software?.Name ?? string.Empty,
                    data?.Software?.MajorVersion ?? string.Empty,
                    string.Empty
                );
                // A null item keeps a null path instead of being skipped, so the list stays as
                // long as dataArray.
                return (data is not null ? _RelativePathProvider.GetLegacyInfoFilePath(part.softwareVersion) : null, part);
            }).ToList();
            InternalStatus = DataProcessingStatus.RanToCompletion;
            // Except removes the consumed part before the new path part is appended, and as a set
            // operation it also collapses repeated part references.
            return Task.FromResult((settings, parts: (IReadOnlyList<IDataProcessingPart>)parts.Except(new[] { dataArrayPart }).Concat(new IDataProcessingPart[] { new RelativePathDataProcessingPart([.. pathsAndMetadata.Select(tuple => tuple.filePath)], [.. pathsAndMetadata.Select(tuple => tuple.part)], [.. pathsAndMetadata.Select(_ => false)]) }).ToList(), (IReadOnlyList<ILocalizationData>)Array.Empty<ILocalizationData>()));
        }
    }
}
