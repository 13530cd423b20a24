/*
 * Wraps a single parametrized child stage. It appends two settings that name the relative path and
 * parser stage contracts the child should use for the software index. After completion, it turns
 * the child's first output part into one software index part. The result is null unless that part
 * is a parsed part with exactly one relative path and exactly one SoftwareIndexData item. Input
 * settings are passed on unchanged as output settings.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof (IFileSoftwareIndexDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class FileSoftwareIndexDataProcessingStage : SequentialPipelineDataProcessingStage, IFileSoftwareIndexDataProcessingStage, ISoftwareIndexDataProcessingStage, IDataProcessingStage, IAsyncDisposable
    {
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        [ImportingConstructor]
        public FileSoftwareIndexDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService) => this._SimpleComponentModelService = simpleComponentModelService;

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(
          IReadOnlyList<IDataProcessingSetting> settings,
          CancellationToken cancellationToken)
        {
            this.InternalStatus = DataProcessingStatus.Initializing;
            // This is the only child. Which stages it uses comes from the settings appended below,
            // not from how it is resolved.
            this.Add(this._SimpleComponentModelService.GetExportedValue<IParametrizedDataProcessingStage>());
            // Concat plus ToList builds a new list, so the caller's settings are left unchanged
            // and the two type settings come after them.
            return base.SetupAsyncInt(settings.Concat<IDataProcessingSetting>(new IDataProcessingSetting[] { new RelativePathStageTypeDataProcessingSetting(typeof (ISoftwareIndexRelativePathDataProcessingStage)), new ParserStageTypeDataProcessingSetting(typeof (ISoftwareIndexParserDataProcessingStage)) }).ToList<IDataProcessingSetting>(), cancellationToken);
        }

        protected override Task<IReadOnlyList<IDataProcessingSetting>> GetOutputSettingsAsync() => Task.FromResult<IReadOnlyList<IDataProcessingSetting>>(((IDataProcessingStage)this).InputSettings);

        protected override Task<IReadOnlyList<IDataProcessingPart>> GetOutputPartsAsync()
        {
            if (this.Status != DataProcessingStatus.RanToCompletion)
                return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(null);
            // Only the first output part of the single child counts. If that part is not a parsed
            // part, the result is null.
            if (!(this.Stages[0].OutputParts.FirstOrDefault<IDataProcessingPart>() is IParsedDataProcessingPart parsedDataProcessingPart))
                return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(null);
            // A null path array gives a null count, which is not equal to 1, so it is rejected
            // like a count of 0 or 2.
            if (parsedDataProcessingPart.RelativePathArray?.Count != 1)
                return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(null);
            // There must be exactly one data item, and it must be SoftwareIndexData. Two items, or
            // one item of another type, give null.
            if ((parsedDataProcessingPart.DataArray?.Count ?? 0) != 1 || !(parsedDataProcessingPart.DataArray[0] is SoftwareIndexData softwareIndexData))
                return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(null);
            // The single path and the single data item are paired into a new part.
            return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(new IDataProcessingPart[1]
            {
        new SoftwareIndexDataProcessingPart(parsedDataProcessingPart.RelativePathArray[0], softwareIndexData)
            });
        }
    }
}
