/*
 * Builds a sequential pipeline of four child stages: release notes relative paths, acquire, stream
 * provider, and stream-to-release-notes. The acquire and stream provider implementations are
 * chosen by type settings. Setup needs both type settings. If either is missing or null, the stage
 * faults before any child is added. Once the whole pipeline has run to completion, the release
 * notes part from the last child becomes this stage's only output, and the input settings are
 * passed on as output settings.
 */
#nullable disable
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
    /// <summary>
    /// NonShared means each import gets its own instance, so the children added in setup belong to
    /// that one instance alone.
    /// </summary>
    [Export(typeof (IFileReleaseNotesDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay("Name = {GetType().Name}, Status = {Status}, Stages.Count = {Stages.Count}, OutputParts[0].RelativePathArray.Count = {((IReleaseNotesDataProcessingPart)((IDataProcessingStage)this).OutputParts?[0]).RelativePathArray.Count}")]
    internal sealed class FileReleaseNotesDataProcessingStage : SequentialPipelineDataProcessingStage, IFileReleaseNotesDataProcessingStage, IReleaseNotesDataProcessingStage, IDataProcessingStage, IAsyncDisposable
    {
        /// <summary>
        /// Resolves child stages, either by contract alone or by a concrete type read from
        /// settings.
        /// </summary>
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        [ImportingConstructor]
        public FileReleaseNotesDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService) => this._SimpleComponentModelService = simpleComponentModelService;

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(
          IReadOnlyList<IDataProcessingSetting> settings,
          CancellationToken cancellationToken)
        {
            this.InternalStatus = DataProcessingStatus.Initializing;
            Type acquireStageType;
            ILocalizationData acquireStageTypeError;
            // The predicate treats a null Type as unusable, so a setting that holds null fails
            // here just like an unresolvable one.
            if (!DataProcessingStage.GetSingleSettingValue<IAcquireStageTypeDataProcessingSetting, Type>(settings, setting => setting.Type, type => type != null, out acquireStageType, out IAcquireStageTypeDataProcessingSetting _, out acquireStageTypeError))
            {
                // Returns the original settings with this single error and skips the base setup,
                // so no children are added.
                this.InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult<(IReadOnlyList<IDataProcessingSetting>, IReadOnlyList<ILocalizationData>)>((settings, new ILocalizationData[1]
                {
                    acquireStageTypeError
                }));
            }
            Type streamProviderStageType;
            IStreamProviderStageTypeDataProcessingSetting streamProviderStageTypeSetting;
            ILocalizationData streamProviderStageTypeError;
            // The stream provider type is read with the same rules. This check runs only after the
            // acquire type has succeeded, so at most one error is reported.
            if (!DataProcessingStage.GetSingleSettingValue<IStreamProviderStageTypeDataProcessingSetting, Type>(settings, setting => setting.Type, type => type != null, out streamProviderStageType, out streamProviderStageTypeSetting, out streamProviderStageTypeError))
            {
                this.InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult<(IReadOnlyList<IDataProcessingSetting>, IReadOnlyList<ILocalizationData>)>((settings, new ILocalizationData[1]
                {
                    streamProviderStageTypeError
                }));
            }
            // Children are added in this order and run in it. The middle two are resolved by the
            // types read above, and the first and last by their contract alone.
            this.Add(this._SimpleComponentModelService.GetExportedValue<IReleaseNotesRelativePathDataProcessingStage>(), this._SimpleComponentModelService.GetExportedValue<IAcquireDataProcessingStage>(acquireStageType), this._SimpleComponentModelService.GetExportedValue<IStreamProviderDataProcessingStage>(streamProviderStageType), this._SimpleComponentModelService.GetExportedValue<IStreamProviderToReleaseNotesDataProcessingStage>());
            // The full settings list, including both stage type settings, goes to the base setup
            // unchanged.
            return base.SetupAsyncInt(settings, cancellationToken);
        }

        protected override Task<IReadOnlyList<IDataProcessingSetting>> GetOutputSettingsAsync() => Task.FromResult<IReadOnlyList<IDataProcessingSetting>>(((IDataProcessingStage)this).InputSettings);

        protected override Task<IReadOnlyList<IDataProcessingPart>> GetOutputPartsAsync()
        {
            // Before completion the result is null, not an empty list.
            if (this.Status != DataProcessingStatus.RanToCompletion)
                return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(null);
            IReadOnlyList<IDataProcessingStage> stages = this.Stages;
            // Only the last child's outputs are examined. If none of them is a release notes part,
            // there is no output.
            if (stages[stages.Count - 1].OutputParts.All<IDataProcessingPart>(part => !(part is IReleaseNotesDataProcessingPart)))
                return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(null);
            // SingleOrDefault throws if the last child yields more than one release notes part.
            IReleaseNotesDataProcessingPart releaseNotesDataProcessingPart = stages[stages.Count - 1].OutputParts.SingleOrDefault<IDataProcessingPart>(part => part is IReleaseNotesDataProcessingPart) as IReleaseNotesDataProcessingPart;
            // The part is passed through only when paths and notes line up one to one. For
            // example, 3 paths with 3 note entries are accepted, while 3 paths with 2 entries give
            // null.
            if (releaseNotesDataProcessingPart != null && releaseNotesDataProcessingPart.RelativePathArray.Count == releaseNotesDataProcessingPart.ReleaseNotesArray.Count)
                return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(new IDataProcessingPart[1]
                {
          releaseNotesDataProcessingPart
                });
            return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(null);
        }
    }
}
