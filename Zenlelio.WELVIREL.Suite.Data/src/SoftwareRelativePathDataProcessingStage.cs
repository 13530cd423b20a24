/*
 * Turns each entry of the single software index part into a primary software parameter file path,
 * then replaces that part with a relative path part. The metadata is empty and the flag is false
 * for every path.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Data;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof(ISoftwareRelativePathDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class SoftwareRelativePathDataProcessingStage : BaseRelativePathDataProcessingStage, ISoftwareRelativePathDataProcessingStage
    {
        protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Running;
            // On failure, the settings and parts are returned as given, with the lookup's
            // localization error.
            if (!GetSinglePartValue<ISoftwareIndexDataProcessingPart, SoftwareIndexData>(parts, part => part.Data, d => d is not null, out var data, out var dataPart, out var localization))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> localizations)>((settings, parts, new ILocalizationData[] { localization }));
            }
            // A blank FileName yields an empty path instead of being skipped, so positions stay
            // equal to data.Index. For example, the FileName values "a" and " " give the path for
            // "a" followed by "".
            string[] filePaths = [.. data.Index.Select(index => String.IsNullOrWhiteSpace(index.FileName) ? String.Empty : _RelativePathProvider.GetPrimarySoftwareParameterFilePath(index.FileName))];
            InternalStatus = DataProcessingStatus.RanToCompletion;
            // Except drops the consumed index part, and the metadata and flag arrays are sized
            // from filePaths.
            return Task.FromResult((settings, parts: (IReadOnlyList<IDataProcessingPart>)parts.Except(new[] { dataPart }).Concat(new IDataProcessingPart[] { new RelativePathDataProcessingPart(filePaths, [.. filePaths.Select(_ => (string.Empty, string.Empty, string.Empty))], [.. filePaths.Select(_ => false)]) }).ToList(), (IReadOnlyList<ILocalizationData>)Array.Empty<ILocalizationData>()));
        }
    }
}
