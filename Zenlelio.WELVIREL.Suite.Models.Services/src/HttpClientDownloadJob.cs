/*
 * Downloads a set of remote files to local paths in parallel, reporting combined progress, one
 * final job state and the collected errors. The outer job builds one FileDownloadJob per (remote,
 * local) pair. All of them share one HTTP client, one retry policy and one cancellation token, and
 * each file's end state is folded into a single result under a lock. Each file job sends a GET,
 * made conditional with ETag and Last-Modified values kept in a per-URL cache directory when a
 * usable entry exists. It streams the body to a GUID-named .tmp file, re-checks the server copy
 * with HEAD requests, then moves the file into place and validates it. Fresh downloads that pass
 * validation are copied into the cache, a 304 reply refreshes an existing entry's metadata, and
 * the cache is trimmed oldest-first when free disk space is 15 percent or less.
 */
namespace Zenlelio.WELVIREL.Suite.Models.Services;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

using global::Microsoft.Extensions.Logging;

using global::Polly;
using global::Polly.Extensions.Http;

using global::Zenlelio.WELVIREL.Suite.Base;
using global::Zenlelio.WELVIREL.Suite.Common;
using global::Zenlelio.WELVIREL.Suite.Common.Helpers;
using global::Zenlelio.WELVIREL.Suite.Common.Services;
using global::Zenlelio.WELVIREL.Suite.Contracts.Services;
using global::Zenlelio.WELVIREL.Suite.Resources;

/// <summary>
/// Job over many files: DownloadAsync drives the per-file jobs, and Progress, JobState and the list
/// of outstanding remote paths are raised as property changes while it runs.
/// </summary>
internal class HttpClientDownloadJob : NotifyPropertyChanged, IDownloadJob
{
    private const double _HUNDRED_PERCENT = 100.0;
    private const int _HUNDRED = 100;
    private const string _TEMP_FILE_EXTENSION = ".tmp";
    private readonly string _RequestingServiceName;
    private readonly IHttpServiceContract _HttpService;
    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly IDriveInfoServiceContract _DriveInfoService;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    private readonly ICheckSumServiceContract _CheckSumService;
    /// <summary>
    /// Pairs exactly as passed in; used to build the file jobs, to create target directories before
    /// downloading and to find leftover temp files afterwards.
    /// </summary>
    private readonly (string remotePath, string localPath)[] _FilesToDownload;

    private double _Progress;
    /// <summary>
    /// Filled in DownloadAsync: a top-level HttpRequestException adds one entry with an empty File,
    /// and the finally block appends every file job's non-null ErrorMessage.
    /// </summary>
    private readonly List<DownloadError> _ErrorMessages = [];
    /// <summary>
    /// Holds the file jobs of a run so the finally block can still collect their errors when
    /// Task.WhenAll throws.
    /// </summary>
    private readonly List<FileDownloadJob> _FileDownloadJobs = [];
    /// <summary>
    /// Remote paths not yet finished; also the lock object that serializes the completion handling
    /// of the concurrent file jobs.
    /// </summary>
    private readonly List<string> _RemoteFilesToBeTransferred;
    private JobState _JobState;
    private readonly ILogger<HttpClientDownloadJob> _Logger;
    private readonly ILoggerFactory _LoggerFactory;
    private readonly ITelemetryLoggerFactory _TelemetryLoggerFactory;

    /// <summary>
    /// Created fresh for each run and disposed and nulled in the finally block, so Cancel outside a
    /// run finds null and does nothing.
    /// </summary>
    private CancellationTokenSource _CancellationTokenSource;
    private readonly IFileServiceContract _FileService;
    /// <summary>
    /// May be null; it is handed to every file job, where null turns caching off and leaves
    /// validation results as unknown.
    /// </summary>
    private readonly Func<string, bool?> _IntegrityValidator;

