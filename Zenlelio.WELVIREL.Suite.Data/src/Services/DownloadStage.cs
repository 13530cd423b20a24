/*
 * Downloads the software's installation files that are missing locally or whose local checksum
 * differs from the expected hash. It does this through a job obtained from the download job
 * service. ExecuteAsync builds that job on a worker thread via CreateDownloadJob, then starts it
 * and maps the job's result onto State. Cancel can arrive before, during or after the build, so
 * State is checked for cancellation both before and after it. Progress has no field of its own: it
 * reads the job's progress and forwards the job's change events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Data.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data.Services
{
    internal class DownloadStage : InstallationStage<DownloadStage>, IInstallationStage, INotifyPropertyChanged
    {
        private readonly String _RequestingServiceName;
        private readonly ISoftwareExt _Software;
        private readonly IFileServiceContract _FileService;
        private readonly ICheckSumServiceContract _CheckSumService;
        private readonly IDownloadJobServiceContract _DownloadJobService;
        private readonly INotificationServiceContract _NotificationService;
        /// <summary>
        /// Null until CreateDownloadJob succeeds, which is why Cancel and GetProgress use
        /// null-conditional access.
        /// </summary>
        private IDownloadJob _DownloadJob;

        public DownloadStage(String requestingServiceName, ISoftwareExt software, IFileServiceContract fileService, ICheckSumServiceContract checkSumService,
            IDownloadJobServiceContract downloadJobService, INotificationServiceContract notificationService,
            ILoggerFactory loggerFactory, Func<Object> installedSoftware, Func<String> installedVersion, StageExecution executionCondition = StageExecution.WhenSuccessful) : 
            base(InstallationState.Download, loggerFactory, installedSoftware, installedVersion, executionCondition)
        {
            _RequestingServiceName = requestingServiceName ?? throw new ArgumentNullException(nameof(requestingServiceName));
            _Software = software ?? throw new ArgumentNullException(nameof(software));
            _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
            _CheckSumService = checkSumService ?? throw new ArgumentNullException(nameof(checkSumService));
            _DownloadJobService = downloadJobService ?? throw new ArgumentNullException(nameof(downloadJobService));
            _NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
        }

        public async Task<JobState> ExecuteAsync()
        {
            // A Cancel before any execution has already set DownloadCancelled, because State still
            // held the constructor's Download value; execution then returns Canceling without
            // creating a job.
            if (State == InstallationState.DownloadCancelled || State == InstallationState.DownloadCancelling)
            {
                Logger.LogDebug("Tried to executed already canceled download job for {software} {version}", InstalledSoftware, InstalledVersion);

                State = InstallationState.DownloadCancelled;

                return JobState.Canceling;
            }

            Logger.LogInformation("Preparing files for download for {software} {version}", InstalledSoftware, InstalledVersion);

            State = InstallationState.Downloading;

            // CreateDownloadJob reports failure only by setting State to Failed, so the check
            // below, rather than an exception, detects it.
            await Task.Factory.StartNew(CreateDownloadJob).ConfigureAwait(false);

            if (State == InstallationState.Failed)
            {
                _NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Warning, new ResourcesSerializableLocalizationData(LocalizationKey.NotificationTitleDownload),
                    new ResourcesSerializableLocalizationData(LocalizationKey.NotificationTextDownload, new StringSerializableLocalizationData(InstalledSoftware.ToString()))), true);

                return JobState.Failed;
            }

            Logger.LogInformation("Started download of files for {software} {version}", InstalledSoftware, InstalledVersion);

            try
            {
                // This second check covers a Cancel that arrived while the job was being built.
                // _DownloadJob may have been null at that moment, so the new job is cancelled here
                // before it starts.
                if (State == InstallationState.DownloadCancelled || State == InstallationState.DownloadCancelling)
                {
                    Logger.LogDebug("Tried to executed already canceled download job for {software} {version}", InstalledSoftware, InstalledVersion);

                    _DownloadJob.Cancel();

                    State = InstallationState.DownloadCancelled;

                    return JobState.Canceling;
                }

                // Subscribed before DownloadAsync so that progress changes during the download
                // reach this stage's listeners.
                _DownloadJob.PropertyChanged += OnDownloadJobPropertyChanged;

                JobState downloadState = await _DownloadJob.DownloadAsync().ConfigureAwait(false);

                if (downloadState == JobState.Failed)
                {
                    State = InstallationState.Failed;

                    _DownloadJob.ShowErrorNotification(_NotificationService, 
                        new ExtendedNotificationData(NotificationType.Warning, new ResourcesSerializableLocalizationData(LocalizationKey.NotificationTitleDownload),
                            new ResourcesSerializableLocalizationData(LocalizationKey.NotificationTextDownload, new StringSerializableLocalizationData(InstalledSoftware.ToString()))));
                }
                else if (downloadState == JobState.Canceling || State == InstallationState.DownloadCancelling)
                {
                    // Either the job reported Canceling, or Cancel ran during the download and
                    // left DownloadCancelling; both settle as DownloadCancelled.
                    State = InstallationState.DownloadCancelled;
                }
                else
                {
                    State = InstallationState.Finished;
                }
                
                // The job's result is returned unchanged. If Cancel runs during a download that
                // still completes, the caller receives Finished while State is DownloadCancelled.
                return downloadState;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Download failed for installation {software} - {version}", InstalledSoftware, InstalledVersion);

                _NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Warning, new ResourcesSerializableLocalizationData(LocalizationKey.NotificationTitleDownload),
                    new ResourcesSerializableLocalizationData(LocalizationKey.NotificationTextDownload, new StringSerializableLocalizationData(InstalledSoftware.ToString()))), true);

                State = InstallationState.Failed;

                return JobState.Failed;
            }
            finally
            {
                Logger.LogInformation("Finished download of files for {software} {version}", InstalledSoftware, InstalledVersion);
            }
        }

        public void Cancel()
        {
            Logger.LogInformation("Canceling download of files for {software} {version}", InstalledSoftware, InstalledVersion);

            _DownloadJob?.Cancel();

            // Download means ExecuteAsync has not run yet, so the stage is cancelled outright. Any
            // other state becomes DownloadCancelling, which ExecuteAsync's checks turn into
            // DownloadCancelled.
            State = State == InstallationState.Download ? InstallationState.DownloadCancelled : InstallationState.DownloadCancelling;
        }

        /// <summary>
        /// Selects the files to fetch and creates the job with a verification callback. Only files
        /// with both a non-blank hash and a non-blank local path enter the lookup map, keyed by
        /// local path and ignoring case.
        /// </summary>
        private void CreateDownloadJob()
        {
            // Calculate the hash value later at download time.

            Dictionary<String, String> expectedHashByLocalPath = _Software.InstallationFiles.Files.Where(f => !String.IsNullOrWhiteSpace(f.Hash) && !String.IsNullOrWhiteSpace(f.LocalPath)).ToDictionary(f => f.LocalPath, f => f.Hash, StringComparer.OrdinalIgnoreCase);

            // The hash map is built before this try. An exception there, such as ToDictionary
            // rejecting two local paths equal ignoring case, escapes this method, faults the task
            // awaited in ExecuteAsync and reaches that method's caller, because that await sits
            // outside ExecuteAsync's try.
            try
            {
                (String remotePath, String localPath)[] files = _Software.InstallationFiles.Files.Where(file =>
                {
                    // A file already present is kept only if its checksum matches. For example,
                    // local "ab12" and expected "AB12" compare equal ignoring case, so the file is
                    // skipped; an empty checksum or any difference queues it again.
                    if (_FileService.Exists(file.LocalPath))
                    {
                        String localHash = _CheckSumService.CalculateCheckSum(file.LocalPath);
                        if (String.IsNullOrEmpty(localHash))
                        {
                            Logger.LogWarning("Calculated hash value of local file {file} - {localHash} was empty. Re-downloading file", file.LocalPath, localHash);
                            return true;
                        }
                        if (String.Compare(localHash, file.Hash, StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            Logger.LogWarning("Hash value of local file {file} - {localHash} differs from expected {expectedHash}. Re-downloading file", file.LocalPath, localHash, file.Hash);
                            return true;
                        }
                        Logger.LogDebug("Skipping file {file} for download because it already exists", file.LocalPath);
                        return false;
                    }

                    Logger.LogDebug("Added file {file} for download from {remotePath}", file.LocalPath, file.RemotePath);
                    return true;
                }).Select(file => (file.RemotePath, file.LocalPath)).ToArray();

                // The callback receives a downloaded file path. It returns null when no expected
                // hash is known for that path, false when the checksum comes back blank, and
                // otherwise whether the two hashes match ignoring case.
                _DownloadJob = _DownloadJobService.CreateDownloadJob(_RequestingServiceName, true, filePath =>
                {
                    if (!expectedHashByLocalPath.TryGetValue(filePath, out String expectedHash))
                    {
                        return null;
                    }

                    String actualHash = _CheckSumService.CalculateCheckSum(filePath);
                    if (String.IsNullOrWhiteSpace(actualHash))
                    {
                        return false;
                    }

                    return String.Equals(actualHash, expectedHash, StringComparison.InvariantCultureIgnoreCase);
                }, files);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to create download job for {software} {version}", InstalledSoftware, InstalledVersion);

                // This is the only failure signal ExecuteAsync gets; it then adds the download
                // warning and returns Failed.
                State = InstallationState.Failed;
            }
        }

        private void OnDownloadJobPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The stage's Progress has no setter, so a Progress change on the job is re-raised
            // here under the same property name.
            if (e.PropertyName == nameof(Progress))
            {
                OnPropertyChanged(nameof(Progress));
            }
        }

        private Double GetProgress()
        {
            // Without a job, progress is full once the stage is cancelled or cancelling and 0
            // otherwise; for example, a stage cancelled before execution reports 100.
            return _DownloadJob?.Progress ?? (State == InstallationState.DownloadCancelled || State == InstallationState.DownloadCancelling ? FULL_PROGRESS_VALUE : 0);
        }

        public Double Progress
        {
            get
            {
                return GetProgress();
            }
        }
    }
}
