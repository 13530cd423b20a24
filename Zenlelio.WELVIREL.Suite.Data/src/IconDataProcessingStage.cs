/*
 * Assembles an icon pipeline from four child stages that it resolves through the composition
 * service, then merges the last child's icon output with any icon part that arrives as input.
 * Setup adds a default relative-path stage type when none is given and reads one stage type from
 * each of three setting kinds. If any read fails, the stage is faulted and no children are added.
 * After a run that completes, the paths, path parts and icons from the input part come before the
 * child's own arrays. In every other case the output is one empty icon part.
 */
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Linq;
using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof(IIconDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay("Name = {GetType().Name}, Status = {Status}, " +
                                    "Stages.Count = {Stages.Count}, " +
              "OutputParts[0].RelativePathArray.Count = {((IIconDataProcessingPart)((IDataProcessingStage)this).OutputParts?[0]).RelativePathArray.Count}")]
    sealed class IconDataProcessingStage : SequentialPipelineDataProcessingStage, IIconDataProcessingStage
    {
        /// <summary>
        /// The service resolves every child stage during setup, both the three chosen by type from
        /// the settings and the final converter.
        /// </summary>
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        [ImportingConstructor]
        public IconDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService)
        {
            _SimpleComponentModelService = simpleComponentModelService;
        }

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(
            IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
        {
            // The status is set before validation so that any failed lookup below can move it to
            // Faulted.
            InternalStatus = DataProcessingStatus.Initializing;
            // A mutable copy lets a default be appended without changing the caller's list.
            var settings_ = settings.ToList();

            // The default applies only when the caller gave no relative-path stage type, so a
            // caller-supplied one always takes precedence.
            if (!settings_.OfType<IRelativePathStageTypeDataProcessingSetting>().Any())
            {
                settings_.Add(new RelativePathStageTypeDataProcessingSetting(typeof(IIconRelativePathDataProcessingStage)));
            }

            // All three lookups must succeed. The first failure returns the caller's original
            // settings, not the amended copy, along with that single error.
            if (!GetSingleSettingValue(settings_, 
                setting => setting.Type, type => type != null, out var relativePathStageType, 
                out IRelativePathStageTypeDataProcessingSetting _, out var failureData))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, (IReadOnlyList<ILocalizationData>)new[] { failureData }));
            }

            if (!GetSingleSettingValue(settings_, 
                setting => setting.Type, type => type != null, out var inputStreamProviderStageType, 
                out IAcquireStageTypeDataProcessingSetting _, out failureData))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, (IReadOnlyList<ILocalizationData>)new[] { failureData }));
            }

            if (!GetSingleSettingValue(settings_, 
                setting => setting.Type, type => type != null, out var outputStreamProviderStageType, 
                out IStreamProviderStageTypeDataProcessingSetting _, out failureData))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, (IReadOnlyList<ILocalizationData>)new[] { failureData }));
            }

            // Each child is resolved by the concrete type read from the settings and then cast so
            // it can be passed to Add.
            var relativePathStage = (IDataProcessingStage)_SimpleComponentModelService.GetExportedValue<IRelativePathDataProcessingStage>(relativePathStageType);
            var inputStreamStage = (IDataProcessingStage)_SimpleComponentModelService.GetExportedValue<IAcquireDataProcessingStage>(inputStreamProviderStageType);
            var outputStreamStage = (IDataProcessingStage)_SimpleComponentModelService.GetExportedValue<IStreamProviderDataProcessingStage>(outputStreamProviderStageType);

            // The order sets the run order of the sequential pipeline. The converter goes last
            // because GetOutputPartsAsync reads its result through Stages[^1].
            Add(relativePathStage,
                inputStreamStage,
                outputStreamStage,
                _SimpleComponentModelService.GetExportedValue<IStreamProviderToIconDataProcessingStage>()
            );

            // The base setup receives the amended list, including any default that was added.
            return base.SetupAsyncInt(settings_, cancellationToken);
        }

        protected override Task<IReadOnlyList<IDataProcessingSetting>> GetOutputSettingsAsync()
        {
            // Settings pass through unchanged.
            return Task.FromResult(InputSettings);
        }

        protected override Task<IReadOnlyList<IDataProcessingPart>> GetOutputPartsAsync()
        {
            // Before completion, or after a fault, callers still get one empty icon part rather
            // than null.
            if (Status != DataProcessingStatus.RanToCompletion)
            {
                return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(new IDataProcessingPart[]
                    { new IconDataProcessingPart(Array.Empty<string>(), Array.Empty<(string, string, string)>(), Array.Empty<string>()) });
            }

            // Only the last icon part of the final stage is used.
            var data = Stages[^1].OutputParts?.OfType<IIconDataProcessingPart>().LastOrDefault();
            // Paths and icons must be non-empty and equal in count so that they line up index by
            // index. For example, 3 paths and 2 icons fall through to the empty part.
            if (data is { RelativePathArray.Count: > 0 } && data is { IconsArray.Count: > 0 } && data.RelativePathArray.Count == data.IconsArray.Count)
            {
                // Input data is prepended. For example, 2 input paths plus 3 produced paths give
                // 5, and the icons and path parts grow the same way.
                var inputData = InputParts.OfType<IIconDataProcessingPart>().FirstOrDefault();
                return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(new IDataProcessingPart[]
                {
                    new IconDataProcessingPart(
                        (inputData?.RelativePathArray.Concat(data.RelativePathArray))?.ToArray() ?? data.RelativePathArray,
                        (inputData?.RelativePathPartsArray.Concat(data.RelativePathPartsArray))?.ToArray() ?? data.RelativePathPartsArray,
                        (inputData?.IconsArray.Concat(data.IconsArray))?.ToArray() ?? data.IconsArray)
                });
            }

            return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(new IDataProcessingPart[]
                { new IconDataProcessingPart(Array.Empty<string>(), Array.Empty<(string, string, string)>(), Array.Empty<string>()) });
        }
    }
}
