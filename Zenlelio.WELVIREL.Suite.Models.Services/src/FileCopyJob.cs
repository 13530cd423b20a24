/*
 * Provides a download job that copies files through the file and directory services instead of
 * fetching them over HTTP. The constructor fixes the source and destination pairs and seeds the
 * list of pending remote paths. DownloadAsync then copies them one at a time on a background task
 * and updates Progress, FilesTransferred and that list after each file, whether the copy succeeded
 * or not. Cancel only changes JobState, which the copy loop checks before each file, and the final
 * JobState comes from the loop's errors or from that cancellation.
 */
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal class FileCopyJob : NotifyPropertyChanged, IDownloadJob
{
  #region Fields

  private readonly (string remoteFilePath, string localFilePath)[] _FilesToCopy;
  private double _Progress;
  private uint _FilesTransferred;
  private readonly ThreadSafeObservableCollection<string> _RemoteFilesToBeTransferred;
  private JobState _JobState;
  private readonly List<DownloadError> _ErrorMessages = [];

  private readonly ILogger<FileCopyJob> _Logger;
  private readonly string _RequestingServiceName;
  private readonly IFileServiceContract _FileService;
  private readonly IDirectoryServiceContract _DirectoryService;
  private readonly bool _FailOnFileErrors;
  private readonly bool _LogMissingFiles;

  #endregion

  #region Constructor

  public FileCopyJob(string requestingServiceName, ILoggerFactory loggerFactory, IFileServiceContract fileService, IDirectoryServiceContract directoryService, bool failOnFileErrors, bool logMissingFiles, params (string remoteFilePath, string localFilePath)[] filesToCopy)
  {
    // A null name throws here, before any field is set. An empty name passes this check and is
    // rejected further down, after the logger has been built.
    ArgumentNullException.ThrowIfNull(requestingServiceName);
    _RequestingServiceName = requestingServiceName;
    _FileService = fileService;
    _DirectoryService = directoryService;
    _Logger = new Logger<FileCopyJob>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
    _FailOnFileErrors = failOnFileErrors;
    _LogMissingFiles = logMissingFiles;

    _FilesToCopy = filesToCopy ?? throw new ArgumentNullException(nameof(filesToCopy));
    // Starts with every remote path. Entries are removed in the loop's finally block, so an
    // uncanceled run leaves the list empty even when some copies failed.
    _RemoteFilesToBeTransferred = new ThreadSafeObservableCollection<string>(_FilesToCopy.Select(tuple => tuple.remoteFilePath), null);
    FileCount = (uint)filesToCopy.Length;
    if (string.IsNullOrEmpty(requestingServiceName))
    {
      throw new ArgumentException("An empty service name is not allowed.", nameof(requestingServiceName));
    }
    _Logger.LogTrace("Service is started");
  }

  #endregion

  #region IDownloadJob

  #region Error notification

  public void ShowErrorNotification<TNotificationData>(INotificationServiceContract notificationService, TNotificationData defaultNotificationData) where TNotificationData : BaseNotificationData
  {
    // Picks the AddNotification overload that matches the runtime type, and any other
    // BaseNotificationData subtype is ignored.
    switch (defaultNotificationData)
    {
      case NotificationData data:
        {
          notificationService.AddNotification(data, true);
          break;
        }
      case ExtendedNotificationData extendedData:
        notificationService.AddNotification(extendedData, true);
        break;

    }
  }

  #endregion

  #region IDownloadJob members

  public void Cancel()
  {
    _Logger.LogInformation("{requestingServiceName}: Job cancellation requested", _RequestingServiceName);
    // This does not interrupt a copy that is already running, because the loop only sees the new
    // state before it starts the next file.
    JobState = JobState.Canceled;
  }

  public async Task<JobState> DownloadAsync()
  {
    JobState = JobState.InProgress;
    Progress = 0;
    // Starts as Completed, the value a finished HttpClientDownloadJob ends in, and is only set to
    // Canceled, Warning or an error state inside the loop.
    var endState = JobState.Completed;

    _Logger.LogInformation("{requestingServiceName}: File copy job started with {fileCount} files to copy", _RequestingServiceName, FileCount);

    // The copies run synchronously inside a StartNew task, so the property setters in the loop run
    // on that task's thread. ConfigureAwait(false) lets the code after it resume on any thread.
    await Task.Factory.StartNew(() =>
    {
      foreach (var (sourceFile, destinationFile) in _FilesToCopy)
      {
        if (JobState == JobState.Canceled)
        {
          endState = JobState.Canceled;
          return;
        }
        try
        {
          var destinationFolder = Path.GetDirectoryName(destinationFile);
          if (!_DirectoryService.Exists(destinationFolder))
          {
            _DirectoryService.CreateDirectory(destinationFolder);
          }
          _Logger.LogDebug("{requestingServiceName}: Copy file {sourceFile} --> {destinationFile}", _RequestingServiceName, sourceFile, destinationFile);
          _FileService.Copy(sourceFile, destinationFile, true);
        }
        catch (Exception ex)
        {
          // A failure does not stop the loop, so later files are still copied. A later
          // cancellation check overwrites this state with Canceled.
          endState = _FailOnFileErrors ? JobState.ValidationError : JobState.Warning;
          if (_LogMissingFiles)
          {
            _Logger.LogError(ex, "{requestingServiceName} Failed to copy file {sourceFile} --> {destinationFile}", _RequestingServiceName, sourceFile, destinationFile);
          }
          _ErrorMessages.Add(new DownloadError { ErrorMessage = ex.Message, File = sourceFile });
        }
        finally
        {
          _RemoteFilesToBeTransferred.Remove(sourceFile);
          FilesTransferred++;
          // Counts files handled, not bytes. With a FileCount of 4, after the third file the value
          // is 100.0 / 4 * 3 = 75.
          Progress = 100.0 / FileCount * FilesTransferred;
        }
      }
    }).ConfigureAwait(false);

    // Replaces the InProgress state set at the start. With zero files the loop never runs, so the
    // job ends Completed with Progress at 0.
    JobState = endState;

    _Logger.LogInformation("{requestingServiceName}: File copy completed with JobState {jobState}", _RequestingServiceName, JobState);
    return JobState;
  }

  #endregion
  #endregion

  #region Properties

  public double Progress
  {
    get { return _Progress; }
    private set { SetProperty(ref _Progress, value, nameof(Progress)); }
  }

  public uint FileCount { get; }

  public uint FilesTransferred
  {
    get { return _FilesTransferred; }
    private set { SetProperty(ref _FilesTransferred, value, nameof(FilesTransferred)); }
  }

  public JobState JobState
  {
    get { return _JobState; }
    private set { SetProperty(ref _JobState, value, nameof(JobState)); }
  }

  /// <summary>
  /// Exposes the live error list, which gains one entry for each failed copy, including failures
  /// that are not logged when _LogMissingFiles is false.
  /// </summary>
  public IEnumerable<DownloadError> ErrorMessages => _ErrorMessages;

  public IReadOnlyList<string> RemoteFilesToBeTransferred => _RemoteFilesToBeTransferred;

  #endregion
}
