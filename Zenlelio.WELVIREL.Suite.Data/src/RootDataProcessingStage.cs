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
    /// Top-level stage that assembles the whole pipeline. Each configurable stage type falls back
    /// to a default when its setting is missing or null.
    /// </summary>
    [Export(typeof (IRootDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay("Name = {GetType().Name}, Status = {Status}, Stages.Count = {Stages.Count}, OutputParts[0].RelativePathArray.Count = {((ISoftwareDataProcessingPart)((IDataProcessingStage)this).OutputParts?[0]).RelativePathArray.Count}")]
    internal sealed class RootDataProcessingStage : SequentialPipelineDataProcessingStage, IRootDataProcessingStage, IDataProcessingStage, IAsyncDisposable
    {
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
            // Unlike the release notes stage, a missing setting here does not fault; the out
            // setting is cleared so the Except below has nothing to remove for it.
            if (!DataProcessingStage.GetSingleSettingValue<ISoftwareIndexStageTypeDataProcessingSetting, Type>(settings, (Func<ISoftwareIndexStageTypeDataProcessingSetting, Type>)(setting => setting.Type), (Predicate<Type>)(type => type != (Type)null), out softwareIndexStageType, out softwareIndexStageTypeSetting, out softwareIndexStageTypeError))
            {
                softwareIndexStageTypeSetting = (ISoftwareIndexStageTypeDataProcessingSetting)null;
                softwareIndexStageType = typeof (IFileSoftwareIndexDataProcessingStage);
            }
            Type versionIndexStageType;
            IVersionIndexStageTypeDataProcessingSetting versionIndexStageTypeSetting;
            ILocalizationData versionIndexStageTypeError;
            if (!DataProcessingStage.GetSingleSettingValue<IVersionIndexStageTypeDataProcessingSetting, Type>(settings, (Func<IVersionIndexStageTypeDataProcessingSetting, Type>)(setting => setting.Type), (Predicate<Type>)(type => type != (Type)null), out versionIndexStageType, out versionIndexStageTypeSetting, out versionIndexStageTypeError))
            {
                versionIndexStageTypeSetting = (IVersionIndexStageTypeDataProcessingSetting)null;
                versionIndexStageType = typeof (IFileVersionIndexDataProcessingStage);
            }
            Type installationFilesStageType;
            IInstallationFilesStageTypeDataProcessingSetting installationFilesStageTypeSetting;
            ILocalizationData installationFilesStageTypeError;
            if (!DataProcessingStage.GetSingleSettingValue<IInstallationFilesStageTypeDataProcessingSetting, Type>(settings, (Func<IInstallationFilesStageTypeDataProcessingSetting, Type>)(setting => setting.Type), (Predicate<Type>)(type => type != (Type)null), out installationFilesStageType, out installationFilesStageTypeSetting, out installationFilesStageTypeError))
            {
                installationFilesStageTypeSetting = (IInstallationFilesStageTypeDataProcessingSetting)null;
                installationFilesStageType = typeof (IFileInstallationFilesDataProcessingStage);
            }
            Type releaseNotesStageType;
            IReleaseNotesStageTypeDataProcessingSetting releaseNotesStageTypeSetting;
            ILocalizationData releaseNotesStageTypeError;
            if (!DataProcessingStage.GetSingleSettingValue<IReleaseNotesStageTypeDataProcessingSetting, Type>(settings, (Func<IReleaseNotesStageTypeDataProcessingSetting, Type>)(setting => setting.Type), (Predicate<Type>)(type => type != (Type)null), out releaseNotesStageType, out releaseNotesStageTypeSetting, out releaseNotesStageTypeError))
            {
                releaseNotesStageTypeSetting = (IReleaseNotesStageTypeDataProcessingSetting)null;
                releaseNotesStageType = typeof (IFileReleaseNotesDataProcessingStage);
            }
            Type compactUpdateSourceStageType;
            ICompactUpdateSourceStageTypeDataProcessingSetting compactUpdateSourceStageTypeSetting;
            ILocalizationData compactUpdateSourceStageTypeError;
            if (!DataProcessingStage.GetSingleSettingValue<ICompactUpdateSourceStageTypeDataProcessingSetting, Type>(settings, (Func<ICompactUpdateSourceStageTypeDataProcessingSetting, Type>)(setting => setting.Type), (Predicate<Type>)(type => type != (Type)null), out compactUpdateSourceStageType, out compactUpdateSourceStageTypeSetting, out compactUpdateSourceStageTypeError))
            {
                compactUpdateSourceStageTypeSetting = (ICompactUpdateSourceStageTypeDataProcessingSetting)null;
                compactUpdateSourceStageType = typeof (INoCompactUpdateSourceDataProcessingStage);
            }
            // Runs sequentially: software index, compact update source, software. Then icons run
            // in parallel with a chain of version index, followed by installation files in
            // parallel with a dependencies-then-release-notes chain. Dependencies must come before
            // release notes because the release notes stages read the dependencies part.
            this.Add(this._SimpleComponentModelService.GetExportedValue<ISoftwareIndexDataProcessingStage>(softwareIndexStageType), this._SimpleComponentModelService.GetExportedValue<ICompactUpdateSourceDataProcessingStage>(compactUpdateSourceStageType), this._SimpleComponentModelService.GetExportedValue<ISoftwareDataProcessingStage>(), (IDataProcessingStage) new CustomParallelPipelineDataProcessingStage(this._SimpleComponentModelService.GetExportedValue<IIconDataProcessingStage>(), (IDataProcessingStage) new CustomSequentialPipelineDataProcessingStage(this._SimpleComponentModelService.GetExportedValue<IVersionIndexDataProcessingStage>(versionIndexStageType), (IDataProcessingStage) new CustomParallelPipelineDataProcessingStage(this._SimpleComponentModelService.GetExportedValue<IInstallationFilesDataProcessingStage>(installationFilesStageType), (IDataProcessingStage) new CustomSequentialPipelineDataProcessingStage(this._SimpleComponentModelService.GetExportedValue<IDependenciesDataProcessingStage>(), this._SimpleComponentModelService.GetExportedValue<IReleaseNotesDataProcessingStage>(releaseNotesStageType))))));
            // The stage-type settings used here are removed before the rest are forwarded, so
            // sub-stages do not see them. Null entries from defaulted types match nothing in the
            // set.
            return base.SetupAsyncInt(((IEnumerable<IDataProcessingSetting>) settings).Except<IDataProcessingSetting>((IEnumerable<IDataProcessingSetting>) new HashSet<IDataProcessingSetting>((IEnumerable<IDataProcessingSetting>) new IDataProcessingSetting[5]
            {
                (IDataProcessingSetting) softwareIndexStageTypeSetting,
                (IDataProcessingSetting) versionIndexStageTypeSetting,
                (IDataProcessingSetting) installationFilesStageTypeSetting,
                (IDataProcessingSetting) releaseNotesStageTypeSetting,
                (IDataProcessingSetting) compactUpdateSourceStageTypeSetting
            })).ToArray<IDataProcessingSetting>(), cancellationToken);
        }

        /// <summary>
        /// Overridden only to delegate; it keeps a place to adjust the parts handed between stages.
        /// </summary>
        protected override IReadOnlyList<IDataProcessingPart> GetNextStageParts(
          IDataProcessingStage prevStage,
          IReadOnlyList<IDataProcessingPart> prevStageInputParts,
          IDataProcessingStage nextStage)
        {
            return base.GetNextStageParts(prevStage, prevStageInputParts, nextStage);
        }

        protected override Task<IReadOnlyList<IDataProcessingSetting>> GetOutputSettingsAsync() => Task.FromResult<IReadOnlyList<IDataProcessingSetting>>(((IDataProcessingStage)this).InputSettings);

        /// <summary>
        /// The result is gathered from every sub-stage that completed, except the compact update
        /// source stage, whose parts are left out of the result. Failed sub-stages add nothing
        /// rather than nulling the whole result.
        /// </summary>
        protected override Task<IReadOnlyList<IDataProcessingPart>> GetOutputPartsAsync() => this.Status != DataProcessingStatus.RanToCompletion ? Task.FromResult<IReadOnlyList<IDataProcessingPart>>((IReadOnlyList<IDataProcessingPart>)null) : Task.FromResult<IReadOnlyList<IDataProcessingPart>>((IReadOnlyList<IDataProcessingPart>)this.Stages.Where<IDataProcessingStage>((Func<IDataProcessingStage, bool>)(stage => stage.Status == DataProcessingStatus.RanToCompletion && !(stage is ICompactUpdateSourceDataProcessingStage))).SelectMany<IDataProcessingStage, IDataProcessingPart>((Func<IDataProcessingStage, IEnumerable<IDataProcessingPart>>)(stage => stage.OutputParts)).ToList<IDataProcessingPart>());
    }
}
