/*
 * Runs one parametrized sub-stage that finds, acquires and parses configuration files, then merges
 * the parsed results with any configuration part received as input into one output part. Setup
 * always adds the configuration parser type and adds defaults for the relative-path, acquire and
 * stream-provider stage types only when the caller left them out. Input settings pass through
 * unchanged as output settings. The output part is built only after a completed run with
 * consistent parsed data.
 */
using System;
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
    [Export(typeof(IConfigurationDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay("Name = {GetType().Name}, Status = {Status}, Stages.Count = {Stages.Count}, OutputParts[0].RelativePathArray.Count = {((ISoftwareDataProcessingPart)OutputParts?[0]).RelativePathArray.Count}")]
    internal sealed class ConfigurationDataProcessingStage : SequentialPipelineDataProcessingStage, IConfigurationDataProcessingStage
    {
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        [ImportingConstructor]
        public ConfigurationDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService)
        {
            _SimpleComponentModelService = simpleComponentModelService;
        }

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Initializing;
            // This is the only sub-stage, so Stages[0] in GetOutputPartsAsync is this parametrized
            // stage.
            Add(_SimpleComponentModelService.GetExportedValue<IParametrizedDataProcessingStage>());

            // The parser type is appended after the caller's settings without first checking for
            // one already present.
            var list = settings.Concat(new IDataProcessingSetting[] { new ParserStageTypeDataProcessingSetting(typeof(IConfigurationParserDataProcessingStage)) }).ToList();

            if (!list.OfType<IRelativePathStageTypeDataProcessingSetting>().Any())
            {
                list.Add(new RelativePathStageTypeDataProcessingSetting(typeof(IConfigurationRelativePathDataProcessingStage)));
            }

            // Without caller settings, the no-acquire and local stream-provider stage types are
            // used.
            if (!list.OfType<IAcquireStageTypeDataProcessingSetting>().Any())
            {
                list.Add(new AcquireStageTypeDataProcessingSetting(typeof(INoAcquireDataProcessingStage)));
            }

            if (!list.OfType<IStreamProviderStageTypeDataProcessingSetting>().Any())
            {
                list.Add(new StreamProviderStageTypeDataProcessingSetting(typeof(ILocalStreamProviderDataProcessingStage)));
            }

            return base.SetupAsyncInt(list, cancellationToken);
        }

        protected override Task<IReadOnlyList<IDataProcessingSetting>?> GetOutputSettingsAsync()
        {
            return Task.FromResult(InputSettings);
        }

        protected override Task<IReadOnlyList<IDataProcessingPart>?> GetOutputPartsAsync()
        {
            // Yields null unless the run completed and the sub-stage's first part is a parsed part
            // with non-empty path and data arrays of equal length; for example, 3 paths with 2
            // data items gives null.
            if (Status != DataProcessingStatus.RanToCompletion || (Stages[0].OutputParts.FirstOrDefault() as IParsedDataProcessingPart) is not IParsedDataProcessingPart stageDataProcessingPart || !(stageDataProcessingPart.RelativePathArray?.Count > 0) || !(stageDataProcessingPart.DataArray?.Count > 0) || stageDataProcessingPart.RelativePathArray.Count != stageDataProcessingPart.DataArray.Count)
            {
                return Task.FromResult<IReadOnlyList<IDataProcessingPart>?>(null);
            }

            // An earlier configuration part from the input; its entries go ahead of the newly
            // parsed ones.
            var legacyPart = InputParts.OfType<IConfigurationDataProcessingPart>().FirstOrDefault();
            // Items that are not ConfigurationData become null instead of being dropped, which
            // keeps index i in line with path i.
            var dataArray = stageDataProcessingPart.DataArray.Select(data => data as ConfigurationData).ToArray();
            // Path parts come from each configuration's software name and major version, with
            // empty strings when those are missing; the minor version is always empty.
            var relativePathPartsArray = dataArray.Select(data => (softwareName: data?.Configuration?.SoftwareName ?? string.Empty, majorVersion: data?.Configuration?.MajorVersion ?? string.Empty, minorVersion: string.Empty)).ToArray();

            // All three arrays are concatenated in the same order, legacy first, so one index
            // describes the same file in each array.
            var part = new ConfigurationDataProcessingPart
            (
                legacyPart?.RelativePathArray.Concat(stageDataProcessingPart.RelativePathArray).ToArray() ?? stageDataProcessingPart.RelativePathArray,
                legacyPart?.RelativePathPartsArray.Concat(relativePathPartsArray).ToArray() ?? relativePathPartsArray,
                legacyPart?.DataArray.Concat(dataArray).ToArray() ?? dataArray
            );

            return Task.FromResult<IReadOnlyList<IDataProcessingPart>?>(new IDataProcessingPart[] { part });
        }
    }
}
