/*
 * Acts as the factory and registry for download jobs. Every CreateDownloadJob overload ends in one
 * that picks a FileCopyJob or an HttpClientDownloadJob from the shape of the remote paths,
 * subscribes to the job's property changes and records it in _ActiveDownloads. A job leaves that
 * list when its JobState moves past Pending and InProgress, or when Dispose cancels every job and
 * clears the list. Each read or write of the list happens while holding _Semaphore, which the
 * public methods take synchronously and the job event handler takes asynchronously.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[Export(typeof(IDownloadJobServiceContract))]
[ExcludeFromCodeCoverage]
internal sealed class DownloadJobService : NotifyPropertyChanged, IDownloadJobServiceContract
{
  #region Fields

  private readonly ILoggerFactory _LoggerFactory;
  private readonly ITelemetryLoggerFactory _TelemetryLoggerFactory;
  private readonly IFileServiceContract _FileService;
  private readonly IDirectoryServiceContract _DirectoryService;
  private readonly IDriveInfoServiceContract _DriveInfoService;
  private readonly IEnvironmentServiceContract _EnvironmentService;
  private readonly ICheckSumServiceContract _CheckSumService;
  private readonly IHttpServiceContract _HttpService;

  private readonly ILogger<DownloadJobService> _Logger;

  /// <summary>
  /// It has one slot, so it works as a lock over _ActiveDownloads, and unlike a C# lock statement
  /// it can be awaited, which OnJobPropertyChanged needs.
  /// </summary>
  private readonly SemaphoreSlim _Semaphore = new(initialCount: 1, maxCount: 1);
  private readonly List<IDownloadJob> _ActiveDownloads = [];
  #endregion

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the DownloadJobService class.
  /// </summary>
  [ImportingConstructor]
  public DownloadJobService(
    [Import] ILoggerFactory loggerFactory,
    [Import] ITelemetryLoggerFactory telemetryLoggerFactory,
    [Import] IFileServiceContract fileService,
    [Import] IDirectoryServiceContract directoryService,
    [Import] IDriveInfoServiceContract driveInfoService,
    [Import] IEnvironmentServiceContract environmentService,
    [Import] ICheckSumServiceContract checkSumService,
    [Import] IHttpServiceContract httpService)
  {
    _LoggerFactory = loggerFactory;
    _TelemetryLoggerFactory = telemetryLoggerFactory;
    _FileService = fileService;
    _DirectoryService = directoryService;
    _DriveInfoService = driveInfoService;
    _EnvironmentService = environmentService;
    _CheckSumService = checkSumService;
    _HttpService = httpService;
    _Logger = new Logger<DownloadJobService>(_LoggerFactory);
    _Logger.LogTrace("Service is started");
  }

  #endregion

  #region IDownloadJobServiceContract

  #region IDisposable members

  public void Dispose()
  {
    try
    {
      WaitForSemaphore();
      _Logger.LogInformation("Canceling all ({downloadCount}) active downloads", _ActiveDownloads.Count);
      // Cancels a copy of the list. If a Cancel raises a JobState change, the handler's
      // asynchronous wait queues behind the semaphore held here, so its removal runs only after
      // the release and finds the list already cleared.
      _ActiveDownloads.ToList().ForEach(job => job.Cancel());
      _ActiveDownloads.Clear();
    }
    finally
    {
      ReleaseSemaphore();
    }
  }

  #endregion

  #region IDownloadJobServiceContract members

  public IDownloadJob CreateDownloadJob(string requestingServiceName, string remoteFilePath, string localFilePath)
  {
    // The defaults are to fail on file errors, log missing files and use no integrity validator.
    return CreateDownloadJob(requestingServiceName, true, null, true, (remoteFilePath, localFilePath));
  }

  public IDownloadJob CreateDownloadJob(string requestingServiceName, bool failOnFileErrors, Func<string, bool?> integrityValidator, params (string remoteFilePath, string localFilePath)[] filesToDownload)
  {
    return CreateDownloadJob(requestingServiceName, failOnFileErrors, integrityValidator, true, filesToDownload);
  }

  public IDownloadJob CreateDownloadJob(string requestingServiceName, bool failOnFileErrors, bool logMissingFiles, Func<string, bool?> integrityValidator, params (string remoteFilePath, string localFilePath)[] filesToDownload)
  {
    // Only the position of logMissingFiles differs from the overload below, which all the others
    // call.
    return CreateDownloadJob(requestingServiceName, failOnFileErrors, integrityValidator, logMissingFiles, filesToDownload);
  }

  public IDownloadJob CreateDownloadJob(string requestingServiceName, bool failOnFileErrors, Func<string, bool?> integrityValidator, bool logMissingFiles, params (string remoteFilePath, string localFilePath)[] filesToDownload)
  {
    try
    {
      WaitForSemaphore();

      IDownloadJob job;

      // An empty filesToDownload passes All and yields a FileCopyJob with zero files.
      // failOnFileErrors and logMissingFiles reach only this branch, and integrityValidator
      // reaches only the HTTP branch.
      if (filesToDownload.All(file => Path.IsPathFullyQualified(file.remoteFilePath)))
      {
        // All file paths are fully qualified -> use file copy job
        job = new FileCopyJob(requestingServiceName, _LoggerFactory, _FileService, _DirectoryService, failOnFileErrors, logMissingFiles, filesToDownload);
      }
      else
      {
        // This is reached when at least one path is not fully qualified. Every entry must then
        // parse as an absolute URI, so a set that mixes local paths with URLs goes to the HTTP job
        // only if each local path also parses that way.
        if (filesToDownload.Any(file => !Uri.TryCreate(file.remoteFilePath, UriKind.Absolute, out _)))
        {
          // If one file is no fully qualified path and not a valid Uri -> abort
          _Logger.LogError("One or more files requested for download do not have a valid URI");
          // The finally block still releases the semaphore on this early return, and the caller
          // gets null rather than an exception.
          return null;
        }

        // If no file is a fully qualified path we assume the requested paths are valid Uris -> use HttpClient job
        job = new HttpClientDownloadJob(requestingServiceName, _LoggerFactory, _TelemetryLoggerFactory, _HttpService, _DirectoryService, _DriveInfoService, _EnvironmentService, _CheckSumService, _FileService, integrityValidator, filesToDownload);
      }

      job.PropertyChanged += OnJobPropertyChanged;

      _ActiveDownloads.Add(job);
      return job;

    }
    finally
    {
      ReleaseSemaphore();
    }
  }

  #endregion

  public void ClearAllJobs()
  {

  }

  /// <summary>
  /// Removes a job once it reports any JobState other than Pending or InProgress, such as the
  /// Completed, Canceled, Warning or ValidationError that FileCopyJob ends in.
  /// </summary>
  private async void OnJobPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
  {
    if (sender is IDownloadJob job
        && string.Equals(e.PropertyName, nameof(IDownloadJob.JobState), StringComparison.InvariantCulture)
        && job.JobState != JobState.Pending
        && job.JobState != JobState.InProgress)
    {
      try
      {
        // After ConfigureAwait(false) the removal may run on any thread, so its ordering with
        // other list access comes only from the semaphore.
        await WaitForSemaphoreAsync().ConfigureAwait(false);
        _ActiveDownloads.Remove(job);
      }
      finally
      {
        ReleaseSemaphore();
      }
    }
  }
  #endregion

  #region Private helpers

  private void ReleaseSemaphore()
  {
    _Semaphore.Release();
  }

  private async Task WaitForSemaphoreAsync()
  {
    await _Semaphore.WaitAsync().ConfigureAwait(false);
  }

  private void WaitForSemaphore()
  {
    _Semaphore.Wait();
  }

  #endregion
}
