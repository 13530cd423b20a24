/*
 * A download job: DownloadAsync runs it and yields a JobState, Cancel stops it, and its progress,
 * file counts, errors and remote file list are observable.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IDownloadJob : INotifyPropertyChanged
    {
        Task<JobState> DownloadAsync();
        
        void ShowErrorNotification<TNotificationData>(INotificationServiceContract notificationService, TNotificationData defaultNotificationData)
            where TNotificationData : BaseNotificationData;

        void Cancel();

        double Progress { get; }

        /// <summary>
        /// FileCount and FilesTransferred are unsigned counts that together give progress in files,
        /// for example 3 of 10.
        /// </summary>
        uint FileCount { get; }

        uint FilesTransferred { get; }

        JobState JobState { get; }

        IEnumerable<DownloadError> ErrorMessages { get; }

        IReadOnlyList<string> RemoteFilesToBeTransferred { get; }
    }
}
