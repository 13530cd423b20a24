/*
 * Assembles the top-level pipeline from five stage type settings. Each setting falls back to a
 * fixed default contract when it is missing or null, so setup never fails for want of one. The
 * chosen children are added in order: software index, compact update source and software, then an
 * icon stage nested beside a chain of version index, installation files, dependencies and release
 * notes. The five type settings are removed before the rest reach the base setup. After
 * completion, the output is the concatenated parts of every completed child except the compact
 * update source stage.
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
    [Export(typeof (IRootDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay("Name = {GetType().Name}, Status = {Status}, Stages.Count = {Stages.Count}, OutputParts[0].RelativePathArray.Count = {((ISoftwareDataProcessingPart)((IDataProcessingStage)this).OutputParts?[0]).RelativePathArray.Count}")]
    internal sealed class RootDataProcessingStage : SequentialPipelineDataProcessingStage, IRootDataProcessingStage, IDataProcessingStage, IAsyncDisposable
    {
        /// <summary>
        /// Resolves every child stage, either by contract or by the type chosen from settings.
        /// </summary>
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        [ImportingConstructor]
        public RootDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService) => this._SimpleComponentModelService = simpleComponentModelService;

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(
          IReadOnlyList<IDataProcessingSetting> settings,
          CancellationToken cancellationToken)
        {
            this.InternalStatus = DataProcessingStatus.Initializing;
            Type softwareIndexStageType;
            ISoftwareIndexStageTypeDataProcessingSetting softwareIndexStageTypeSetting;
            ILocalizationData softwareIndexStageTypeError;
            // A missing or null type is not an error here. The error is ignored and the default
            // software index contract is used instead.
            if (!DataProcessingStage.GetSingleSettingValue<ISoftwareIndexStageTypeDataProcessingSetting, Type>(settings, setting => setting.Type, type => type != null, out softwareIndexStageType, out softwareIndexStageTypeSetting, out softwareIndexStageTypeError))
            {
                // The setting is cleared so that the exclusion set below holds null for this slot
                // instead of a setting to strip.
                softwareIndexStageTypeSetting = null;
                softwareIndexStageType = typeof (IFileSoftwareIndexDataProcessingStage);
            }
            Type versionIndexStageType;
            IVersionIndexStageTypeDataProcessingSetting versionIndexStageTypeSetting;
            ILocalizationData versionIndexStageTypeError;
            // Same fallback pattern: the default is the file-based version index contract.
            if (!DataProcessingStage.GetSingleSettingValue<IVersionIndexStageTypeDataProcessingSetting, Type>(settings, setting => setting.Type, type => type != null, out versionIndexStageType, out versionIndexStageTypeSetting, out versionIndexStageTypeError))
            {
                versionIndexStageTypeSetting = null;
                versionIndexStageType = typeof (IFileVersionIndexDataProcessingStage);
            }
            Type installationFilesStageType;
            IInstallationFilesStageTypeDataProcessingSetting installationFilesStageTypeSetting;
            ILocalizationData installationFilesStageTypeError;
            // Same fallback pattern, defaulting to the file-based installation files contract.
            if (!DataProcessingStage.GetSingleSettingValue<IInstallationFilesStageTypeDataProcessingSetting, Type>(settings, setting => setting.Type, type => type != null, out installationFilesStageType, out installationFilesStageTypeSetting, out installationFilesStageTypeError))
            {
                installationFilesStageTypeSetting = null;
                installationFilesStageType = typeof (IFileInstallationFilesDataProcessingStage);
            }
            Type releaseNotesStageType;
            IReleaseNotesStageTypeDataProcessingSetting releaseNotesStageTypeSetting;
            ILocalizationData releaseNotesStageTypeError;
            // Same fallback pattern, defaulting to the file-based release notes contract. That
            // stage in turn requires its own acquire and stream provider type settings.
            if (!DataProcessingStage.GetSingleSettingValue<IReleaseNotesStageTypeDataProcessingSetting, Type>(settings, setting => setting.Type, type => type != null, out releaseNotesStageType, out releaseNotesStageTypeSetting, out releaseNotesStageTypeError))
            {
                releaseNotesStageTypeSetting = null;
                releaseNotesStageType = typeof (IFileReleaseNotesDataProcessingStage);
            }
            Type compactUpdateSourceStageType;
            ICompactUpdateSourceStageTypeDataProcessingSetting compactUpdateSourceStageTypeSetting;
            ILocalizationData compactUpdateSourceStageTypeError;
            // Same fallback pattern, defaulting to the no compact update source contract.
            if (!DataProcessingStage.GetSingleSettingValue<ICompactUpdateSourceStageTypeDataProcessingSetting, Type>(settings, setting => setting.Type, type => type != null, out compactUpdateSourceStageType, out compactUpdateSourceStageTypeSetting, out compactUpdateSourceStageTypeError))
            {
                compactUpdateSourceStageTypeSetting = null;
                compactUpdateSourceStageType = typeof (INoCompactUpdateSourceDataProcessingStage);
            }
            // Top-level order is software index, compact update source, software, then one
            // CustomParallelPipeline stage. That stage holds the icon stage and a
            // CustomSequentialPipeline of version index followed by another parallel stage. The
            // inner parallel stage holds installation files and a sequence of dependencies then
            // release notes, so release notes always comes after dependencies within its branch.
            this.Add(this._SimpleComponentModelService.GetExportedValue<ISoftwareIndexDataProcessingStage>(softwareIndexStageType), this._SimpleComponentModelService.GetExportedValue<ICompactUpdateSourceDataProcessingStage>(compactUpdateSourceStageType), this._SimpleComponentModelService.GetExportedValue<ISoftwareDataProcessingStage>(), new CustomParallelPipelineDataProcessingStage(this._SimpleComponentModelService.GetExportedValue<IIconDataProcessingStage>(), new CustomSequentialPipelineDataProcessingStage(this._SimpleComponentModelService.GetExportedValue<IVersionIndexDataProcessingStage>(versionIndexStageType), new CustomParallelPipelineDataProcessingStage(this._SimpleComponentModelService.GetExportedValue<IInstallationFilesDataProcessingStage>(installationFilesStageType), new CustomSequentialPipelineDataProcessingStage(this._SimpleComponentModelService.GetExportedValue<IDependenciesDataProcessingStage>(), this._SimpleComponentModelService.GetExportedValue<IReleaseNotesDataProcessingStage>(releaseNotesStageType))))));
            // The five type settings are stripped so that children receive only the remaining
            // ones. For example, 7 settings of which 2 are type settings leave 5. Except also
            // drops duplicate entries from the result.
            return base.SetupAsyncInt(settings.Except<IDataProcessingSetting>(new HashSet<IDataProcessingSetting>(new IDataProcessingSetting[5]
            {
                softwareIndexStageTypeSetting,
                versionIndexStageTypeSetting,
                installationFilesStageTypeSetting,
                releaseNotesStageTypeSetting,
                compactUpdateSourceStageTypeSetting
            })).ToArray<IDataProcessingSetting>(), cancellationToken);
        }

        protected override IReadOnlyList<IDataProcessingPart> GetNextStageParts(
          IDataProcessingStage prevStage,
          IReadOnlyList<IDataProcessingPart> prevStageInputParts,
          IDataProcessingStage nextStage)
        {
            return base.GetNextStageParts(prevStage, prevStageInputParts, nextStage);
        }

        /// <summary>
        /// Output settings are the input settings, passed on unchanged.
        /// </summary>
        protected override Task<IReadOnlyList<IDataProcessingSetting>> GetOutputSettingsAsync() => Task.FromResult<IReadOnlyList<IDataProcessingSetting>>(((IDataProcessingStage)this).InputSettings);

        /// <summary>
        /// The result is null until this stage completes. After that, only children that ran to
        /// completion contribute, in child order. For example, if the nested stage did not
        /// complete, the output holds only the software index and software parts. The compact
        /// update source parts are left out even when that stage completed.
        /// </summary>
        protected override Task<IReadOnlyList<IDataProcessingPart>> GetOutputPartsAsync() => this.Status != DataProcessingStatus.RanToCompletion ? Task.FromResult<IReadOnlyList<IDataProcessingPart>>(null) : Task.FromResult<IReadOnlyList<IDataProcessingPart>>(this.Stages.Where<IDataProcessingStage>(stage => stage.Status == DataProcessingStatus.RanToCompletion && !(stage is ICompactUpdateSourceDataProcessingStage)).SelectMany<IDataProcessingStage, IDataProcessingPart>(stage => stage.OutputParts).ToList<IDataProcessingPart>());
    }
}