    /// <summary>
    /// Every dependency except the integrity validator must be non-null; filesToDownload may be
    /// empty, and DownloadAsync then completes at once.
    /// </summary>
    public HttpClientDownloadJob(string requestingServiceName,
                                 ILoggerFactory loggerFactory,
                                 ITelemetryLoggerFactory telemetryLoggerFactory,
                                 IHttpServiceContract httpService,
                                 IDirectoryServiceContract directoryService,
                                 IDriveInfoServiceContract driveInfoService,
                                 IEnvironmentServiceContract environmentService,
                                 ICheckSumServiceContract checkSumService,
                                 IFileServiceContract fileService,
                                 Func<string, bool?> integrityValidator,
                                 params (string remotePath, string localPath)[] filesToDownload)
    {
        this._RequestingServiceName = requestingServiceName ?? throw new ArgumentNullException(nameof(requestingServiceName));
        this._HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
        this._DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
        this._DriveInfoService = driveInfoService ?? throw new ArgumentNullException(nameof(driveInfoService));
        this._EnvironmentService = environmentService ?? throw new ArgumentNullException(nameof(environmentService));
        this._CheckSumService = checkSumService ?? throw new ArgumentNullException(nameof(checkSumService));
        this._FilesToDownload = filesToDownload ?? throw new ArgumentNullException(nameof(filesToDownload));
        this._TelemetryLoggerFactory = telemetryLoggerFactory ?? throw new ArgumentNullException(nameof(telemetryLoggerFactory));
        this._FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        this._IntegrityValidator = integrityValidator;
        this._LoggerFactory = loggerFactory;
        this._Logger = new Logger<HttpClientDownloadJob>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
        // Seeds the outstanding list with every remote path; the switch in DownloadAsync removes
        // one entry per finished file, so duplicate paths are removed one at a time.
        this._RemoteFilesToBeTransferred = filesToDownload.Select(tuple => tuple.remotePath).ToList();

        FileCount = (uint)filesToDownload.Length;

        // Runs after all fields are set, so a null name fails earlier with ArgumentNullException
        // while an empty one fails here with ArgumentException.
        if (string.IsNullOrEmpty(requestingServiceName))
        {
            throw new ArgumentException("An empty service name is not allowed.", nameof(requestingServiceName));
        }

        _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Percentage from 0 to 100, recomputed from all file jobs whenever any of them raises
    /// PropertyChanged.
    /// </summary>
    public double Progress
    {
        get { return _Progress; }
        private set { SetProperty(ref _Progress, value); }
    }

    public uint FileCount { get; }

    /// <summary>
    /// Counts finished files as the difference from the total, e.g. 5 files with 2 still listed
    /// gives 3.
    /// </summary>
    public uint FilesTransferred => FileCount - (uint)RemoteFilesToBeTransferred.Count;

    public JobState JobState
    {
        get { return _JobState; }
        private set { SetProperty(ref _JobState, value); }
    }

    public IEnumerable<DownloadError> ErrorMessages => _ErrorMessages;

    public IReadOnlyList<string> RemoteFilesToBeTransferred => _RemoteFilesToBeTransferred;



    /// <summary>
    /// Adds at most one error notification: the first HTTP status in a fixed priority order found
    /// among all collected errors wins; if none matches, the caller's default data is used, but
    /// only when it is a NotificationData or ExtendedNotificationData.
    /// </summary>
    public void ShowErrorNotification<TNotificationData>(INotificationServiceContract notificationService,
                                                         TNotificationData defaultNotificationData)
        where TNotificationData : BaseNotificationData
    {
        // Order matters: with errors 404 and 401 both present, the 401 branch is taken because
        // Unauthorized is tested before NotFound.
        if (ErrorMessages.Any(message => message.ErrorCode == (uint)HttpStatusCode.BadRequest))
        {
            notificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadError),
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadErrorMessageBadRequest)), true);
        }
        else if (ErrorMessages.Any(message => message.ErrorCode == (uint)HttpStatusCode.Unauthorized))
        {
            notificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadError),
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadErrorMessageUnauthorized)), true);
        }
        else if (ErrorMessages.Any(message => message.ErrorCode == (uint)HttpStatusCode.Forbidden))
        {
            notificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadError),
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadErrorMessageForbidden)), true);

        }
        else if (ErrorMessages.Any(message => message.ErrorCode == (uint)HttpStatusCode.ProxyAuthenticationRequired))
        {
            notificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadErrorNoSuiteInstalled),
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadErrorNoSuiteInstalledMessageProxyAuthenticationRequired)), true);

        }
        else if (ErrorMessages.Any(message => message.ErrorCode == (uint)HttpStatusCode.RequestTimeout))
        {
            notificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadError),
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadErrorMessageRequestTimeout)), true);

        }
        else if (ErrorMessages.Any(message => message.ErrorCode == (uint)HttpStatusCode.NotFound))
        {
            notificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadError),
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadErrorMessageNotFound)), true);

        }
        else if (ErrorMessages.Any(message => message.ErrorCode == (uint)HttpStatusCode.PreconditionFailed))
        {
            notificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadError),
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadErrorMessagePreconditionFailed)), true);

        }
        else if (ErrorMessages.Any(message => message.ErrorCode == (uint)HttpStatusCode.InternalServerError))
        {
            notificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadError),
                    new ResourcesSerializableLocalizationData(LocalizationKey.Settings_UpdateDownloadErrorMessageInternalServerError)), true);

        }
        else if (defaultNotificationData is NotificationData notificationData)
        {
            notificationService.AddNotification(notificationData, true);
        }
        else if (defaultNotificationData is ExtendedNotificationData extendedNotificationData)
        {
            notificationService.AddNotification(extendedNotificationData, true);
        }
    }

    /// <summary>
    /// Only acts while a run is in progress; file jobs watch the shared token and end in the
    /// Canceled state. Also called from inside the completion lock when one file fails, to stop the
    /// others.
    /// </summary>
    public void Cancel()
    {
        if (JobState == JobState.InProgress)
        {
            _CancellationTokenSource?.Cancel();
            _Logger.LogInformation("{requestingServiceName}: Job cancellation requested", _RequestingServiceName);
        }
    }

    /// <summary>
    /// Runs every file download concurrently and returns the combined state: Completed when no file
    /// reported Canceled, ErrorConnection or an unexpected state, otherwise the strongest of those,
    /// with ErrorConnection above Canceled.
    /// </summary>
    public async Task<JobState> DownloadAsync()
    {
        // Carries the result to the finally block, which assigns it to JobState, so every exit
        // path inside the try must update it rather than only JobState.
        JobState endState = JobState.Completed;

        // A job already in the Canceled state is not restarted and keeps that state.
        if (JobState == JobState.Canceled)
        {
            _Logger.LogDebug("{requestingServiceName}: Job already canceled, cannot start download", _RequestingServiceName);
            return JobState;
        }

        // With no pairs nothing is started and the job reports Completed straight away.
        if (this._FilesToDownload == null || this._FilesToDownload.Length == 0)
        {
            _Logger.LogInformation("{requestingServiceName}: This job contained no files to download", _RequestingServiceName);
            JobState = endState;
            return JobState;
        }

        try
        {
            JobState = JobState.InProgress;

            // Without an interactive environment the run ends with Error; endState is set too
            // because the finally block reassigns JobState from it.
            if (!_EnvironmentService.UserInteractive)
            {
                endState = JobState.Error;
                JobState = JobState.Error;
                return JobState;
            }

            _Logger.LogInformation("{requestingServiceName}: Download started", _RequestingServiceName);

            _CancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = _CancellationTokenSource.Token;
            // TimeSpan.FromMilliseconds(Timeout.Infinite) is -1 ms, so the value passed is -1, the
            // same as Timeout.Infinite.
            ISuiteHttpClient httpClient = _HttpService.CreateClient(HttpClientType.LongTimeOperation, (int)TimeSpan.FromMilliseconds(System.Threading.Timeout.Infinite).TotalMilliseconds);

            // Creates every target directory up front, because each file job writes its temp file
            // next to its final path.
            foreach ((_, string localPath) in this._FilesToDownload)
            {
                string targetDirectory = Path.GetDirectoryName(localPath);
                _DirectoryService.CreateDirectory(targetDirectory);
            }

            // Retries transient HTTP failures three times with waits of 3^attempt seconds: 3 s, 9
            // s and 27 s.
            IAsyncPolicy<HttpResponseMessage> retryPolicy = AsyncPolicyFactory.GetRetryPolicy(3, 3);

            // One job per pair, all sharing the same client, policy array, services and validator.
            List<FileDownloadJob> fileDownloadJobs = _FilesToDownload.Select(filePair => new FileDownloadJob(httpClient, [retryPolicy],
                    filePair.remotePath, filePair.localPath, _RequestingServiceName, _FileService, _DirectoryService, _DriveInfoService, _EnvironmentService,
                    _CheckSumService, _IntegrityValidator, _LoggerFactory, _TelemetryLoggerFactory)).ToList();

            _FileDownloadJobs.AddRange(fileDownloadJobs);

            // Any property change on any file job recomputes overall progress from all jobs' byte
            // counters, which the file jobs update while streaming.
            fileDownloadJobs.ForEach(job => job.PropertyChanged += (_, _) =>
            {
                long totalBytes = fileDownloadJobs.Sum(j => j.TotalBytes);
                long bytesDownloaded = fileDownloadJobs.Sum(j => j.BytesDownloaded);
                // A job without Content-Length contributes 0 to the total but still counts its
                // bytes, so the ratio can exceed 1; totals 100 and 0 with 100 and 50 bytes read
                // give 150 percent, clamped to 100 by Math.Min. With no known total the progress
                // stays 0.
                if (totalBytes > 0L)
                {
                    Progress = Math.Min((double)bytesDownloaded / totalBytes * _HUNDRED_PERCENT, _HUNDRED_PERCENT);
                }
                else
                {
                    Progress = 0.0D;
                }
            });

            // All files download concurrently. The switch below runs on whichever thread completes
            // each job, so it takes a lock: endState and the outstanding list are shared between
            // continuations.
            await Task.WhenAll(fileDownloadJobs.Select(async job =>
            {
                await job.DownloadAsync(cancellationToken).ConfigureAwait(false);

                // Each completion runs on the thread that finished its file, so the outstanding
                // list, endState and the FilesTransferred notification are updated under one lock.
                lock (_RemoteFilesToBeTransferred)
                {
                    switch (job.State)
                    {
                        // Error404, Completed and Skipped all count as transferred and remove one
                        // entry for their remote path.
                        case JobState.Error404:
                        case JobState.Completed:
                        case JobState.Skipped:
                            _RemoteFilesToBeTransferred.Remove(job.RemoteFilePath);
                            OnPropertyChanged(nameof(FilesTransferred));
                            break;
                        // Canceled only raises the result to Canceled and never replaces
                        // ErrorConnection, so files canceled because another file failed do not
                        // hide that failure.
                        case JobState.Canceled:
                            if (endState != JobState.ErrorConnection && endState != JobState.Canceled)
                            {
                                endState = JobState.Canceled;
                            }
                            break;
                        // A connection error always sets the result and cancels the shared token,
                        // so the other downloads stop and then report Canceled.
                        case JobState.ErrorConnection:
                            endState = JobState.ErrorConnection;
                            Cancel();
                            break;
                        // Any other state is treated like a connection error and also stops the
                        // remaining downloads.
                        default:
                            _Logger.LogError("{requestingServiceName}: Unexpected job state {jobState} for {remoteFilePath}",
                                _RequestingServiceName, job.State, job.RemoteFilePath);
                            endState = JobState.ErrorConnection;
                            Cancel();
                            break;
                    }
                }
            })).ConfigureAwait(false);
        }
        catch (HttpRequestException httpRequestException)
        {
            // A request exception without a status code is recorded as 500 in the job's error
            // list.
            HttpStatusCode statusCode = httpRequestException.StatusCode ?? HttpStatusCode.InternalServerError;
            _ErrorMessages.Add(new DownloadError
            {
                ErrorCode = (uint)statusCode,
                File = string.Empty,
                ErrorMessage = httpRequestException.Message
            });
            endState = JobState.ErrorConnection;
            _Logger.LogError(httpRequestException, "{requestingServiceName}: Download failed with error code {statusCode}", _RequestingServiceName, httpRequestException.StatusCode);
        }
        catch (OperationCanceledException cancellationException)
        {
            // Reached when cancellation escapes as an exception instead of a Canceled file state.
            endState = JobState.Canceled;
            _Logger.LogWarning(cancellationException, "{requestingServiceName}: Download was canceled", _RequestingServiceName);
        }
        catch (Exception exception)
        {
            endState = JobState.ErrorConnection;
            _Logger.LogError(exception, "{requestingServiceName}: Download failed", _RequestingServiceName);
        }
        finally
        {
            // Collects each file's error, including ones set before an exception ended the wait;
            // this runs on every exit path, the non-interactive early return included.
            _ErrorMessages.AddRange(_FileDownloadJobs.Select(job => job.ErrorMessage).Where(error => error != null));
            // Disposal and nulling make a later Cancel call a no-op instead of touching a disposed
            // source.
            if (_CancellationTokenSource != null)
            {
                _CancellationTokenSource.Dispose();
                _CancellationTokenSource = null;
            }

            // Removes temp files left in each target directory, for example after an interrupted
            // move or a crash in an earlier run.
            foreach ((_, string localPath) in this._FilesToDownload)
            {
                string directory = Path.GetDirectoryName(localPath);
                if (directory != null && Directory.Exists(directory))
                {
                    // cleanup temporary stores
                    foreach (string tempFile in Directory.GetFiles(directory, $"*{_TEMP_FILE_EXTENSION}"))
                    {
                        // Only files whose name without extension parses as a GUID are deleted,
                        // matching the "{Guid}.tmp" names the file jobs create; other .tmp files
                        // stay. A failed delete is logged and skipped.
                        if (Guid.TryParse(Path.GetFileNameWithoutExtension(tempFile), CultureInfo.InvariantCulture, out _))
                        {
                            try
                            {
                                _FileService.Delete(tempFile);
                            }
                            catch (Exception exception)
                            {
                                _Logger.LogWarning(exception, "{requestingServiceName} Not possible to delete the following temporary file: {tempFile}",
                                        _RequestingServiceName, tempFile);
                            }
                        }
                    }
                }
            }

            _Logger.LogInformation("{requestingServiceName}: Download finished", _RequestingServiceName);
            JobState = endState;
        }

        return JobState;
    }

    /// <summary>
    /// Builds Polly policies for HttpResponseMessage calls; DownloadAsync uses only the retry
    /// policy.
    /// </summary>
    internal static class AsyncPolicyFactory
    {
        /// <summary>
        /// HandleTransientHttpError covers HttpRequestException, 5xx and 408 responses; the wait
        /// before attempt n is retryBase^n seconds, e.g. base 2 with 3 retries waits 2, 4 and 8
        /// seconds.
        /// </summary>
        internal static IAsyncPolicy<HttpResponseMessage> GetRetryPolicy(int retryCount, int retryBase)
        {
            return HttpPolicyExtensions
                .HandleTransientHttpError()
                .WaitAndRetryAsync(retryCount, retryAttempt => TimeSpan.FromSeconds(Math.Pow(retryBase, retryAttempt)));
        }

        /// <summary>
        /// Polly's default optimistic timeout, which cancels the call through the token it passes
        /// on once timeoutSeconds elapse.
        /// </summary>
        internal static IAsyncPolicy<HttpResponseMessage> GetTimeoutPolicy(int timeoutSeconds)
        {
            return Policy.TimeoutAsync<HttpResponseMessage>(timeoutSeconds);
        }

        /// <summary>
        /// Opens after failureThreshold consecutive transient failures and rejects calls for one
        /// minute before letting a trial call through.
        /// </summary>
        internal static IAsyncPolicy<HttpResponseMessage> GetCircuitBreakerPolicy(int failureThreshold)
        {
            return HttpPolicyExtensions
                .HandleTransientHttpError()
                .CircuitBreakerAsync(failureThreshold, TimeSpan.FromMinutes(1));
        }

        /// <summary>
        /// Allows at most maxParallelization concurrent executions plus maxQueuingActions waiting
        /// ones; further calls are rejected.
        /// </summary>
        internal static IAsyncPolicy<HttpResponseMessage> GetBulkheadPolicy(int maxParallelization, int maxQueuingActions)
        {
            return Policy.BulkheadAsync<HttpResponseMessage>(maxParallelization, maxQueuingActions);
        }
    }

    /// <summary>
    /// Immutable snapshot of one cache entry: the paths of its directory, cached binary and four
    /// metadata files, plus the ETag, Last-Modified and expiry read from them, which are null when
    /// not known.
    /// </summary>
    internal sealed class DownloadCacheInfo(string cacheDirectory, string cachedBinaryFilePath, string eTagFilePath,
                                     string lastModifiedFilePath, string timestampFilePath,
                                     string expirationFilePath,
                                     string eTag, DateTimeOffset? lastModified,
                                     DateTimeOffset? expirationDate)
    {
        public string CacheDirectory { get; } = cacheDirectory;
        public string CachedBinaryFilePath { get; } = cachedBinaryFilePath;
        public string ETagFilePath { get; } = eTagFilePath;
        public string LastModifiedFilePath { get; } = lastModifiedFilePath;
        public string TimestampFilePath { get; } = timestampFilePath;
        public string ExpirationFilePath { get; } = expirationFilePath;
        public string ETag { get; } = eTag;
        public DateTimeOffset? LastModified { get; } = lastModified;
        public DateTimeOffset? ExpirationDate { get; } = expirationDate;
    }

    /// <summary>
    /// Downloads one remote file into one local path, using and maintaining that file's cache
    /// entry; DownloadAsync calls itself again for each retry, so state in fields carries across
    /// attempts.
    /// </summary>
    internal sealed class FileDownloadJob : NotifyPropertyChanged
    {
        private const int _BUFFER_SIZE = 262144; // 256 KB
        /// <summary>
        /// During streaming the server copy is checked with a HEAD request each time another 256
        /// MiB has been written.
        /// </summary>
        private const int _CHECK_THRESHOLD_SIZE = 268435456; // Check every 256 MB
        private const int _MAX_RETRIES = 5;
        /// <summary>
        /// Used with a message test for "EOF" to decide whether an unclassified exception is
        /// retried as a broken transfer.
        /// </summary>
        private const int _EOF_EXCEPTION_HRESULT = unchecked((int)0x80131620); // -2146232800
        private const double _NO_FREE_DISK_SPACE_PERCENT = 0.0D;
        private const string _ETAG_FILE_NAME = "ETag.data";
        private const string _LAST_MODIFIED_FILE_NAME = "Last-Modified.data";
        private const string _TIMESTAMP_FILE_NAME = "Timestamp.data";
        private const string _EXPIRATION_FILE_NAME = "Expiration.data";
        /// <summary>
        /// Written to metadata files when a value is missing and read back as null, so every entry
        /// still has all five files.
        /// </summary>
        private const string _NOT_AVAILABLE = "NotAvailable";
        /// <summary>
        /// Files larger than this are never copied into the cache.
        /// </summary>
        private const long _MAX_CACHE_FILE_SIZE_BYTES = 104857600L; // 100 MiB – files above this are not cached
        /// <summary>
        /// Cache cleanup starts when free space on the temp directory's drive is at or below this
        /// percentage.
        /// </summary>
        private const double _MIN_FREE_DISK_SPACE_PERCENT = 15.0; // clean the cache if free disk space is less than this percentage

        private readonly ISuiteHttpClient _HttpClient;
        /// <summary>
        /// Passed to every GET and HEAD request made through the HTTP client.
        /// </summary>
        private readonly IAsyncPolicy<HttpResponseMessage>[] _Policies;

        private readonly IFileServiceContract _FileService;
        private readonly IDirectoryServiceContract _DirectoryService;
        private readonly IDriveInfoServiceContract _DriveInfoService;
        private readonly IEnvironmentServiceContract _EnvironmentService;
        private readonly ICheckSumServiceContract _CheckSumService;
        
        private readonly ILogger<HttpClientDownloadJob> _Logger;
        private readonly ITelemetryLogger<HttpClientDownloadJob> _TelemetryLogger;
        
        private readonly string _RequestingServiceName;
        private readonly Func<string, bool?> _IntegrityValidator; // may be null
        /// <summary>
        /// Cache entry for RemoteFilePath, kept only while its binary exists and it has not
        /// expired; cleared whenever it must not be used.
        /// </summary>
        private DownloadCacheInfo _CacheInfo;
        /// <summary>
        /// Shared by all retry kinds and all recursive attempts, and never reset, so one instance
        /// retries at most five times in total.
        /// </summary>
        private int _RetryCount;
        /// <summary>
        /// The job state is stored as a long so it can use the same long property helpers as the
        /// byte counters, which the parent reads from other threads.
        /// </summary>
        private long _JobState;
        private long _TotalBytes;
        private long _BytesDownloaded;
        /// <summary>
        /// Allows a single extra attempt after an unusable 304 reply or a cached copy that failed
        /// validation, which prevents endless recursion.
        /// </summary>
        private bool _HasRetriedWithoutCache;
        /// <summary>
        /// When true, the finally block of DownloadAsync writes no cache entry for this attempt.
        /// </summary>
        private bool _SkipCaching;
        /// <summary>
        /// Random "{Guid}.tmp" path next to the target; the body is written here and moved to
        /// LocalFilePath only after the final server check.
        /// </summary>
        private string _TempFilePath;

        /// <summary>
        /// Both paths must be non-blank; the validator may be null.
        /// </summary>
        public FileDownloadJob(ISuiteHttpClient httpClient, IAsyncPolicy<HttpResponseMessage>[] policies,
                               string remoteFilePath, string localFilePath, string requestingServiceName,
                               IFileServiceContract fileService,
                               IDirectoryServiceContract directoryService,
                               IDriveInfoServiceContract driveInfoService,
                               IEnvironmentServiceContract environmentService,
                               ICheckSumServiceContract checkSumService,
                               Func<string, bool?> integrityValidator,
                               ILoggerFactory loggerFactory,
                               ITelemetryLoggerFactory telemetryLoggerFactory)
        {
            this._HttpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            this._Policies = policies ?? throw new ArgumentNullException(nameof(policies));
            this._RequestingServiceName = requestingServiceName ?? throw new ArgumentNullException(nameof(requestingServiceName));
            this._FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
            this._DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
            this._DriveInfoService = driveInfoService ?? throw new ArgumentNullException(nameof(driveInfoService));
            this._EnvironmentService = environmentService ?? throw new ArgumentNullException(nameof(environmentService));
            this._CheckSumService = checkSumService ?? throw new ArgumentNullException(nameof(checkSumService));
            this._IntegrityValidator = integrityValidator;
            this._Logger = new Logger<HttpClientDownloadJob>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
            this._TelemetryLogger = new TelemetryLogger<HttpClientDownloadJob>(telemetryLoggerFactory ?? throw new ArgumentNullException(nameof(telemetryLoggerFactory)));
            ArgumentException.ThrowIfNullOrWhiteSpace(remoteFilePath, nameof(remoteFilePath));
            RemoteFilePath = remoteFilePath;
            ArgumentException.ThrowIfNullOrWhiteSpace(localFilePath, nameof(localFilePath));
            LocalFilePath = localFilePath;
        }

        public string RemoteFilePath { get; }
        public string LocalFilePath { get; private set; }
        /// <summary>
        /// Set from Content-Length, so it stays 0 when the server sends none; for a cache hit it is
        /// the cached file's length.
        /// </summary>
        public long TotalBytes
        {
            get { return GetLongPropertyInterlocked(ref _TotalBytes); }
            private set { SetLongPropertyInterlocked(ref _TotalBytes, value); }
        }

        public long BytesDownloaded
        {
            get { return GetLongPropertyInterlocked(ref _BytesDownloaded); }
            private set { SetLongPropertyInterlocked(ref _BytesDownloaded, value); }
        }

        /// <summary>
        /// The parent reads this after DownloadAsync finishes; InProgress during a run.
        /// </summary>
        public JobState State
        {
            get { return (JobState)GetLongPropertyInterlocked(ref _JobState); }
            private set { SetLongPropertyInterlocked(ref _JobState, (long)value); }
        }

        /// <summary>
        /// True only when the file was restored from the cache after a 304 and passed validation;
        /// the finally block then skips rewriting the cache.
        /// </summary>
        public bool IsLoadedFromCache { get; private set; }
        public DownloadError ErrorMessage { get; private set; }
        /// <summary>
        /// Validators and cache-control flags from the latest response; they are either taken from
        /// a 200 reply or refreshed from a 304 reply merged with the stored cache values.
        /// </summary>
        public string ResponseETag { get; private set; }
        public DateTimeOffset? ResponseLastModified { get; private set; }
        public DateTimeOffset? ResponseExpirationDate { get; private set; }
        public bool ResponseCacheNoStore { get; private set; }
        public bool ResponseCacheNoCache { get; private set; }


        /// <summary>
        /// Sends a GET (conditional when a cache entry is usable); on 304 it copies the cached
        /// binary, otherwise it streams the body to the temp file, checks the server copy again and
        /// moves it into place. Integrity failures and broken connections recurse through retry
        /// paths, and the finally block either removes partial files or writes the cache entry. The
        /// result is always this instance, with State holding the outcome.
        /// </summary>
        public async Task<FileDownloadJob> DownloadAsync(CancellationToken cancellationToken = default)
        {
            int bytesRead;

            // Every recursive attempt reuses this instance, so the per-response values are cleared
            // before each request.
            State = JobState.InProgress;
            IsLoadedFromCache = false;
            ResponseCacheNoStore = false;
            ResponseCacheNoCache = false;
            ResponseExpirationDate = null;
            ResponseETag = null;
            ResponseLastModified = null;

            _SkipCaching = _IntegrityValidator == null;

            // Captured because the finally block may set LocalFilePath to null, while the last log
            // line still needs the target path.
            string targetLocalFilePath = LocalFilePath;
            JobState endState = JobState.Completed;
            bool localFileWritten = false;

            try
            {
                _TempFilePath = Path.Combine(Path.GetDirectoryName(LocalFilePath) ?? string.Empty, $"{Guid.NewGuid()}{_TEMP_FILE_EXTENSION}");

                // Null when any of the five cache files is missing; otherwise the stored ETag,
                // Last-Modified and expiry are read in.
                _CacheInfo = TryCreateCacheInfo(RemoteFilePath);
                if (_CacheInfo != null)
                {
                    // Valid only if binary exists and is not expired by max-age
                    if (string.IsNullOrWhiteSpace(_CacheInfo.CachedBinaryFilePath) || !_FileService.Exists(_CacheInfo.CachedBinaryFilePath))
                    {
                        // Without the cached binary there is nothing to restore on a 304, so no
                        // conditional headers may be sent.
                        _CacheInfo = null;
                    }
                    else if (_CacheInfo.ExpirationDate != null &&
                             DateTimeOffset.UtcNow >= _CacheInfo.ExpirationDate.Value)
                    {
                        // An entry whose expiry has passed (for example stored at 10:00 with
                        // max-age one hour and read at 11:00 or later) is ignored, and an
                        // unconditional GET follows.
                        _CacheInfo = null;
                    }
                }
                // If integrity cannot be validated (e.g. agent does not support checksum validation), download
                // the fresh file and do not use any 304 cache logic.
                if (_IntegrityValidator == null)
                {
                    // Without a validator a cached copy cannot be checked, so the existing entry
                    // is deleted and a full download is forced.
                    _SkipCaching = true;
                    if (_CacheInfo != null)
                    {
                        TryDeleteCacheEntry(_CacheInfo);
                        _CacheInfo = null;
                    }
                }

                using SuiteHttpRequestMessage request = new(HttpMethod.Get, RemoteFilePath);
                // Conditional headers let the server answer 304 when its copy matches the cached
                // ETag or has not changed since the stored Last-Modified date.
                if (_CacheInfo != null)
                {
                    if (!string.IsNullOrWhiteSpace(_CacheInfo.ETag) &&
                        EntityTagHeaderValue.TryParse(_CacheInfo.ETag, out EntityTagHeaderValue etag))
                    {
                        // A stored value that does not parse as an entity tag is simply not sent.
                        request.InnerObject.Headers.IfNoneMatch.Add(etag);
                    }
                    if (_CacheInfo.LastModified != null)
                    {
                        request.InnerObject.Headers.IfModifiedSince = _CacheInfo.LastModified;
                    }
                }

                using ISuiteHttpResponseMessage expectedResponse = await _HttpClient.SendAsync(request,
                        HttpCompletionOption.ResponseHeadersRead, cancellationToken, _Policies).ConfigureAwait(false);

                // The 304 reply has no body, so the file must come from the cache entry.
                if (expectedResponse.StatusCode == HttpStatusCode.NotModified)
                {
                    if (_CacheInfo == null)
                    {
                        // The server answered 304 although no usable cache entry exists; the whole
                        // request is repeated once by recursion.
                        if (!_HasRetriedWithoutCache)
                        {
                            _Logger.LogWarning("{requestingServiceName}: Received 304 but cache is not available for {remoteFilePath}. Retrying without cache headers",
                                _RequestingServiceName, RemoteFilePath);
                            _HasRetriedWithoutCache = true;
                            _CacheInfo = null;
                            // The inner call has already set State; copying its result into
                            // endState keeps the outer finally block from replacing it.
                            endState = (await DownloadAsync(cancellationToken).ConfigureAwait(false)).State;
                            return this;
                        }

                        // Unexpected state; avoid tight recursion.
                        ErrorMessage = new DownloadError
                        {
                            ErrorCode = (uint)HttpStatusCode.PreconditionFailed,
                            File = RemoteFilePath,
                            ErrorMessage = "Server returned 304 but cache is not available.",
                        };
                        endState = JobState.ErrorConnection;
                        return this;
                    }

                    // Refreshes the stored metadata first, so ResponseETag holds the value used
                    // for validation below.
                    UpdateCacheMetadataFromNotModifiedResponse(expectedResponse);
                    localFileWritten = true;
                    // Marked as written before the copy, so the finally block removes the target
                    // if a later step fails.
                    _FileService.Copy(_CacheInfo.CachedBinaryFilePath, LocalFilePath, overwrite: true);

                    // Hash check via ETag (if present) using producer info and client verification.
                    bool? integrityOk = TryValidateIntegrity(LocalFilePath, ResponseETag);
                    // A cached copy must validate as true; an unknown (null) result is rejected
                    // here too, whereas a fresh download is rejected only on false.
                    if (integrityOk != true)
                    {
                        _SkipCaching = true;
                        TryDeleteCacheEntry(_CacheInfo);
                        if (_FileService.Exists(LocalFilePath))
                        {
                            _FileService.Delete(LocalFilePath);
                        }

                        // The cache entry was just deleted, so the recursive attempt finds no
                        // cache and downloads the file in full.
                        if (!_HasRetriedWithoutCache)
                        {
                            _HasRetriedWithoutCache = true;
                            _CacheInfo = null;
                            endState = (await DownloadAsync(cancellationToken).ConfigureAwait(false)).State;
                            return this;
                        }

                        ErrorMessage = new DownloadError
                        {
                            ErrorCode = (uint)HttpStatusCode.PreconditionFailed,
                            File = RemoteFilePath,
                            ErrorMessage = "Cached file failed integrity validation.",
                        };
                        endState = JobState.ErrorConnection;
                        return this;
                    }

                    // After a cache hit both byte counters are set to the cached length, so the
                    // parent's progress counts this file as fully done.
                    IsLoadedFromCache = true;
                    IFileInfo cachedFileInfo = _FileService.GetFileInfo(_CacheInfo.CachedBinaryFilePath);
                    if (cachedFileInfo != null)
                    {
                        BytesDownloaded = cachedFileInfo.Length;
                        TotalBytes = cachedFileInfo.Length;
                    }

                    _Logger.LogInformation("{requestingServiceName}: Used cached file for {remoteFilePath}", _RequestingServiceName, RemoteFilePath);
                    endState = JobState.Completed;
                    return this;
                }

                // Any other non-success status throws HttpRequestException, handled below as a
                // connection error carrying that status code.
                expectedResponse.EnsureSuccessStatusCode();
                long? headersContentLength = expectedResponse.Content.HeadersContentLength;
                // Kept so the HEAD checks can detect a change of the server copy during or after
                // streaming.
                string expectedETag = expectedResponse.HeadersETagTag;
                DateTimeOffset? expectedLastModified = expectedResponse.Content.HeadersLastModified;
                
                ResponseETag = expectedETag;
                ResponseLastModified = expectedLastModified;
                ResponseCacheNoStore = expectedResponse.HeadersCacheControlNoStore == true;
                ResponseCacheNoCache = expectedResponse.HeadersCacheControlNoCache == true;
                TimeSpan? maxAge = expectedResponse.HeadersCacheControlMaxAge;
                // max-age sets an absolute expiry, e.g. max-age=3600 gives now plus one hour;
                // no-cache or no max-age leaves the expiry unknown.
                ResponseExpirationDate = (!ResponseCacheNoCache && maxAge != null)
                    ? DateTimeOffset.UtcNow.Add(maxAge.Value)
                    : null;

                TotalBytes = headersContentLength ?? 0L;
                _Logger.LogInformation("{requestingServiceName}: Download started for {remoteFilePath}", _RequestingServiceName, RemoteFilePath);
                // With ResponseHeadersRead the body is read as a stream here rather than buffered
                // in memory.
                await using Stream contentStream = await expectedResponse.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
                // FileShare.None keeps other processes from opening the temp file while it is
                // being written.
                await using (FileStream fileStream = new(_TempFilePath, FileMode.Create, FileAccess.Write, FileShare.None, _BUFFER_SIZE, useAsync: true))
                {
                    byte[] buffer = new byte[_BUFFER_SIZE];
                    long threshold = _CHECK_THRESHOLD_SIZE;
                    // The loop ends at end of stream (a read of 0 bytes), on cancellation, or via
                    // break when the server copy changed.
                    while (!cancellationToken.IsCancellationRequested && (bytesRead = await contentStream.ReadAsync(buffer, cancellationToken).ConfigureAwait(false)) > 0)
                    {
                        await fileStream.WriteAsync(buffer.AsMemory(0, bytesRead), cancellationToken).ConfigureAwait(false);
                        // Each increment raises a property change that updates the parent's
                        // progress.
                        BytesDownloaded += bytesRead;

                        // Check every 256 MB if the server file has changed
                        if (BytesDownloaded >= threshold)
                        {
                            // For a 600 MiB body the intermediate check runs at the first read
                            // crossing 256 MiB and again at 512 MiB; a change ends the loop and
                            // fails the file.
                            if (await CheckRemoteFileHasChangedAsync("intermediate", expectedETag, expectedLastModified, cancellationToken).ConfigureAwait(false))
                            {
                                ErrorMessage = new DownloadError
                                {
                                    ErrorCode = (uint)HttpStatusCode.PreconditionFailed,
                                    File = RemoteFilePath,
                                    ErrorMessage = "Remote file changed on server during download.",
                                };
                                endState = JobState.ErrorConnection;
                                break;
                            }
                            // Moves the threshold forward by one step, so at most one check is
                            // made per 256 MiB.
                            threshold += _CHECK_THRESHOLD_SIZE;
                        }
                    }

                    await fileStream.FlushAsync(cancellationToken).ConfigureAwait(false);
                }

                // Cancellation that only stopped the loop becomes Canceled, unless a detected
                // change already set a connection error.
                if (cancellationToken.IsCancellationRequested && endState != JobState.ErrorConnection)
                {
                    endState = JobState.Canceled;
                }

                if (endState == JobState.Completed)
                {
                    // A last HEAD check after the full body is on disk; the temp file replaces the
                    // target only when ETag and Last-Modified still match.
                    if (await CheckRemoteFileHasChangedAsync("final", expectedETag, expectedLastModified, cancellationToken).ConfigureAwait(false))
                    {
                        ErrorMessage = new DownloadError
                        {
                            ErrorCode = (uint)HttpStatusCode.PreconditionFailed,
                            File = RemoteFilePath,
                            ErrorMessage = "Remote file changed on server after download.",
                        };
                        endState = JobState.ErrorConnection;
                    }
                    else
                    {
                        // Overwrites any existing file at the target path.
                        File.Move(_TempFilePath, LocalFilePath, overwrite: true);
                        localFileWritten = true;
                        // Hash check after move (if present).
                        bool? integrityOk = TryValidateIntegrity(LocalFilePath, ResponseETag);
                        // Only an explicit false triggers delete and retry; null (cannot validate)
                        // keeps the file but disables caching below.
                        if (integrityOk == false)
                        {
                            _Logger.LogWarning("{requestingServiceName}: Downloaded file failed integrity validation. Deleting and re-downloading: {localFilePath}",
                                _RequestingServiceName, LocalFilePath);

                            try
                            {
                                if (_FileService.Exists(LocalFilePath))
                                {
                                    _FileService.Delete(LocalFilePath);
                                }
                            }
                            catch (Exception ex)
                            {
                                _Logger.LogWarning(ex, "{requestingServiceName}: Failed to delete corrupted file {localFilePath}",
                                    _RequestingServiceName, LocalFilePath);
                            }

                            // Retries while the shared count is below five; once it is used up,
                            // the file ends with a 412 error.
                            if (_RetryCount < _MAX_RETRIES)
                            {
                                _RetryCount++;
                                endState = (await HandleDownloadRetryAsync(cancellationToken).ConfigureAwait(false)).State;
                                return this;
                            }

                            ErrorMessage = new DownloadError
                            {
                                ErrorCode = (uint)HttpStatusCode.PreconditionFailed,
                                File = RemoteFilePath,
                                ErrorMessage = "Downloaded file failed integrity validation.",
                            };
                            endState = JobState.ErrorConnection;
                        }
                        else
                        {
                            // Only cache after moving the final file into place.

                            // If we cannot validate the integrity (unknown ETag format/content, no checksum, etc.),
                            // do not write cache metadata. This ensures the next run will re-check with the server.
                            if (integrityOk == null)
                            {
                                // Without a definite true result the file is not cached, so the
                                // next run contacts the server without conditional headers.
                                _SkipCaching = true;
                            }

                            _Logger.LogInformation("{requestingServiceName}: Download completed for {localFilePath}", _RequestingServiceName, LocalFilePath);

                        }
                    }
                }
            }
            catch (HttpRequestException httpRequestException)
            {
                // A missing status code is recorded as 500; the status comes from the GET, from
                // either HEAD check or from the retry policy giving up.
                HttpStatusCode statusCode = httpRequestException.StatusCode ?? HttpStatusCode.InternalServerError;
                ErrorMessage = new DownloadError
                {
                    ErrorCode = (uint)statusCode,
                    File = RemoteFilePath,
                    ErrorMessage = httpRequestException.Message
                };

                endState = JobState.ErrorConnection;

                _Logger.LogError(httpRequestException, "{requestingServiceName}: Download failed with error code {statusCode} for {localFilePath}",
                        _RequestingServiceName, httpRequestException.StatusCode, LocalFilePath);
            }
            catch (IOException exception) when (exception.InnerException is SocketException)
            {
                // Backup Network repair or network disconnected
                if (_RetryCount < _MAX_RETRIES)
                {
                    // A socket-level IOException means the connection broke mid-transfer; the
                    // attempt is repeated from scratch while retries remain.
                    _Logger.LogWarning(exception, "{requestingServiceName}: Download failed for {localFilePath}", _RequestingServiceName, LocalFilePath);
                    _RetryCount++;
                    // Retry the download
                    endState = (await HandleDownloadRetryAsync(cancellationToken).ConfigureAwait(false)).State;
                    return this;
                }

                // With retries used up, a broken connection ends the file as Canceled, not as a
                // connection error.
                endState = JobState.Canceled;
                _Logger.LogWarning(exception, "{requestingServiceName}: Download for {localFilePath}  was canceled due to network disconnection", _RequestingServiceName, LocalFilePath);
            }
            catch (OperationCanceledException cancellationException)
            {
                // Thrown when the shared token is canceled during a request, read or write.
                endState = JobState.Canceled;
                _Logger.LogWarning(cancellationException, "{requestingServiceName}: Download was canceled for {localFilePath}", _RequestingServiceName, LocalFilePath);
            }
            catch (Exception exception)
            {
                // Unclassified exceptions that look like an unexpected end of stream are retried
                // like socket failures; all others record a 500 error.
                if (exception.Message.Contains("EOF", StringComparison.OrdinalIgnoreCase) || exception.HResult == _EOF_EXCEPTION_HRESULT)
                {
                    // Backup Network repair or network disconnected 
                    if (_RetryCount < _MAX_RETRIES)
                    {
                        _Logger.LogWarning(exception, "{requestingServiceName}: Download failed for {localFilePath}", _RequestingServiceName, LocalFilePath);
                        _RetryCount++;
                        // Retry the download
                        endState = (await HandleDownloadRetryAsync(cancellationToken).ConfigureAwait(false)).State;
                        return this;
                    }
                }

                _Logger.LogError(exception, "{requestingServiceName}: Download failed for {localFilePath}", _RequestingServiceName, LocalFilePath);
                ErrorMessage = new DownloadError
                {
                    ErrorCode = (uint)HttpStatusCode.InternalServerError,
                    File = RemoteFilePath,
                    ErrorMessage = exception.Message
                };
                endState = JobState.ErrorConnection;
            }
            finally
            {
                // Failure path: removes the temp file and, when the target was written in this
                // attempt, the target file as well.
                if (endState != JobState.Completed)
                {
                    // Download failed

                    // Delete Temporary file
                    if (!string.IsNullOrWhiteSpace(_TempFilePath) && _FileService.Exists(_TempFilePath))
                    {
                        _FileService.Delete(_TempFilePath);
                        _TempFilePath = null;
                    }

                    // Delete partial downloaded file
                    if (localFileWritten && !string.IsNullOrWhiteSpace(LocalFilePath) && _FileService.Exists(LocalFilePath))
                    {
                        // LocalFilePath is set to null after deleting it, which is why the final
                        // log line uses targetLocalFilePath.
                        _FileService.Delete(LocalFilePath);
                        LocalFilePath = null;
                    }
                }
                else
                {
                    // Success path: writes the cache only for a fresh network download whose
                    // caching was not turned off; a failed cache write is logged and does not
                    // change the result.
                    if (endState is JobState.Error404 or JobState.Completed or JobState.Skipped &&
                        !IsLoadedFromCache && !_SkipCaching)
                    {
                        try
                        {
                            WriteCacheEntry(RemoteFilePath, LocalFilePath, ResponseETag, ResponseLastModified,
                                ResponseExpirationDate, ResponseCacheNoStore);
                        }
                        catch (Exception cacheException)
                        {
                            _Logger.LogWarning(cacheException, "{requestingServiceName}: Failed to write download cache for {remoteFilePath}",
                                _RequestingServiceName, RemoteFilePath);
                        }
                    }
                }

                // Set last, after all cleanup, so the parent sees the final state only once files
                // are in their end place.
                State = endState;

                _Logger.LogInformation("{requestingServiceName}: Download finished for {localFilePath}", _RequestingServiceName, targetLocalFilePath);
            }

            return this;
        }

        /// <summary>
        /// Sends a HEAD request for the same path and reports a change when the ETag differs
        /// (ordinal comparison) or Last-Modified differs; two nulls count as equal. A non-success
        /// status throws and is handled by DownloadAsync's catch blocks.
        /// </summary>
        [ExcludeFromCodeCoverage(Justification = "It is not necessary to query the logger entries with UnitTests")]
        private async Task<bool> CheckRemoteFileHasChangedAsync(string stage, string expectedETag, DateTimeOffset? expectedLastModified, CancellationToken cancellationToken)
        {

             _Logger.LogDebug("{requestingServiceName}: Check if '{remoteFilePath}' has changed on server", _RequestingServiceName, RemoteFilePath);

            using SuiteHttpRequestMessage request = new(HttpMethod.Head, RemoteFilePath);
            using ISuiteHttpResponseMessage response = await _HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken, this._Policies).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            string actualETag = response.HeadersETagTag;
            DateTimeOffset? actualLastModified = response.Content.HeadersLastModified;

            // Capture the actual values from the server response
            bool hasChanged = !string.Equals(actualETag, expectedETag, StringComparison.Ordinal) ||
                                !Nullable.Equals(actualLastModified, expectedLastModified);

            // On a change the details go both to the regular log and to telemetry.
            if (hasChanged)
            {
                // Log the discrepancies
                _Logger.LogError("{requestingServiceName}: Download failed during {stage} for {localFilePath}. Expected ETag: {expectedETag}, but got: {actualETag}. Expected LastModified: {expectedLastModified}, but got: {actualLastModified}",
                    _RequestingServiceName, stage, LocalFilePath, expectedETag, actualETag, expectedLastModified, actualLastModified);

                // Additionally log to telemetry
                _TelemetryLogger.LogError("{requestingServiceName}: Download failed during {stage} for {localFilePath}. Expected ETag: {expectedETag}, but got: {actualETag}. Expected LastModified: {expectedLastModified}, but got: {actualLastModified}",
                    _RequestingServiceName, stage, LocalFilePath, expectedETag, actualETag, expectedLastModified, actualLastModified);

                return true;
            }

            return false;
        }


        /// <summary>
        /// Handles the retry logic if the downloaded file is corrupted due to a lost connection.
        /// </summary>
        private async Task<FileDownloadJob> HandleDownloadRetryAsync(CancellationToken cancellationToken)
        {
            // Delete temporary file in case of connection lost
            if (!string.IsNullOrWhiteSpace(_TempFilePath) && _FileService.Exists(_TempFilePath))
            {
                // The temp path of the broken attempt is deleted here; the recursive attempt then
                // creates a new GUID temp path.
                _FileService.Delete(_TempFilePath);
            }

            _Logger.LogInformation("{requestingServiceName}: Repeat Download for {localFilePath}", _RequestingServiceName, LocalFilePath);

            // Recursive download retry
            return await DownloadAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true or false when integrity can be decided, and null when it cannot. A SHA-256
        /// taken from the ETag is compared case-insensitively to the file's checksum; if none is
        /// found or no checksum can be computed, the injected validator decides.
        /// </summary>
        private bool? TryValidateIntegrity(string filePath, string responseETag)
        {
            // If the server provides a SHA256 checksum via ETag, prefer that.
            string expectedSha256 = TryGetSha256FromETag(responseETag);
            if (!string.IsNullOrWhiteSpace(expectedSha256))
            {
                string actualSha256 = this._CheckSumService.CalculateCheckSum(filePath);
                if (!string.IsNullOrWhiteSpace(actualSha256))
                {
                    return string.Equals(actualSha256, expectedSha256, StringComparison.InvariantCultureIgnoreCase);
                }

                _Logger.LogWarning("{requestingServiceName}: Failed to calculate checksum for ETag validation for {filePath}", _RequestingServiceName, filePath);
            }

            return TryValidateIntegrityWithInternalValidator(filePath);
        }

        [ExcludeFromCodeCoverage(Justification = "ETag SHA256 parsing is temporarily disabled until the server team confirms the final ETag format.")]
        private static string TryGetSha256FromETag(string eTag)
        {
            if (string.IsNullOrWhiteSpace(eTag))
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// False when the file is missing, null when no validator exists or it throws, otherwise
        /// whatever the validator returns.
        /// </summary>
        private bool? TryValidateIntegrityWithInternalValidator(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !_FileService.Exists(filePath))
            {
                return false;
            }
          
            if (_IntegrityValidator == null)
            {
                return null;
            }

            try
            {
                return _IntegrityValidator(filePath);
            }
            catch (Exception exception)
            {
                _Logger.LogWarning(exception, "{requestingServiceName}: IntegrityValidator failed for {filePath}", _RequestingServiceName, filePath);
                return null;
            }
        }

        /// <summary>
        /// Deletes the whole cache directory of an entry; errors are logged and swallowed so
        /// cleanup never ends a download.
        /// </summary>
        private void TryDeleteCacheEntry(DownloadCacheInfo cacheInfo)
        {
            if (cacheInfo == null)
            {
                return;
            }

            try
            {
                if (_DirectoryService.Exists(cacheInfo.CacheDirectory))
                {
                    _DirectoryService.Delete(cacheInfo.CacheDirectory, recursive: true);
                }
            }
            catch (Exception exception)
            {
                _Logger.LogWarning(exception, "{requestingServiceName}: Failed to delete cache directory {cacheDirectory}",
                    _RequestingServiceName, cacheInfo.CacheDirectory);
            }
        }

        /// <summary>
        /// Applies a 304 reply to the cache entry: new ETag and Last-Modified values are written
        /// when the server sent them, otherwise the cached ones are kept, and the timestamp and
        /// expiry are always rewritten.
        /// </summary>
        private void UpdateCacheMetadataFromNotModifiedResponse(ISuiteHttpResponseMessage response)
        {
            if (_CacheInfo == null || string.IsNullOrWhiteSpace(_CacheInfo.CachedBinaryFilePath))
            {
                return;
            }

            string newETag = response.HeadersETagTag;
            DateTimeOffset? newLastModified = response.Content.HeadersLastModified;
            ResponseCacheNoStore = response.HeadersCacheControlNoStore == true;
            ResponseCacheNoCache = response.HeadersCacheControlNoCache == true;

            // A 304 without an ETag leaves the stored ETag file unchanged and keeps the cached
            // value for validation.
            if (!string.IsNullOrWhiteSpace(newETag))
            {
                _FileService.WriteAllText(_CacheInfo.ETagFilePath, newETag);
                ResponseETag = newETag;
            }
            else
            {
                ResponseETag = _CacheInfo.ETag;
            }

            if (newLastModified != null)
            {
                _FileService.WriteAllText(_CacheInfo.LastModifiedFilePath, newLastModified.Value.ToString("O", CultureInfo.InvariantCulture));
                ResponseLastModified = newLastModified;
            }
            else
            {
                ResponseLastModified = _CacheInfo.LastModified;
            }

            // Refreshing the timestamp moves this entry later in the oldest-first cleanup order.
            _FileService.WriteAllText(_CacheInfo.TimestampFilePath, DateTimeOffset.UtcNow.ToString("O", CultureInfo.InvariantCulture));
            TimeSpan? maxAge = response.HeadersCacheControlMaxAge;
            // Same rule as for a 200 reply: max-age gives a new expiry unless no-cache is set;
            // otherwise the sentinel is stored, so the entry never expires by time.
            if (!ResponseCacheNoCache && maxAge != null)
            {
                DateTimeOffset newExpirationDate = DateTimeOffset.UtcNow.Add(maxAge.Value);
                _FileService.WriteAllText(_CacheInfo.ExpirationFilePath, newExpirationDate.ToString("O", CultureInfo.InvariantCulture));
                ResponseExpirationDate = newExpirationDate;
            }
            else
            {
                _FileService.WriteAllText(_CacheInfo.ExpirationFilePath, _NOT_AVAILABLE);
                ResponseExpirationDate = null;
            }

            // keep CacheInfo aligned with the latest stored metadata for subsequent cache writes (if needed)
            _CacheInfo = new DownloadCacheInfo(_CacheInfo.CacheDirectory, _CacheInfo.CachedBinaryFilePath, _CacheInfo.ETagFilePath, _CacheInfo.LastModifiedFilePath, _CacheInfo.TimestampFilePath, _CacheInfo.ExpirationFilePath, ResponseETag, ResponseLastModified, ResponseExpirationDate);
        }

        /// <summary>
        /// Returns null unless all five cache files exist; missing or unparsable metadata values
        /// become null instead of failing.
        /// </summary>
        private DownloadCacheInfo TryCreateCacheInfo(string remoteFilePath)
        {
            DownloadCacheInfo cacheInfo = GetCacheInfo(remoteFilePath);
            bool allCacheFilesExist = _FileService.Exists(cacheInfo.CachedBinaryFilePath)
                                        && _FileService.Exists(cacheInfo.ETagFilePath)
                                        && _FileService.Exists(cacheInfo.LastModifiedFilePath)
                                        && _FileService.Exists(cacheInfo.TimestampFilePath)
                                        && _FileService.Exists(cacheInfo.ExpirationFilePath);

            if (!allCacheFilesExist)
            {
                return null;
            }

            // The sentinel written for a missing ETag is turned back into null.
            string eTag = _FileService.ReadAllText(cacheInfo.ETagFilePath)?.Trim();
            if (string.Equals(eTag, _NOT_AVAILABLE, StringComparison.Ordinal))
            {
                eTag = null;
            }

            DateTimeOffset? lastModified = null;
            string lastModifiedValue = _FileService.ReadAllText(cacheInfo.LastModifiedFilePath)?.Trim();
            // Values are written with the round-trip "O" format, and RoundtripKind parses them
            // back with their offsets.
            if (!string.IsNullOrWhiteSpace(lastModifiedValue) &&
                !string.Equals(lastModifiedValue, _NOT_AVAILABLE, StringComparison.Ordinal) &&
                DateTimeOffset.TryParse(lastModifiedValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTimeOffset parsedLastModified))
            {
                lastModified = parsedLastModified;
            }

            DateTimeOffset? expirationDate = null;
            string expirationValue = _FileService.ReadAllText(cacheInfo.ExpirationFilePath)?.Trim();
            if (!string.IsNullOrWhiteSpace(expirationValue) &&
                !string.Equals(expirationValue, _NOT_AVAILABLE, StringComparison.Ordinal) &&
                DateTimeOffset.TryParse(expirationValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTimeOffset parsedExpirationDate))
            {
                expirationDate = parsedExpirationDate;
            }

            return new DownloadCacheInfo(
                cacheInfo.CacheDirectory,
                cacheInfo.CachedBinaryFilePath,
                cacheInfo.ETagFilePath,
                cacheInfo.LastModifiedFilePath,
                cacheInfo.TimestampFilePath,
                cacheInfo.ExpirationFilePath,
                eTag,
                lastModified,
                expirationDate);
        }

        /// <summary>
        /// Stores the downloaded file and its metadata under the entry for remoteFilePath.
        /// no-store, or a response with neither ETag nor Last-Modified, deletes any existing entry,
        /// because it could never be revalidated.
        /// </summary>
        private void WriteCacheEntry(string remoteFilePath, string localFilePath, string eTag, DateTimeOffset? lastModified, DateTimeOffset? expirationDate, bool noStore)
        {
            DownloadCacheInfo cacheInfo = GetCacheInfo(remoteFilePath);

            if (noStore || (eTag == null && lastModified == null))
            {
                if (_DirectoryService.Exists(cacheInfo.CacheDirectory))
                {
                    _DirectoryService.Delete(cacheInfo.CacheDirectory, recursive: true);
                }
                return;
            }

            IFileInfo localFileInfo = _FileService.GetFileInfo(localFilePath);
            // A file that cannot be inspected or is over 100 MiB is left uncached; any older entry
            // for it stays in place.
            if (localFileInfo == null || localFileInfo.Length > _MAX_CACHE_FILE_SIZE_BYTES)
            {
                _Logger.LogDebug("{requestingServiceName}: Skipping cache for {localFilePath} due to file size", _RequestingServiceName, localFilePath);
                return;
            }

            // Caching is skipped when cleanup cannot bring free space above the minimum.
            if (!TryEnsureMinimumFreeDiskSpace())
            {
                _Logger.LogDebug("{requestingServiceName}: Skipping cache for {localFilePath} due to low disk space", _RequestingServiceName, localFilePath);
                return;
            }

            if (!_DirectoryService.Exists(cacheInfo.CacheDirectory))
            {
                _DirectoryService.CreateDirectory(cacheInfo.CacheDirectory);
            }

            // The binary is copied before the metadata, so TryCreateCacheInfo finds all five files
            // only after the full sequence has run.
            _FileService.Copy(localFilePath, cacheInfo.CachedBinaryFilePath, overwrite: true);
            _FileService.WriteAllText(cacheInfo.ETagFilePath, string.IsNullOrWhiteSpace(eTag) ? _NOT_AVAILABLE : eTag);
            _FileService.WriteAllText(cacheInfo.LastModifiedFilePath, lastModified != null ? lastModified.Value.ToString("O", CultureInfo.InvariantCulture) : _NOT_AVAILABLE);
            _FileService.WriteAllText(cacheInfo.TimestampFilePath, DateTimeOffset.UtcNow.ToString("O", CultureInfo.InvariantCulture));
            _FileService.WriteAllText(cacheInfo.ExpirationFilePath, expirationDate != null ? expirationDate.Value.ToString("O", CultureInfo.InvariantCulture) : _NOT_AVAILABLE);
            // All five files get the Temporary attribute.
            _FileService.SetAttributes(cacheInfo.CachedBinaryFilePath, FileAttributes.Temporary);
            _FileService.SetAttributes(cacheInfo.ETagFilePath, FileAttributes.Temporary);
            _FileService.SetAttributes(cacheInfo.LastModifiedFilePath, FileAttributes.Temporary);
            _FileService.SetAttributes(cacheInfo.TimestampFilePath, FileAttributes.Temporary);
            _FileService.SetAttributes(cacheInfo.ExpirationFilePath, FileAttributes.Temporary);
        }

        /// <summary>
        /// Returns true when free space is above 15 percent, deleting cache entries oldest first
        /// until it is; returns false when even removing every entry is not enough. With no cache
        /// root it returns true without measuring.
        /// </summary>
        private bool TryEnsureMinimumFreeDiskSpace()
        {
            double GetFreeDiskSpacePercent()
            {
                // Space is measured on the drive holding the suite temp directory; an unknown root
                // counts as 0 percent free.
                string root = Path.GetPathRoot(_EnvironmentService.SuiteTempDirectory);
                if (string.IsNullOrWhiteSpace(root))
                {
                    return _NO_FREE_DISK_SPACE_PERCENT;
                }

                IDriveInfo drive = this._DriveInfoService.GetDrives()
                    .FirstOrDefault(x => string.Equals(x.Name, root, StringComparison.OrdinalIgnoreCase));

                // A missing, not ready or zero-size drive also counts as 0 percent, so cleanup
                // runs.
                if (drive == null || !drive.IsReady || drive.TotalSize <= 0)
                {
                    return _NO_FREE_DISK_SPACE_PERCENT;
                }

                // Note: AvailableFreeSpace accounts for quota/storage limits.
                return (double)drive.AvailableFreeSpace / drive.TotalSize * _HUNDRED_PERCENT;
            }

            string cacheRoot = this._EnvironmentService.SuiteDownloadCacheDirectory;
            if (!_DirectoryService.Exists(cacheRoot))
            {
                // Nothing to clean.
                return true;
            }

            // Example: 20 GB free of 200 GB is 10 percent, so cleanup runs; exactly 15 percent
            // also triggers it.
            if (GetFreeDiskSpacePercent() > _MIN_FREE_DISK_SPACE_PERCENT)
            {
                return true;
            }

            // Orders entries by stored timestamp, oldest first; incomplete entries (fewer than
            // five files), missing or sentinel timestamps and read errors sort as MinValue and are
            // deleted first.
            List<string> cacheDirectories = _DirectoryService.GetDirectories(cacheRoot)?
                                                        .OrderBy(cacheDirectory =>
                                                        {
                                                            try
                                                            {
                                                                if (_DirectoryService.GetFiles(cacheDirectory).Count < 5)
                                                                {
                                                                    return DateTimeOffset.MinValue;
                                                                }

                                                                string timestampPath = Path.Combine(cacheDirectory, _TIMESTAMP_FILE_NAME);
                                                                if (!_FileService.Exists(timestampPath))
                                                                {
                                                                    return DateTimeOffset.MinValue;
                                                                }

                                                                string timestampValue = _FileService.ReadAllText(timestampPath)?.Trim();
                                                                if (string.IsNullOrWhiteSpace(timestampValue) || string.Equals(timestampValue, _NOT_AVAILABLE, StringComparison.InvariantCulture))
                                                                {
                                                                    return DateTimeOffset.MinValue;
                                                                }

                                                                return DateTimeOffset.TryParse(timestampValue, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTimeOffset timestamp)
                                                                    ? timestamp
                                                                    : DateTimeOffset.MinValue;
                                                            }
                                                            catch
                                                            {
                                                                return DateTimeOffset.MinValue;
                                                            }
                                                        }).ToList() ?? [];
            // Deletes one entry at a time and measures again after each, so only as much of the
            // cache is removed as needed; failed deletes are logged and the loop continues.
            foreach (string cacheDirectory in cacheDirectories)
            {
                try
                {
                    _DirectoryService.Delete(cacheDirectory, recursive: true);
                }
                catch (Exception exception)
                {
                    _Logger.LogError(exception, "{requestingServiceName}: Failed to delete cache directory {cacheDirectory}", _RequestingServiceName, cacheDirectory);
                }

                if (GetFreeDiskSpacePercent() > _MIN_FREE_DISK_SPACE_PERCENT)
                {
                    return true;
                }
            }

            // Still not enough space after cleanup.
            return false;
        }

        /// <summary>
        /// Derives the cache entry paths for a remote path; the metadata values are left null for
        /// TryCreateCacheInfo to read.
        /// </summary>
        private DownloadCacheInfo GetCacheInfo(string remoteFilePath)
        {
            static string GetCacheKey(string remoteFilePath)
            {
                ArgumentException.ThrowIfNullOrWhiteSpace(remoteFilePath, nameof(remoteFilePath));
                // The key is built from the full, lower-cased and normalized path, so paths
                // differing only in letter case share one entry.
                remoteFilePath = PathHelpers.NormalizePathOrUrl(Path.GetFullPath(remoteFilePath).ToLowerInvariant());
                byte[] remoteFilePathHash = SHA256.HashData(Encoding.UTF8.GetBytes(remoteFilePath));
                // Hex encoding of the SHA-256 hash, two lower-case digits per byte, gives a
                // 64-character directory name.
                return remoteFilePathHash.Aggregate(string.Empty, (current, @byte) => current + @byte.ToString("x2", CultureInfo.InvariantCulture));
            }

            string cacheKey = GetCacheKey(remoteFilePath);
            string cacheDirectory = Path.Combine(this._EnvironmentService.SuiteDownloadCacheDirectory, cacheKey);
            // The binary keeps the remote file name, e.g. a path ending in "setup.exe" is cached
            // as "setup.exe"; a path ending in a separator has no name and uses the key instead.
            string cachedBinaryFileName = Path.GetFileName(remoteFilePath);
            if (string.IsNullOrWhiteSpace(cachedBinaryFileName))
            {
                cachedBinaryFileName = cacheKey;
            }

            string cachedBinaryFilePath = Path.Combine(cacheDirectory, cachedBinaryFileName);

            return new DownloadCacheInfo(cacheDirectory, cachedBinaryFilePath,
                Path.Combine(cacheDirectory, _ETAG_FILE_NAME),
                Path.Combine(cacheDirectory, _LAST_MODIFIED_FILE_NAME),
                Path.Combine(cacheDirectory, _TIMESTAMP_FILE_NAME),
                Path.Combine(cacheDirectory, _EXPIRATION_FILE_NAME),
                eTag: null, lastModified: null, expirationDate: null);
        }
    }
}
