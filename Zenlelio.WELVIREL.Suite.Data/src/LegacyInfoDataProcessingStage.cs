/*
 * Builds and runs a four-stage sequence whose result is one parsed legacy info part. Setup reads
 * the acquire stage type and the stream provider stage type from the settings. If either is not
 * found, setup faults with a localization error. Otherwise it obtains the child stages from the
 * component model service and then calls the base setup. Once the run has completed, the output
 * part is taken from the last child stage, and the input settings are passed on unchanged.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    using Microsoft.Extensions.Logging;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Zenlelio.WELVIREL.Suite.Base;
    using Zenlelio.WELVIREL.Suite.Common.Services;

    /// <summary>
    /// NonShared creation gives each import its own instance, so the child stages added in setup
    /// belong to that instance alone.
    /// </summary>
    [Export(typeof(ILegacyInfoDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay($"Name = {{GetType().Name}}, Status = {{Status}}, Stages.Count = {{Stages.Count}}, OutputParts[0].RelativePathArray.Count = {{((ILegacyInfoParsedDataProcessingPart)((IDataProcessingStage)this).OutputParts?[0]).RelativePathArray.Count}}")]
    internal sealed class LegacyInfoDataProcessingStage : SequentialPipelineDataProcessingStage, ILegacyInfoDataProcessingStage
    {
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        [ImportingConstructor]
        public LegacyInfoDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService)
        {
            _SimpleComponentModelService = simpleComponentModelService;
        }

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)>
            SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Initializing;

            // The setting's Type must be non-null; if not, the stage becomes Faulted and the
            // settings are returned with that single localization error.
            if (!GetSingleSettingValue<IAcquireStageTypeDataProcessingSetting, Type>(settings,
                setting => setting.Type,
                type => type is not null,
                out var acquireStageType,
                out _,
                out var localizationData))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, new[] { localizationData }.AsReadOnly() as IReadOnlyList<ILocalizationData>));
            }

            if (!GetSingleSettingValue<IStreamProviderStageTypeDataProcessingSetting, Type>(settings,
                setting => setting.Type,
                type => type is not null,
                out var streamProviderDataProcessingStageType,
                out _,
                out localizationData))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, new[] { localizationData }.AsReadOnly() as IReadOnlyList<ILocalizationData>));
            }

            // Children are added as relative path, acquire, stream provider, then parser; the two
            // middle stages are resolved by the types read above, and GetOutputPartsAsync relies
            // on the parser being last.
            Add(
                _SimpleComponentModelService.GetExportedValue<ILegacyInfoRelativePathDataProcessingStage>(),
                _SimpleComponentModelService.GetExportedValue<IAcquireDataProcessingStage>(acquireStageType),
                _SimpleComponentModelService.GetExportedValue<IStreamProviderDataProcessingStage>(streamProviderDataProcessingStageType),
                _SimpleComponentModelService.GetExportedValue<IStreamProviderToLegacyInfoParsedDataProcessingStage>()
            );

            // Base setup is called after Add so the four children already exist when it runs.
            return base.SetupAsyncInt(settings, cancellationToken);
        }



        protected override Task<IReadOnlyList<IDataProcessingSetting>> GetOutputSettingsAsync()
        {
            return Task.FromResult<IReadOnlyList<IDataProcessingSetting>>(((IDataProcessingStage)this).InputSettings);
        }

        protected override Task<IReadOnlyList<IDataProcessingPart>?> GetOutputPartsAsync()
        {
            // Returns null unless the status is RanToCompletion; Single throws if the last child
            // does not output exactly one parsed part.
            return Task.FromResult<IReadOnlyList<IDataProcessingPart>?>(Status is DataProcessingStatus.RanToCompletion ? new ILegacyInfoParsedDataProcessingPart[] { Stages[^1].OutputParts.OfType<ILegacyInfoParsedDataProcessingPart>().Single() }.AsReadOnly() : null);
        }
    }
}
