/*
 * Runs an ordered list of installation stages for one piece of software and keeps an encrypted
 * snapshot of its progress in the working directory, so that a restarted application can pick the
 * installation up again. ExecuteAsync walks the stages from _CurrentIndex. It saves a snapshot
 * before each stage, mirrors the running stage's progress and state through its PropertyChanged
 * event, and folds each stage result into an overall outcome that decides which later stages still
 * run. Deserialize rebuilds an instance from that snapshot. The rebuilt instance has no stages or
 * services until Initialize is called, so Initialize must come before ExecuteAsync.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using static System.Math;

namespace Zenlelio.WELVIREL.Suite.Data.Services
{
    /// <summary>
    /// Class that represents an installation of a given <see cref="SoftwareType"/>
    /// </summary>
    [Serializable]
    internal class SoftwareInstallation : NotifyPropertyChanged, ISoftwareInstallation, ISerializable
    {
        #region fields

        private IEnumerable<IInstallationStage> _Stages;
        private IDataEncryptionServiceContract _DataEncryptionService;
        private IFileServiceContract _FileService;
        private IDirectoryServiceContract _DirectoryService;
        private IInstallationStage _CurrentStage;
        /// <summary>
        /// Index of the next stage to run. It survives snapshots, so ExecuteAsync resumes from here
        /// instead of from zero.
        /// </summary>
        private int _CurrentIndex = 0;
        private double _Progress;
        private double _OverallProgress;
        private InstallationState _State;
        private ILogger<SoftwareInstallation> _Logger;
        #endregion
        #region ctor

        public SoftwareInstallation(
            string workingDirectory,
            IEnumerable<IInstallationStage> stages,
            IDataEncryptionServiceContract dataEncryptionService,
            string installedFullVersion,
            ISoftware software,
            IFileServiceContract fileService,
            IDirectoryServiceContract directoryService,
            ILoggerFactory loggerFactory)
        {
            ArgumentNullException.ThrowIfNull(loggerFactory);

            _Stages = stages ?? throw new ArgumentNullException(nameof(stages));
            _DataEncryptionService = dataEncryptionService ?? throw new ArgumentNullException(nameof(dataEncryptionService));
            Software = software ?? throw new ArgumentNullException(nameof(software));
            _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
            _DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
            WorkingDirectory = workingDirectory ?? throw new ArgumentNullException(nameof(workingDirectory));
            InstalledFullVersion = installedFullVersion ?? throw new ArgumentNullException(nameof(installedFullVersion));

            // These identity values are copied into get-only properties so they are written to the
            // snapshot and restored without needing an ISoftware instance.
            SoftwareIndexType = software.Type;
            SoftwareName = software.Name;
            InstalledMajorVersion = software.MajorVersion;
            InstalledDisplayMajorVersion = software.DisplayMajorVersion;

            _Logger = new Logger<SoftwareInstallation>(loggerFactory);
        }

        protected SoftwareInstallation(SerializationInfo info, StreamingContext context)
        {
            SoftwareIndexType = (SoftwareType)info.GetInt32(nameof(SoftwareIndexType));
            State = (InstallationState)info.GetInt32(nameof(State));
            StateProgress = info.GetDouble(nameof(StateProgress));
            OverallProgress = info.GetDouble(nameof(OverallProgress));
            // The snapshot is written just before a stage runs, so the stored index is the stage
            // that was starting. Adding one makes a resumed run continue with the stage after it.
            // For example, a stored 2 resumes at 3.
            _CurrentIndex = info.GetInt32("_CurrentIndex") + 1;
            InstalledFullVersion = info.GetString(nameof(InstalledFullVersion));
            InstalledMajorVersion = info.GetString(nameof(InstalledMajorVersion));
            InstalledDisplayMajorVersion = info.GetString(nameof(InstalledDisplayMajorVersion));
            SoftwareName = info.GetString(nameof(SoftwareName));
            WorkingDirectory = info.GetString(nameof(WorkingDirectory));
        }

        /// <summary>
        /// Supplies the collaborators that the snapshot constructor cannot restore.
        /// WorkingDirectory and the version and identity values are left as the snapshot set them.
        /// </summary>
        public void Initialize(IEnumerable<IInstallationStage> stages,
            IDataEncryptionServiceContract dataEncryptionService,
            ISoftware software,
            IFileServiceContract fileService,
            IDirectoryServiceContract directoryService,
            ILoggerFactory loggerFactory)
        {
            ArgumentNullException.ThrowIfNull(loggerFactory);

            _Stages = stages ?? throw new ArgumentNullException(nameof(stages));
            _DataEncryptionService = dataEncryptionService ?? throw new ArgumentNullException(nameof(dataEncryptionService));
            _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
            _DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
            Software = software ?? throw new ArgumentNullException(nameof(software));

            _Logger = new Logger<SoftwareInstallation>(loggerFactory);
        }
        #endregion

        #region ISoftwareInstallation

        public double OverallProgress
        {
            get { return _OverallProgress; }
            private set
            {
                SetProperty(ref _OverallProgress, value);
            }
        }

        public double StateProgress
        {
            get { return _Progress; }
            private set
            {
                SetProperty(ref _Progress, value);
            }
        }

        /// <summary>
        /// Path to working directory of installation
        /// </summary>
        public string WorkingDirectory { get; }

        public ISoftware Software { get; private set; }

        public InstallationState State
        {
            get { return _State; }
            private set
            {
                SetProperty(ref _State, value);
            }
        }

        /// <summary>
        /// Reads through Software, which stays null on a deserialized instance until Initialize
        /// runs.
        /// </summary>
        public IReadOnlyDictionary<SuiteCulture, string> InstalledSoftware => Software.OneLineDisplayName;

        /// <summary>
        /// Full version of installed software (e.g. 6.2.3.456)
        /// </summary>
        public string InstalledFullVersion { get; }

        /// <summary>
        /// Major version of installed software (e.g. 6.2). This is intended as a technical identifier for suite.
        /// </summary>
        public string InstalledMajorVersion { get; }

        /// <summary>
        /// Major version of installed software (e.g. 6.2.3). 
        /// This major version aims on displaying to the user only
        /// </summary>
        public string InstalledDisplayMajorVersion { get; }

        public SoftwareType SoftwareIndexType { get; }

        public string SoftwareName { get; }

        /// <summary>
        /// Same path that Deserialize reads from, so both must keep building it from
        /// WorkingDirectory and the class name.
        /// </summary>
        private string SerializedFileName => Path.Combine(WorkingDirectory, nameof(SoftwareInstallation));
        #endregion

        #region public methods
        /// <summary>
        /// Returns Failed or Abort when a stage failed or aborted. Otherwise it returns
        /// WarningAndRebootRequired, Warning or Continue, with a reboot ranking above a plain
        /// warning. A CompletedCanled stage state ends the run at once with that stage's result.
        /// </summary>
        public async Task<JobState> ExecuteAsync()
        {
            _Logger.LogDebug("Started execution of installation stages for software type {type} in working directory {workingDirectory}", SoftwareIndexType, WorkingDirectory);

            var steps = _Stages.ToArray();

            // Each stage is worth an equal share of 100. With 4 stages the share is 25, and
            // resuming at index 3 starts OverallProgress at 75. With no stages the share is
            // infinite and the start value is NaN, but the loop is skipped and the end sets 100.
            var overallProgress = 100d / steps.Length;
            StateProgress = 0d;
            OverallProgress = overallProgress * _CurrentIndex;

            // Tracks the outcome so far and selects which stages still qualify. It starts as
            // Continue, becomes Abort after an aborting stage and becomes Fallback after a failing
            // one.
            StageExecution overallResult = StageExecution.Continue;

            // check for warnings and reboot
            bool? rebootRequired = false, hasWarnings = false;

            for (; _CurrentIndex < steps.Length; _CurrentIndex++)
            {
                _Logger.LogDebug("Executing stage index {index}", _CurrentIndex);

                try
                {
                    _CurrentStage = steps[_CurrentIndex];

                    // skip steps with contrary execution instruction
                    if (_CurrentStage.ExecutionCondition != StageExecution.Always && _CurrentStage.ExecutionCondition != overallResult)
                        continue;

                    // Subscribed only for this stage's run. The finally block detaches it on every
                    // path, including continue and a thrown exception.
                    _CurrentStage.PropertyChanged += OnCurrentStagePropertyChanged;

                    State = _CurrentStage.State;
                    // Written before the stage executes. If the process dies mid-stage,
                    // Deserialize finds this state.
                    Serialize(); // make snapshot before executing stage to succeed an application crash during execution

                    var result = await _CurrentStage.ExecuteAsync().ConfigureAwait(false);
                    State = _CurrentStage.State;
                    OverallProgress += overallProgress;

                    _Logger.LogDebug("Finished stage execution with index {index} and result {state}. Overall progress is {progress}", _CurrentIndex, State, OverallProgress);

                    // These four results move on to the next stage. A continue inside try still
                    // passes through finally.
                    switch (result)
                    {
                        case JobState.WarningAndRebootRequired:
                            rebootRequired = true;
                            hasWarnings = true;
                            continue;

                        case JobState.Warning:
                            hasWarnings = true;
                            continue;

                        case JobState.Continue:
                            continue;

                        case JobState.Abort:
                            overallResult = StageExecution.Abort;
                            continue;
                    }

                    // Any other result reaches this point. A stage that ended as cancelled ends
                    // the whole run with its result.
                    if (State == InstallationState.CompletedCanled)
                    {
                        return result;
                    }

                    // Any other outcome is treated as a failure. The loop keeps going so Always
                    // and Fallback stages can still run.
                    overallResult = StageExecution.Fallback;
                    State = InstallationState.Failed;
                }
                catch (Exception e)
                {
                    State = InstallationState.Failed; // mark state as failed
                    _Logger.LogError(e, "Stage index {index} crashed for software type {type}", _CurrentIndex, SoftwareIndexType);
                    // Rethrows after logging. State stays Failed and the loop index is not
                    // advanced.
                    throw;
                }
                finally
                {

                    _CurrentStage.PropertyChanged -= OnCurrentStagePropertyChanged;
                }

            }


            // Maps the accumulated outcome to the final state. Only a run with no failure or abort
            // reaches the completion code below.
            switch (overallResult)
            {
                case StageExecution.Fallback:
                    State = InstallationState.Failed;
                    return JobState.Failed;

                case StageExecution.Abort:
                    State = InstallationState.Abort;
                    return JobState.Abort;
            }

            State = InstallationState.Completed;
            _CurrentStage = null;
            StateProgress = 100;
            OverallProgress = 100;

            _Logger.LogDebug("Finished execution of installation stages for software type {type}", SoftwareIndexType);

            if (rebootRequired == true) return JobState.WarningAndRebootRequired;
            if (hasWarnings == true) return JobState.Warning;

            return JobState.Continue;
        }

        /// <summary>
        /// Returns null when no snapshot file exists or decryption yields null. The second case is
        /// also reported through telemetry. The returned instance must be given its stages and
        /// services through Initialize before it runs.
        /// </summary>
        public static SoftwareInstallation Deserialize(IDataEncryptionServiceContract encryptionService, IFileServiceContract fileService, string workingDirectory, ITelemetryLogger telemetryLogger)
        {
            ArgumentNullException.ThrowIfNull(encryptionService);
            ArgumentNullException.ThrowIfNull(fileService);

            var path = Path.Combine(workingDirectory, nameof(SoftwareInstallation));
            if (fileService.Exists(path))
            {
                var serialized = fileService.ReadAllBytes(path);
                var decrypted = encryptionService.Decrypt(serialized, true);
                if (decrypted == null)
                {
                    telemetryLogger.LogError(TelemetryEventIds.DataEncryptionId, "Decryption of installation failed");
                    return null;
                }

                // The JSON carries the same named values that GetObjectData writes and the
                // protected constructor reads.
                return JsonConvert.DeserializeObject<SoftwareInstallation>(decrypted);
            }
            return null;
        }

        /// <summary>
        /// Forwards the cancel to the running stage, if any. An installation still Idle has not
        /// started, so it goes straight to Abort. Otherwise it moves to Cancling until the stage
        /// reports its own final state.
        /// </summary>
        public void Cancel()
        {
            _CurrentStage?.Cancel();
            State = State == InstallationState.Idle ? InstallationState.Abort : InstallationState.Cancling;
        }

        /// <summary>
        /// The names written here must match those read by the protected constructor.
        /// nameof(_CurrentIndex) yields the same string as the literal read there.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(SoftwareIndexType), (int)SoftwareIndexType);
            info.AddValue(nameof(State), (int)State);
            info.AddValue(nameof(StateProgress), StateProgress);
            info.AddValue(nameof(OverallProgress), OverallProgress);
            info.AddValue(nameof(_CurrentIndex), _CurrentIndex);
            info.AddValue(nameof(InstalledFullVersion), InstalledFullVersion);
            info.AddValue(nameof(InstalledMajorVersion), InstalledMajorVersion);
            info.AddValue(nameof(InstalledDisplayMajorVersion), InstalledDisplayMajorVersion);
            info.AddValue(nameof(SoftwareName), SoftwareName);
            info.AddValue(nameof(WorkingDirectory), WorkingDirectory);
        }

        /// <summary>
        /// Any state not listed in IsFinished, including Cancling, counts as active.
        /// </summary>
        public bool IsActive()
        {
            return !IsFinished();
        }

        public bool IsFinished()
        {
            return State switch
            {
                InstallationState.Completed or
                InstallationState.CompletedCanled or
                InstallationState.Failed or
                InstallationState.Abort => true,
                _ => false
            };
        }

        /// <summary>
        /// Only Idle, Installing and Verifying allow a cancel. A run already Cancling or finished
        /// returns false.
        /// </summary>
        public bool CanCancel()
        {
            return State switch
            {
                InstallationState.Idle or
                InstallationState.Installing or
                InstallationState.Verifying => true,
                _ => false
            };
        }
        #endregion

        #region private methods

        private void Serialize()
        {
            // The snapshot is JSON, encrypted before it is written. The directory is created first
            // so the write has a place to land on a first run.
            var serializedInstallation = JsonConvert.SerializeObject(this);

            byte[] encrypted = _DataEncryptionService.Encrypt(serializedInstallation);
            _DirectoryService.CreateDirectory(WorkingDirectory);
            _FileService.WriteAllBytes(SerializedFileName, encrypted);
        }

        private void OnCurrentStagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to Progress and State changes from a stage, so the installation's
            // StateProgress and State track the running stage while it executes.
            if (sender is IInstallationStage stage && e.PropertyName is nameof(IInstallationStage.Progress) or nameof(IInstallationStage.State))
            {
                StateProgress = stage.Progress;
                State = stage.State;
            }
        }
        #endregion
    }
}
