using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Linq;
using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Data.DataParser;

namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// Sequential pipeline built from the stage type settings it receives: relative paths, input
    /// streams, output streams, the parser, then the parse of every file with its parser into a
    /// parsed part, which comes first in the output. The file stages (software index, version index,
    /// software, dependencies, installation files, configuration) add it with their own relative
    /// path and parser types and read the parsed part from its last stage.
    /// </summary>
    [Export(typeof(IParametrizedDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay("Name = {GetType().Name}, Status = {Status}, Stages.Count = {Stages.Count}")]
    sealed class ParametrizedDataProcessingStage : SequentialPipelineDataProcessingStage, IParametrizedDataProcessingStage
    {
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        [ImportingConstructor]
        public ParametrizedDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService)
        {
            _SimpleComponentModelService = simpleComponentModelService;
        }

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(
            IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Initializing;

            // Each stage type must resolve to exactly one non-null setting.
            if (!GetSingleSettingValue(settings,
                setting => setting.Type, type => type != null, out var relativePathStageType,
                out IRelativePathStageTypeDataProcessingSetting _, out var failureData)
                || !GetSingleSettingValue(settings,
                setting => setting.Type, type => type != null, out var inputStreamProviderStageType,
                out IAcquireStageTypeDataProcessingSetting _, out failureData)
                || !GetSingleSettingValue(settings,
                setting => setting.Type, type => type != null, out var outputStreamProviderStageType,
                out IStreamProviderStageTypeDataProcessingSetting _, out failureData)
                || !GetSingleSettingValue(settings,
                setting => setting.Type, type => type != null, out var parserStageType,
                out IParserStageTypeDataProcessingSetting _, out failureData))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, (IReadOnlyList<ILocalizationData>)new[] { failureData }));
            }

            // Each stage consumes the parts produced by the one before it; the parsed part is read
            // from the last one.
            Add(_SimpleComponentModelService.GetExportedValue<IRelativePathDataProcessingStage>(relativePathStageType),
                _SimpleComponentModelService.GetExportedValue<IAcquireDataProcessingStage>(inputStreamProviderStageType),
                _SimpleComponentModelService.GetExportedValue<IStreamProviderDataProcessingStage>(outputStreamProviderStageType),
                _SimpleComponentModelService.GetExportedValue<IParserDataProcessingStage>(parserStageType),
                new ParseDataProcessingStage());

            return base.SetupAsyncInt(settings, cancellationToken);
        }

        protected override Task<IReadOnlyList<IDataProcessingSetting>> GetOutputSettingsAsync()
        {
            return Task.FromResult(InputSettings);
        }

        protected override Task<IReadOnlyList<IDataProcessingPart>> GetOutputPartsAsync()
        {
            return Task.FromResult(Status == DataProcessingStatus.RanToCompletion ? Stages[^1].OutputParts : null);
        }

        /// <summary>
        /// Runs each parser of the parser part on its file. Data stays aligned with the paths: a
        /// file that cannot be parsed keeps a null entry and adds the parser's error. Fails only
        /// when no file was parsed.
        /// </summary>
        private sealed class ParseDataProcessingStage : DataProcessingStage
        {
            protected override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
            {
                InternalStatus = DataProcessingStatus.Running;

                if (!GetSinglePart<IParserDataProcessingPart>(parts, out var parserPart, out var message))
                {
                    InternalStatus = DataProcessingStatus.Faulted;
                    return (settings, parts, [message]);
                }

                var dataList = new List<IFileData>();
                var errors = new List<ILocalizationData>();

                foreach (var (parser, relativePath) in parserPart.ParsersArray.Zip(parserPart.RelativePathArray))
                {
                    var (data, error) = parser is null ? (null, null) : await parser.ParseAsync(relativePath).ConfigureAwait(false);
                    dataList.Add(data);

                    if (error is not null)
                    {
                        errors.Add(error);
                    }
                }

                InternalStatus = dataList.Any(data => data is not null) ? DataProcessingStatus.RanToCompletion : DataProcessingStatus.Failed;
                return (
                    settings,
                    new IDataProcessingPart[] { new ParsedDataProcessingPart(parserPart.RelativePathArray, parserPart.RelativePathPartsArray, dataList) }.Concat(parts.Except([parserPart])).ToList(),
                    errors);
            }
        }
    }
}
