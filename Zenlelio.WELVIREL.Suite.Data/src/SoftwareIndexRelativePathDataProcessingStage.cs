/*
 * Appends one relative path part pointing at the software index file. It neither consumes nor
 * requires an input part, so this stage has no fault path.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Data;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof(ISoftwareIndexRelativePathDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class SoftwareIndexRelativePathDataProcessingStage : BaseRelativePathDataProcessingStage, ISoftwareIndexRelativePathDataProcessingStage
    {
        protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Running;
            string filePath = _RelativePathProvider.GetSoftwareIndexFilePath();
            InternalStatus = DataProcessingStatus.RanToCompletion;
            // Each of the three arrays has one entry: the index path, empty metadata and a false
            // flag. The incoming parts all stay in the list.
            return Task.FromResult((settings, parts: (IReadOnlyList<IDataProcessingPart>)parts.Concat(new IDataProcessingPart[] { new RelativePathDataProcessingPart([filePath], [(string.Empty, string.Empty, string.Empty)], [false]) }).ToList(), (IReadOnlyList<ILocalizationData>)Array.Empty<ILocalizationData>()));
        }
    }
}
