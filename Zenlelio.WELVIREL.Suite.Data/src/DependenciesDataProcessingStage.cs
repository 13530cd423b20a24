/*
 * Runs one parametrized sub-stage that finds and parses dependency files, then merges the parsed
 * results with any dependencies part from the input into one output part. Setup always adds the
 * dependencies parser type and, when none is given, a default relative-path stage type. Acquire
 * and stream-provider stage types are left to the caller's settings. Output settings are the input
 * settings unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof(IDependenciesDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay("Name = {GetType().Name}, Status = {Status}, Stages.Count = {Stages.Count}, OutputParts[0].RelativePathArray.Count = {((IDependenciesDataProcessingPart)OutputParts?[0]).RelativePathArray.Count}")]
    internal sealed class DependenciesDataProcessingStage : SequentialPipelineDataProcessingStage, IDependenciesDataProcessingStage
    {
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        [ImportingConstructor]
        public DependenciesDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService)
        {
            _SimpleComponentModelService = simpleComponentModelService;
        }

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Initializing;
            // The only sub-stage, which is why GetOutputPartsAsync reads Stages[0].
            Add(_SimpleComponentModelService.GetExportedValue<IParametrizedDataProcessingStage>());

            // The parser type is appended after the caller's settings on every setup.
            var list = settings.Concat(new IDataProcessingSetting[] { new ParserStageTypeDataProcessingSetting(typeof(IDependenciesParserDataProcessingStage)) }).ToList();

            if (!list.OfType<IRelativePathStageTypeDataProcessingSetting>().Any())
            {
                // Only the relative-path stage type gets a default here.
                list.Add(new RelativePathStageTypeDataProcessingSetting(typeof(IDependenciesRelativePathDataProcessingStage)));
            }

            return base.SetupAsyncInt(list, cancellationToken);
        }

        protected override Task<IReadOnlyList<IDataProcessingSetting>?> GetOutputSettingsAsync()
        {
            return Task.FromResult(InputSettings);
        }

        protected override Task<IReadOnlyList<IDataProcessingPart>?> GetOutputPartsAsync()
        {
            // Yields null unless the run completed and the first sub-stage part is parsed, with
            // non-empty path and data arrays of equal length.
            if (Status != DataProcessingStatus.RanToCompletion || (Stages[0].OutputParts.FirstOrDefault() as IParsedDataProcessingPart) is not IParsedDataProcessingPart stageDataProcessingPart || !(stageDataProcessingPart.RelativePathArray?.Count > 0) || !(stageDataProcessingPart.DataArray?.Count > 0) || stageDataProcessingPart.RelativePathArray.Count != stageDataProcessingPart.DataArray.Count)
            {
                return Task.FromResult<IReadOnlyList<IDataProcessingPart>?>(null);
            }

            // Entries of an earlier dependencies part from the input are placed ahead of the new
            // ones.
            var legacyPart = InputParts.OfType<IDependenciesDataProcessingPart>().FirstOrDefault();
            // Items that are not DependenciesData become null, which keeps the positions aligned
            // with the paths.
            var dataArray = stageDataProcessingPart.DataArray.Select(data => data as DependenciesData).ToArray();

            // Unlike the configuration stage, the path parts are taken as parsed instead of being
            // derived from the data.
            return Task.FromResult<IReadOnlyList<IDataProcessingPart>?>(new IDataProcessingPart[]
            {
                new DependenciesDataProcessingPart
                (
                    legacyPart?.RelativePathArray.Concat(stageDataProcessingPart.RelativePathArray).ToArray() ?? stageDataProcessingPart.RelativePathArray,
                    legacyPart?.RelativePathPartsArray.Concat(stageDataProcessingPart.RelativePathPartsArray).ToArray() ?? stageDataProcessingPart.RelativePathPartsArray,
                    legacyPart?.DataArray.Concat(dataArray).ToArray() ?? dataArray
                )
            });
        }
    }
}
