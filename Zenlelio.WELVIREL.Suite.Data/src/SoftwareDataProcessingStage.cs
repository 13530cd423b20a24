/*
 * Parses software data through a sequential pipeline with a parametrized stage resolved from the
 * component model, then merges the parsed records with any software part already in the input.
 * Setup always appends the software parser stage type, and adds a default relative path stage type
 * only when the caller gave none. The output keeps input entries first and parsed entries after
 * them, in three arrays aligned by index. Input settings pass through unchanged.
 */
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Data {

    [Export(typeof(ISoftwareDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay(@"Name = {GetType().Name}, Status = {Status}, Stages.Count = {Stages.Count}, OutputParts[0].RelativePathArray.Count = {((ISoftwareDataProcessingPart)((IDataProcessingStage)this).OutputParts?[0]).RelativePathArray.Count}")]
    internal sealed class SoftwareDataProcessingStage : SequentialPipelineDataProcessingStage, ISoftwareDataProcessingStage {

        /// <summary>
        /// Used only in setup to resolve the parametrized stage that is added to the pipeline.
        /// </summary>
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        [ImportingConstructor]
        public SoftwareDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService) {
            _SimpleComponentModelService = simpleComponentModelService;
        }

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken) {
            InternalStatus = DataProcessingStatus.Initializing;
            Add(_SimpleComponentModelService.GetExportedValue<IParametrizedDataProcessingStage>());
            // A relative path stage type supplied by the caller wins. The software default is
            // added only when none is present.
            var settingsList = settings.Concat(new IDataProcessingSetting[] { new ParserStageTypeDataProcessingSetting(typeof(ISoftwareParserDataProcessingStage)) }).ToList();
            if (!settingsList.OfType<IRelativePathStageTypeDataProcessingSetting>().Any()) {
                settingsList.Add(new RelativePathStageTypeDataProcessingSetting(typeof(ISoftwareRelativePathDataProcessingStage)));
            }
            return base.SetupAsyncInt(settingsList, cancellationToken);
        }

        protected override Task<IReadOnlyList<IDataProcessingSetting>> GetOutputSettingsAsync() {
            return Task.FromResult(((IDataProcessingStage) this).InputSettings);
        }

        protected override Task<IReadOnlyList<IDataProcessingPart>> GetOutputPartsAsync() {
            // Returns null unless the run completed and the first stage's parsed part has
            // non-empty path and data arrays of equal length. A null array fails the ?.Count test.
            if ((Status != DataProcessingStatus.RanToCompletion) ||
                (!((Stages[0].OutputParts.FirstOrDefault() is IParsedDataProcessingPart part) && (part.RelativePathArray?.Count > 0) && (part.DataArray?.Count > 0) && (part.RelativePathArray.Count == part.DataArray.Count)))) {
                return Task.FromResult((IReadOnlyList<IDataProcessingPart>) null);
            }
            // Only the first software part of the input is merged. When the input has none, the
            // output holds just the parsed entries.
            var inputPart = ((IDataProcessingStage) this).InputParts.OfType<ISoftwareDataProcessingPart>().FirstOrDefault();
            var dataArray = part.DataArray.Select(data => data as SoftwareData).ToArray();
            // Path parts are rebuilt from each record's name and major version rather than taken
            // from the parsed part. Records that are not SoftwareData become null and get the
            // tuple ("", "", "").
            var relativeTupleArray = dataArray.Select(data => (data?.Software?.Name ?? string.Empty, data?.Software?.MajorVersion ?? string.Empty, string.Empty)).ToArray();
            // Input entries come first. For example, an input part with 2 entries plus 3 parsed
            // ones gives arrays of 5, with the parsed entries at indexes 2 to 4.
            var outputPart = new SoftwareDataProcessingPart(
                RelativePathArray: inputPart?.RelativePathArray.Concat(part.RelativePathArray).ToArray() ?? part.RelativePathArray,
                RelativePathPartsArray: inputPart?.RelativePathPartsArray.Concat(relativeTupleArray).ToArray() ?? relativeTupleArray,
                DataArray: inputPart?.DataArray.Concat(dataArray).ToArray() ?? dataArray
                );
            return Task.FromResult((IReadOnlyList<IDataProcessingPart>) new IDataProcessingPart[] { outputPart });
        }
    }
}
