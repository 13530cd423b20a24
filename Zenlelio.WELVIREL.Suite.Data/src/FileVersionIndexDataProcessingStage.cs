/*
 * Builds a version index part from parsed files by running a sequential pipeline with a
 * parametrized stage resolved from the component model. Setup adds that stage and extends the
 * caller's settings before the base pipeline setup runs. After the run, the first stage's parsed
 * part is repackaged as one version index part, and the input settings are passed through
 * unchanged as output settings.
 */
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;

using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Data {

    [Export(typeof(IFileVersionIndexDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay(@"Name = {GetType().Name}, Status = {Status}, Stages.Count = {Stages.Count}, OutputParts[0].RelativePathArray.Count = {((IVersionIndexDataProcessingPart)((IDataProcessingStage)this).OutputParts?[0]).RelativePathArray.Count}")]
    internal sealed class FileVersionIndexDataProcessingStage : SequentialPipelineDataProcessingStage, IFileVersionIndexDataProcessingStage {

        /// <summary>
        /// Used only in setup to resolve the parametrized stage that is added to the pipeline.
        /// </summary>
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        [ImportingConstructor]
        public FileVersionIndexDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService) {
            _SimpleComponentModelService = simpleComponentModelService;
        }

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken) {
            InternalStatus = DataProcessingStatus.Initializing;
            Add(_SimpleComponentModelService.GetExportedValue<IParametrizedDataProcessingStage>());
            // The parser stage type setting is always appended, so the added stage is told to
            // parse version index data. A relative path stage type supplied by the caller is kept,
            // and the version index default is added only when none is present.
            var settingsList = settings.Concat(new IDataProcessingSetting[] { new ParserStageTypeDataProcessingSetting(typeof(IVersionIndexParserDataProcessingStage)) }).ToList();
            if (!settingsList.OfType<IRelativePathStageTypeDataProcessingSetting>().Any()) {
                settingsList.Add(new RelativePathStageTypeDataProcessingSetting(typeof(IVersionIndexRelativePathDataProcessingStage)));
            }
            return base.SetupAsyncInt(settingsList, cancellationToken);
        }

        protected override Task<IReadOnlyList<IDataProcessingSetting>> GetOutputSettingsAsync() {
            return Task.FromResult(((IDataProcessingStage) this).InputSettings);
        }

        protected override Task<IReadOnlyList<IDataProcessingPart>> GetOutputPartsAsync() {
            // Output exists only after a completed run whose first stage yields a parsed part with
            // non-empty path and data arrays of equal length. For example, 3 paths with 3 data
            // items give a part, while 3 paths with 2 data items, or no paths, give null. A null
            // array makes the ?.Count test false.
            if ((Status != DataProcessingStatus.RanToCompletion) ||
                (!((Stages[0].OutputParts.FirstOrDefault() is IParsedDataProcessingPart part) && (part.RelativePathArray?.Count > 0) && (part.DataArray?.Count > 0) && (part.RelativePathArray.Count == part.DataArray.Count)))) {
                return Task.FromResult((IReadOnlyList<IDataProcessingPart>) null);
            }
            // Items that are not VersionIndexData become null entries rather than being dropped,
            // so each data item stays at the same index as its path.
            var outputPart = new VersionIndexDataProcessingPart(
                RelativePathArray: part.RelativePathArray,
                RelativePathPartsArray: part.RelativePathPartsArray,
                DataArray: part.DataArray.Select(part => part as VersionIndexData).ToArray()
                );
            return Task.FromResult((IReadOnlyList<IDataProcessingPart>) new IDataProcessingPart[] { outputPart });
        }
    }
}
