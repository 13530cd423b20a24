/*
 * Turns ILogger calls into timestamped notifications and writes them to JSON log files under a
 * target directory, each file zipped when it is closed. Each category gets a Logger, which hands
 * the calling scope's state to the provider; the provider queues one notification per enabled call
 * on a lazily created AsyncDataUpdater. That updater is built with three callbacks: one that
 * creates the single UpdaterData, one that writes each batch, and one that disposes it. A batch is
 * sorted by time and matched to authenticated user data, and entries are split into files so that
 * each file holds one session, one authentication id and one personalisation state. UpdaterData
 * owns the open file and its buffers: it writes a JSON prefix, then appended entries, and a
 * closing suffix that each later flush seeks back over and rewrites.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelvoTro.TelemetryNetCommon;
using VelvoTro.TelemetryNetCommon.Contracts;


namespace VelvoTro.TelemetryNetWriter
{
  /// <summary>
  /// Provider object for custom Logger 
  /// Custom logger registers a new file in agreed directory
  /// </summary>
  public partial class TelemetryLoggerProvider : ILoggerProvider
  {
    #region Constants
    /// <summary>
    /// Compared with differences of Stopwatch.GetTimestamp values, so this equals 2 minutes only
    /// when Stopwatch.Frequency is 10,000,000 ticks per second (120 s × 10^7).
    /// </summary>
    public const long MIN_FILE_GENERATION_PERIOD = 1_200_000_000; //2 minutes in Stopwatch ticks
    /// <summary>
    /// 20 × 1024 × 1024 bytes; the lower bound applied to a size read from the registry.
    /// </summary>
    public const long MIN_LOGS_SIZE = 20_971_520; //20 Mb
    /// <summary>
    /// 200 × 1024 × 1024 bytes; used when the registry gives no usable size.
    /// </summary>
    public const long DEFAULT_LOGS_SIZE = 209_715_200; //200 Mb
    #endregion

    #region Internal types
    /// <summary>
    /// Called each time DataUpdaterUpdateAsync starts a new session; the default returns a fresh
    /// Guid.
    /// </summary>
    public delegate Guid SessionIdProviderFunc();
    /// <summary>
    /// Receives the earliest timestamp of a batch and returns an upper timestamp bound plus a list
    /// of user data entries; FindCorrespondingUserData treats the first entry as the earliest and
    /// covers notifications only up to the bound.
    /// </summary>
    public delegate Task<(long, IReadOnlyList<IAuthenticatedUserData>)> AuthenticatedUserDataProviderAsyncFunc(long startTimeStamp);

    /// <summary>
    /// Logger.BeginScope pushes one of these onto its stack; Id lets Dispose find its own entry,
    /// and DisposeAction runs after the pop.
    /// </summary>
    public interface IScopeData : IDisposable
    {
      Guid Id { get; }

      object State { get; }
      Type StateType { get; }

      Action DisposeAction { get; set; }
    }
    #endregion

    #region Class overrides
    #endregion

    #region Events
    #endregion

    #region Class implementation

    /// <summary>
    /// Constructor for testing
    /// </summary>
    internal TelemetryLoggerProvider(string baseFilePath, long maxLogsSize, Guid applicationId, string applicationVersion,
      SessionIdProviderFunc sessionIdProvider, AuthenticatedUserDataProviderAsyncFunc authenticatedUserDataProviderAsync, LogLevel logLevel = LogLevel.Information,
      long minFileGenerationPeriod = MIN_FILE_GENERATION_PERIOD)
      : this(applicationId, applicationVersion, sessionIdProvider, authenticatedUserDataProviderAsync, logLevel)
    {
      // Setting these directly means the lazy getters never read the default path or the registry
      // size.
      BaseTargetFilePath = baseFilePath;
      MaxLogsSize = maxLogsSize;
      _MinFileGenerationPeriod = minFileGenerationPeriod;
    }

    internal TelemetryLoggerProvider(Guid applicationId, string applicationVersion, 
                                     SessionIdProviderFunc sessionIdProvider, 
                                     AuthenticatedUserDataProviderAsyncFunc authenticatedUserDataProvider, 
                                     LogLevel logLevel = LogLevel.Information)
    {
      // Null delegates fall back to the static defaults below, so later calls need no null checks.
      _AuthenticatedUserDataProviderAsync = authenticatedUserDataProvider ?? DefaultAuthenticatedUserDataProviderAsync;
      _SessionIdProvider = sessionIdProvider ?? DefaultSessionIdProvider;
      ApplicationId = applicationId;
      ApplicationVersion = applicationVersion;
      LogLevel = logLevel;

      // Raw account name; UpdaterData anonymises it before it is written to a file prefix.
      AccountId = OperatingSystem.IsWindows() ? WindowsIdentity.GetCurrent().Name : Environment.UserName;
    }

    public void Dispose()
    {
      // A null _Loggers is what IsDisposed tests, so from here CreateLogger returns NullLogger and
      // Log and BeginScope on existing loggers do nothing.
      _Loggers?.Clear();
      _Loggers = null;

      // The DataUpdater getter will not recreate the updater, because IsDisposed is now true.
      _DataUpdater?.Dispose();
      _DataUpdater = null;
    }

    public static ILoggerProvider Create(Guid applicationId, string applicationVersion,
                                    SessionIdProviderFunc sessionIdProvider,
                                    AuthenticatedUserDataProviderAsyncFunc authenticatedUserDataProvider,
                                    LogLevel logLevel = LogLevel.Information)
    {
      // The stored no-telemetry setting decides between a NullLoggerProvider and a real provider.
      return TelemetryDefaultSettings.GetNoTelemetryDataValue() ?
        Create(true, applicationId, applicationVersion, sessionIdProvider, authenticatedUserDataProvider, logLevel) :
        Create(false, applicationId, applicationVersion, sessionIdProvider, authenticatedUserDataProvider, logLevel);
    }

    /// <summary>
    /// Used in tests to deterministically construct an object.
    /// We must get a special value for noTelemetryDataValue without accessing registry 
    /// since our tests expect to construct an object.
    /// This way we also bypass path peoperty initialization that also may access the registry.
    /// It cannot be initialized here as we cannot get a proper path (we return null on purpose).
    /// </summary>
    internal static ILoggerProvider Create(bool noTelemetryDataValue, Guid applicationId, string applicationVersion,
                                    SessionIdProviderFunc sessionIdProvider,
                                    AuthenticatedUserDataProviderAsyncFunc authenticatedUserDataProvider,
                                    LogLevel logLevel)
    {
      return noTelemetryDataValue ?
        NullLoggerProvider.Instance :
        new TelemetryLoggerProvider(applicationId, applicationVersion,
                                    sessionIdProvider, authenticatedUserDataProvider, logLevel);
    }

    /// <summary>
    /// Creates a new <see cref="ILogger"/> instance.
    /// </summary>
    public ILogger CreateLogger(string categoryName)
    {
      // One Logger per category name, so every caller of a category shares the same scope stack;
      // after disposal a NullLogger is returned.
      return _Loggers == null ? NullLogger.Instance : _Loggers.GetOrAdd(categoryName, (category) => new Logger(this, categoryName));
    }

    /// <summary>
    /// Registry values may be stored as int, long or text; for example 50, 50L and "50" all give
    /// 50, while null or "abc" give defaultValue.
    /// </summary>
    internal static long ObjectToLong(object value, long defaultValue)
    {
      long result = defaultValue;

      switch(value)
      {
        case int integerValue: result = integerValue; break;
        case long  longValue: result = longValue; break;
        default:
          if (value is string stringValue && long.TryParse(stringValue, out long parsedValue))
          {
            result = parsedValue;
          };
          break;
      }

      return result;
    }

    private static long GetMaxLogsSizeFromRegistry()
    {
      long result;

      // On non-Windows systems subKey is null, so GetValue is never called and ObjectToLong
      // receives null.
      using(RegistryKey subKey = OperatingSystem.IsWindows() ? Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Zenlelio\QualitySuite\Telemetry") : null)
      {
        result = ObjectToLong(subKey?.GetValue("MaxSize"), -1) * 1024 * 1024; //From Mb to bytes
      }

      // A missing value gives -1 × 1,048,576, which is negative, so the default is used; 10 gives
      // 10,485,760, raised to 20,971,520; 0 also gets the minimum; 500 gives 524,288,000.
      return result < 0 ? DEFAULT_LOGS_SIZE :                 //Default value
             result < MIN_LOGS_SIZE ? MIN_LOGS_SIZE : result; //No less than MIN_LOGS_SIZE
    }    

    /// <summary>
    /// LogLevel.None turns everything off; otherwise it is a threshold, so at Information, Warning
    /// passes and Debug does not.
    /// </summary>
    private bool IsEnabled(LogLevel logLevel)
    {
      return LogLevel != LogLevel.None && logLevel >= LogLevel;
    }

    /// <summary>
    /// The IDisposable returned is the scope itself, so disposing it runs ScopeData.Dispose, which
    /// pops the stack.
    /// </summary>
    private IDisposable BeginScope(string categoryName, IScopeData scope)
    {
      // The logger pushes a scope onto its stack only when it is returned here, since a null
      // scope is never disposed and so never popped.
      return IsDisposed || LogLevel == LogLevel.None ? null : scope;
    }

    /// <summary>
    /// The formatter runs here on the caller's thread inside LogNotification.Create; the first such
    /// call also creates the updater through the DataUpdater getter.
    /// </summary>
    private void Log<TState>(string categoryName, IScopeData scope, LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
      if (!IsDisposed && IsEnabled(logLevel))
      {
        DataUpdater.EnqueueNotification(
          LogNotification.Create(categoryName, scope, logLevel, eventId, state, exception, formatter)
          );
      }
    }

    /// <summary>
    /// Returns null when cancelled or when no path is configured; DataUpdaterUpdateAsync then
    /// discards every batch. The empty SessionId forces the first written entry to start a session.
    /// </summary>
    private UpdaterData DataUpdaterAllocate(CancellationToken token)
    {
      UpdaterData result;

      if (!token.IsCancellationRequested && !string.IsNullOrWhiteSpace(BaseTargetFilePath))
      {
        result = new UpdaterData(BaseTargetFilePath, MaxLogsSize);
        result.ApplicationId = ApplicationId;
        result.ApplicationVersion = ApplicationVersion;
        result.AccountId = AccountId;
        result.SessionId = Guid.Empty;
        result.AuthenticationId = string.Empty;
        result.IsPersonalized = false;
      }
      else result = null;

      return result;
    }

    /// <summary>
    /// Writes one batch: sorts it, resolves user data for each entry, splits files on session
    /// changes or size, flushes, and then closes a file that has grown too old.
    /// </summary>
    private async Task DataUpdaterUpdateAsync(CancellationToken token, UpdaterData data, IList<LogNotification> notifications)
    {
      if(!token.IsCancellationRequested)
      {
        // With no UpdaterData the batch is cleared and dropped.
        if (data != null)
        {
          if (!data.IsDisposed)
          {
            if (notifications.Count > 0)
            {
              // Entries from many threads can arrive out of order; the user data lookup and the
              // file splits rely on ascending time. The passed list is emptied once it has been
              // copied.
              List<LogNotification> sortedNotifications = notifications.OrderBy(notification => notification.TimestampInUnixMilliseconds).ToList();

              notifications.Clear();

              // Fallback when the provider gives nothing: one non-personalised entry with a null
              // authentication id, covering the batch from its first to its last timestamp.
              ValueTuple<long, AuthenticatedUserData[]> defaultAuthenticatedUserData =
                (sortedNotifications[sortedNotifications.Count - 1].TimestampInUnixMilliseconds,
                  new AuthenticatedUserData[] { new AuthenticatedUserData (sortedNotifications[0].TimestampInUnixMilliseconds, null, false)});

              ValueTuple<long, IReadOnlyList<IAuthenticatedUserData>> authenticatedUserData;

              // Only the earliest timestamp is passed; the returned bound decides which later
              // entries still match.
              authenticatedUserData = await _AuthenticatedUserDataProviderAsync(sortedNotifications[0].TimestampInUnixMilliseconds).ConfigureAwait(false);

              if (authenticatedUserData.Item2 == null || authenticatedUserData.Item2.Count == 0)
              {
                authenticatedUserData = (defaultAuthenticatedUserData.Item1, defaultAuthenticatedUserData.Item2);
              }

              foreach (LogNotification notification in sortedNotifications)
              {
                // Entries that fall outside the returned range get null and are skipped without
                // being written.
                IAuthenticatedUserData userData = FindCorrespondingUserData(authenticatedUserData, notification.TimestampInUnixMilliseconds);

                if (userData != null)
                {
                  // A change in personalisation or authentication id, or no session yet, closes the
                  // current file and starts a new session. Each file then holds entries of one
                  // session, one authentication id and one personalisation state only.
                  if( data.IsPersonalized != userData.IsPersonalized || //Create a new file as we have possibly word wasn't personalized previously
                      !string.Equals(data.AuthenticationId, userData.AuthenticationId, StringComparison.InvariantCulture) ||
                      data.SessionId == Guid.Empty)
                  {
                    // Pending entries are flushed before closing. CloseOpenedFile resets SessionId
                    // to empty, so the new session id must be assigned after it, not before.
                    await data.FlushSerializedObjectsToOpenedFileAsync().ConfigureAwait(false);
                    data.CloseOpenedFile();

                    data.SessionId = _SessionIdProvider();
                    data.AuthenticationId = userData.AuthenticationId;
                    data.IsPersonalized = userData.IsPersonalized;
                  }

                  // A file is opened only when needed. If OpenNewFileAsync cannot free enough
                  // space it opens none, and SerializeObject then throws NotSupportedException.
                  if (!data.FileCreationTimestamp.HasValue) await data.OpenNewFileAsync().ConfigureAwait(false);
                  data.SerializeObject<EncryptedLogNotificationData>(notification);

                  //If current file is bigger than half of the maximal size the save it
                  if (data.FileSize > MaxLogsSize / 2)
                  {
                    // FileSize is the stream length, which counts only entries already flushed.
                    // With the 200 MB default, a file whose flushed length is over 104,857,600
                    // bytes is closed here.
                    await data.FlushSerializedObjectsToOpenedFileAsync().ConfigureAwait(false);
                    data.CloseOpenedFile();
                  }
                }
              }

              // Writes the remaining buffered entries and the closing suffix, so the file on disk
              // is valid JSON after every batch.
              await data.FlushSerializedObjectsToOpenedFileAsync().ConfigureAwait(false);
            }

            //If the file checking interval elapsed, let's flush what we have in memory (if anything) and close the file
            if (data.FileCreationTimestamp.HasValue && Stopwatch.GetTimestamp() - data.FileCreationTimestamp.Value >= _MinFileGenerationPeriod)
            {
              // Runs even for an empty batch. A file opened at tick T closes once now − T reaches
              // the period, and because closing clears SessionId, the next entry starts a new
              // session.
              await data.FlushSerializedObjectsToOpenedFileAsync().ConfigureAwait(false);
              data.CloseOpenedFile();
            }
          }
        }
        else notifications.Clear();
      }
    }

    private void DataUpdaterRelease(UpdaterData data)
    {
      // Null when allocation returned null.
      data?.Dispose();
    }

    /// <summary>
    /// Picks the last entry whose Timestamp is ≤ the notification time, within [data[0].Timestamp,
    /// timestamp]. With bound 1000 and entries at 100 and 500: 300 → entry 100, 700 → entry 500, 50
    /// or 1200 → null.
    /// </summary>
    private static IAuthenticatedUserData FindCorrespondingUserData((long timestamp, IReadOnlyList<IAuthenticatedUserData> data) userData, long notificationTimestamp)
    {
      if(userData.data == null || userData.data.Count == 0 || notificationTimestamp > userData.timestamp || notificationTimestamp < userData.data[0].Timestamp)
      {
        return null;
      }
      else return userData.data.Last(data => data.Timestamp <= notificationTimestamp);
    }

    /// <summary>
    /// Check if the object had been already disposed
    /// </summary>
    public bool IsDisposed => _Loggers == null;

    /// <summary>
    /// Log level
    /// </summary>
    public LogLevel LogLevel { get; set; }

    /// <summary>
    /// Application (product) telemetry ID (GUID)
    /// </summary>
    public Guid ApplicationId { get; }

    /// <summary>
    /// Application (product) current version
    /// </summary>
    public string ApplicationVersion { get; }

    /// <summary>
    /// Customer ID - non-personalized
    /// </summary>
    public string AccountId { get; }

    /// <summary>
    /// Non-null from construction; Dispose sets it to null, which is the disposed state.
    /// </summary>
    private ConcurrentDictionary<string, Logger> _Loggers = new ConcurrentDictionary<string, Logger>();

    /// <summary>
    /// Created on first access through DataUpdater, and disposed in Dispose.
    /// </summary>
    private AsyncDataUpdater<UpdaterData, LogNotification> _DataUpdater = null;

    private string _BaseTargetFilePath = null;
    /// <summary>
    /// Resolved lazily; if GetPathValue returns null the lookup repeats on each access, and
    /// DataUpdaterAllocate returns null.
    /// </summary>
    private string BaseTargetFilePath
    {
      get => _BaseTargetFilePath ?? (_BaseTargetFilePath = TelemetryDefaultSettings.GetPathValue());
      set => _BaseTargetFilePath = value;
    }

    /// <summary>
    /// Maximal size of the file where telemetry data is being stored
    /// When the maximal size is reached the log files are deleted starting from the oldest one
    /// </summary>
    private long? _MaxLogsSize = null;
    /// <summary>
    /// Read from the registry once and then cached; the test constructor presets it.
    /// </summary>
    private long MaxLogsSize
    {
      get => _MaxLogsSize ?? (_MaxLogsSize = GetMaxLogsSizeFromRegistry()).Value;
      set => _MaxLogsSize = value;
    }

    /// <summary>
    /// Overridden only by the test constructor.
    /// </summary>
    private readonly long _MinFileGenerationPeriod = MIN_FILE_GENERATION_PERIOD;

    private readonly AuthenticatedUserDataProviderAsyncFunc _AuthenticatedUserDataProviderAsync;
    private readonly SessionIdProviderFunc _SessionIdProvider;

    /// <summary>
    /// Lazily creates the updater with the three callbacks; after disposal it returns whatever is
    /// left, which is null once Dispose has run.
    /// </summary>
    private AsyncDataUpdater<UpdaterData, LogNotification> DataUpdater
    {
      get
      {
        if(!IsDisposed && _DataUpdater == null)
        {
          _DataUpdater = new AsyncDataUpdater<UpdaterData, LogNotification>(DataUpdaterAllocate, DataUpdaterUpdateAsync, DataUpdaterRelease);
        }

        return _DataUpdater;
      }
    }

    private static Guid DefaultSessionIdProvider()
    {
      return Guid.NewGuid();
    }

    /// <summary> WARNING! Test method!
    /// This method should not be called in any release version!
    /// It always returns a single authenticated user data that is not personalized with an empty date and current timestamp for telemetry data.
    /// </summary>
    private static Task<ValueTuple<long, IReadOnlyList<IAuthenticatedUserData>>> DefaultAuthenticatedUserDataProviderAsync(long startTimeStamp)
    {
      // Returns an already completed task. Item1 is the current time, so every entry from
      // startTimeStamp up to now maps to one non-personalised entry with an empty authentication
      // id.
      TaskCompletionSource<ValueTuple<long, IReadOnlyList<IAuthenticatedUserData>>> taskCompletionSource = new TaskCompletionSource<ValueTuple<long, IReadOnlyList<IAuthenticatedUserData>>>();

      taskCompletionSource.SetResult(new ValueTuple<long, IReadOnlyList<IAuthenticatedUserData>>(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
        new AuthenticatedUserData[] { new AuthenticatedUserData(startTimeStamp, string.Empty, false) }));

      return taskCompletionSource.Task;
    }
    #endregion

    #region Internal types
    /// <summary> WARNING! Very complex logic!
    /// </summary>
    private class Logger : ILogger
    {
      /// <summary>
      /// Holds the provider so that the level, scope and log decisions stay in one place.
      /// </summary>
      public Logger(TelemetryLoggerProvider parent, string categoryName)
      {
        _Parent = parent;
        _CategoryName = categoryName;
      }

      public bool IsEnabled(LogLevel logLevel)
      {
        return _Parent.IsEnabled(logLevel);
      }

      /// <summary>
      /// The scope is created first, but it is pushed only if the provider returns it; otherwise
      /// null is returned and nothing needs popping.
      /// </summary>
      public IDisposable BeginScope<TState>(TState state)
      {
        IScopeData scope = ScopeData.Create(this, state);
        IDisposable result = _Parent.BeginScope(_CategoryName, scope);
        if (result != null) _ScopeStack.Push(scope);

        return result;
      }

      /// <summary>
      /// Only the innermost scope is attached to the entry. SpinUntil retries TryPeek until it
      /// succeeds or the stack is empty, in which case scope stays null.
      /// </summary>
      public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
      {
        IScopeData scope = null;
        SpinWait.SpinUntil(() => _ScopeStack.IsEmpty || _ScopeStack.TryPeek(out scope));

        _Parent.Log(_CategoryName, scope, logLevel, eventId, state, exception, formatter);
      }

      private readonly TelemetryLoggerProvider _Parent;
      private readonly string _CategoryName;

      /// <summary>
      /// Shared by all threads logging through this category, hence a concurrent stack.
      /// </summary>
      private readonly ConcurrentStack<IScopeData> _ScopeStack = new ConcurrentStack<IScopeData>();

      private class ScopeData : IScopeData
      {
        public Guid Id { get; } = Guid.NewGuid();

        private ScopeData(Logger parent, object state, Type stateType)
        {
          _Parent = parent;
          State = state;
          StateType = stateType;
        }

        public void Dispose()
        {
          //Workaround for the case that BeginScope/Dispose are not called in a strict LIFO order,
          //which can happen if using async/await

          if (_Parent != null)
          {
            // Clearing _Parent first makes a second Dispose a no-op, and keeps scopes disposed by
            // the loop below from running this block again.
            Logger parent = _Parent;
            _Parent = null;

            IScopeData scope = null;
            // Example: with the stack A, B, C (C on top), disposing B peeks C, which does not
            // match, so C is disposed and pops itself; the next peek finds B and the loop ends.
            do
            {
              scope?.Dispose();
              scope = null;

              SpinWait.SpinUntil(() => parent._ScopeStack.IsEmpty || parent._ScopeStack.TryPeek(out scope));
            } while (scope != null && scope.Id != Id); //Dispose scopes until we either can't peek any scope or we have the corresponding scope data

            // Pops the matching scope itself; a concurrent pop that empties the stack also ends
            // the wait.
            SpinWait.SpinUntil(() => parent._ScopeStack.IsEmpty || parent._ScopeStack.TryPop(out IScopeData poppedScope)); //Now, remove the last scope
            // Runs only after this scope has left the stack.
            DisposeAction?.Invoke();
          }
        }

        /// <summary>
        /// Records typeof(TState), so the declared type is kept even when state is null.
        /// </summary>
        public static IScopeData Create<TState>(Logger parent,TState state)
        {
          return new ScopeData(parent, state, typeof(TState));
        }

        public object State { get; }
        public Type StateType { get; }

        public Action DisposeAction { get; set; } = null;

        private Logger _Parent;
      }
    }

    internal partial class LogNotification : EncryptedLogNotificationData, IAsyncDataUpdaterNotification
    {
      /// <summary>
      /// The UTC creation time is the notification's time; the message is produced now by the
      /// formatter, and a null formatter gives a null message.
      /// </summary>
      public static LogNotification Create<TState>(string categoryName, IScopeData scope,
                                                   LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
      {
        return new LogNotification(DateTime.UtcNow,
                                   categoryName, scope?.State, scope?.StateType, logLevel,
                                   eventId.Id, eventId.Name, state, typeof(TState), exception, formatter?.Invoke(state, exception));
      }

      public long TimestampInUnixMilliseconds { get; }

      /// <summary>
      /// The value the updater sees through its notification interface.
      /// </summary>
      long IAsyncDataUpdaterNotification.Timestamp => TimestampInUnixMilliseconds;       
    }

    internal class UpdaterData : IDisposable
    {
      #region Constants
      /// <summary>
      /// Buffer size in bytes for both the log file stream and the zip target stream.
      /// </summary>
      private const int _BUFFER_SIZE = 512;

      /// <summary>
      /// Written as FileVersion in every file prefix.
      /// </summary>
      private const uint _FILE_VERSION = 1;

      //Whole file is an object that consists of three parameters: {_FILE_VERSION, ApplicationId, SessionId} and "Logs" array that contains the logs.
      //This file is terminated correctly when characters inside _FILE_SUFFIX are added, this way we exclude invalid JSON file if the file is not properly terminated (i.e. added _FILE_SUFFIX)
      private const string _FILE_PREFIX_FORMAT = "{{\r\n" +
                                                 "\t\"FileVersion\": {0},\r\n" +
                                                 "\t\"ApplicationId\": \"{1}\",\r\n" +
                                                 "\t\"ApplicationVersion\": \"{2}\",\r\n" +
                                                 "\t\"SessionId\": \"{3}\",\r\n" +
                                                 "\t\"AccountId\": \"{4}\",\r\n" +
                                                 "\t\"Logs\": [";
      /// <summary>
      /// Nine characters, which is 18 bytes in UTF-16; FlushSerializedObjectsToOpenedFileAsync
      /// seeks back by this many bytes to overwrite it.
      /// </summary>
      private const string _FILE_SUFFIX = "\r\n\t]\r\n}\r\n";

      /// <summary>
      /// UTF-16 little-endian, so byte offsets inside a file are twice the character counts.
      /// </summary>
      private static readonly Encoding _FileEncoding = Encoding.Unicode;

      /// <summary>
      /// Encoding.GetByteCount excludes the preamble, so this is the byte length of the suffix text
      /// alone.
      /// </summary>
      private static readonly int _FileSuffixByteCount = _FileEncoding.GetByteCount(_FILE_SUFFIX);
      #endregion

      private readonly string _TargetPath;
      private readonly long   _MaxLogsSize;

      /// <summary>
      /// The StringWriter writes into _SecondaryStringBuilder, so clearing that builder also resets
      /// the serializer's output.
      /// </summary>
      private StringWriter _StringWriter;
      private JsonTextWriter _JsonTextWriter;
      private JsonSerializer _JsonSerializer;

      /// <summary>
      /// Holds formatted entries that have not yet been written to the file.
      /// </summary>
      private readonly StringBuilder _PrimaryStringBuilder = new StringBuilder();
      /// <summary>
      /// True until the first flush after opening; while true the file has no suffix yet and a
      /// flush must not seek back.
      /// </summary>
      private bool _IsNewFile = false; //Mark that the file was just created

      /// <summary>
      /// Name without extension, used to find the .json file and to name the .zip file.
      /// </summary>
      private string _FileName = null;  //Keep it to be able to convert JSON to an archive

      private FileStream _FileStream = null;
      private StreamWriter _StreamWriter = null;

      /// <summary>
      /// Nulled in Dispose, which is what IsDisposed checks.
      /// </summary>
      private StringBuilder _SecondaryStringBuilder = new StringBuilder();

      public Guid SessionId { get; set; } = Guid.Empty;

      /// <summary>
      /// Stopwatch ticks at the moment of opening; a null value means no file is open.
      /// </summary>
      private long? _FileCreationTimestamp = null; //When a file was created. If this file exists all that is written is written to this file, otherwise a new file should be created and serialization of data started from it

      private string _AccountId = string.Empty;
      /// <summary>
      /// Anonymised forms are cached and reset whenever the source value or the personalisation
      /// flag changes.
      /// </summary>
      private string _AccountIdAnonymized = null;

      private string _AuthenticationId = string.Empty;
      private string _AuthenticationIdAnonymized = null;
      private bool _IsPersonalized = false;

      /// <summary>
      /// A null path leaves every writer null; the provider only passes a non-blank path.
      /// </summary>
      public UpdaterData(string targetPath, long maxLogsSize)
      {
        if (targetPath == null) return;

        _TargetPath = Path.GetFullPath(targetPath);
        _MaxLogsSize = maxLogsSize;

        // The directory is created on demand so that the first file can be opened.
        if (!Directory.Exists(_TargetPath)) Directory.CreateDirectory(_TargetPath);

        _StringWriter = new StringWriter(_SecondaryStringBuilder, CultureInfo.InvariantCulture);
        // One tab per nesting level; SerializeObject adds two more tabs so that entries sit inside
        // the Logs array.
        _JsonTextWriter = new JsonTextWriter(_StringWriter)
        {
          IndentChar = '\t',
          Indentation = 1,
          Formatting = Formatting.Indented
        };
        _JsonSerializer = JsonSerializer.CreateDefault();
      }

      public void Dispose()
      {
        CloseOpenedFile();

        _JsonSerializer = null;
        ((IDisposable)_JsonTextWriter)?.Dispose();
        _JsonTextWriter = null;
        _StringWriter?.Dispose();
        _StringWriter = null;

        _SecondaryStringBuilder = null;
      }

      /// <summary>
      /// Opens a fresh file for the current session, writes the JSON prefix and marks the file as
      /// new.
      /// </summary>
      public async Task OpenNewFileAsync()
      {
        if (FileCreationTimestamp.HasValue) CloseOpenedFile(); //Close the old file before opening a new one

        // For a version "1.2.3" the prefix is "<ApplicationId>_1_2_3", so the size clean-up counts
        // only files of this application version.
        string baseFileNamePrefix = $"{ApplicationId}_{ApplicationVersion.Replace('.', '_')}";
        bool successful = CheckLogsSizeAndCleanUp(_TargetPath, baseFileNamePrefix, _MaxLogsSize);

        if (successful)
        {
          _FileName = $"{baseFileNamePrefix}_{Guid.NewGuid()}";
          string path = Path.Combine(_TargetPath, _FileName + ".json");

          // FileShare.None keeps the file exclusive while open; WriteThrough sends each write
          // straight to disk.
          _FileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, _BUFFER_SIZE,
                                                FileOptions.Asynchronous | FileOptions.RandomAccess | FileOptions.WriteThrough);

          _StreamWriter = new StreamWriter(_FileStream, _FileEncoding, _BUFFER_SIZE) { AutoFlush = true };

          // The prefix carries the session id current at opening time, which is why SessionId is
          // set before the file is opened.
          string prefix = string.Format(_FILE_PREFIX_FORMAT, _FILE_VERSION, ApplicationId, ApplicationVersion, SessionId, AccountIdAnonymized);
          await _StreamWriter.WriteAsync(prefix).ConfigureAwait(false);

          FileCreationTimestamp = Stopwatch.GetTimestamp();
          // Set only on success; if clean-up fails, FileCreationTimestamp stays null.
          _IsNewFile = true;
        }
      }

      /// <summary>
      /// Closes the stream, zips the JSON file and deletes the original, then clears the file state
      /// and SessionId.
      /// </summary>
      public void CloseOpenedFile()
      {
        if(FileCreationTimestamp.HasValue)
        {
          // Entries not yet flushed are dropped; callers flush before closing.
          _PrimaryStringBuilder.Clear(); //Remove skipped serializations

          _StreamWriter?.Flush();
          _StreamWriter?.Dispose();
          _StreamWriter = null;

          _FileStream?.Dispose();
          _FileStream = null;

          string jsonFileName = _FileName + ".json";
          string origFullPath = Path.Combine(_TargetPath, jsonFileName);
          // Zips the file only if it exists on disk, that is, only if it was actually saved.
          if (File.Exists(origFullPath)) //Only if a file had been actually saved!
          {
            string targetFullPath = Path.Combine(_TargetPath, _FileName + ".zip");

            //No exception catching required as this function is not critical for the operation
            //of our agent, basically it is just an optimization! In case of an error
            //we will have both zipped file and the source file.
            FileStream targetFile = new FileStream(targetFullPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, _BUFFER_SIZE,
                                                  FileOptions.Asynchronous | FileOptions.RandomAccess | FileOptions.WriteThrough);
            try
            {
              // With leaveOpen false, disposing the archive also closes targetFile.
              ZipArchive zipArchive = new ZipArchive(targetFile, ZipArchiveMode.Create, false);
              zipArchive.CreateEntryFromFile(origFullPath, jsonFileName, CompressionLevel.Optimal);
              zipArchive.Dispose();

              // The JSON file is deleted only after zipping succeeds; if zipping fails, both files
              // can remain.
              File.Delete(origFullPath);
            }
            catch (Exception) { } //Ignore
          }

          _FileName = null;
          _IsNewFile = false;

          // Cleared so that the next entry written starts a new session.
          SessionId = Guid.Empty;

          FileCreationTimestamp = null;
        }
      }

      /// <summary>
      /// Formats one entry into _PrimaryStringBuilder; nothing reaches the disk until a flush.
      /// </summary>
      public void SerializeObject<T>(T notification) where T : EncryptedLogNotificationData
      {
        if (!FileCreationTimestamp.HasValue) throw new NotSupportedException("Unable to serialize object to a file that has not yet been opened or already closed.");

        // The anonymised id and the personalisation postprocessing are applied to the notification
        // before it is serialized.
        notification.AuthenticatedUserId = AuthenticationIdAnonymized;
        notification.Postprocessing(IsPersonalized);

        _JsonSerializer.Serialize(_JsonTextWriter, notification, typeof(T));

        string serializedString = _StringWriter.ToString();
        _SecondaryStringBuilder.Clear();

        // The serializer's output is split into lines so that each line can be re-indented with
        // two tabs.
        string[] lines = serializedString.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        if (lines.Length > 0)
        {
          // The first entry of a new file follows "[" with only a line break; every other entry,
          // including the first after a flush, is preceded by ",\r\n".
          if (_IsNewFile && _PrimaryStringBuilder.Length == 0)
          {
            _PrimaryStringBuilder.AppendLine();
          }
          else
          {
            _PrimaryStringBuilder.AppendLine(",");
          }

          for (int i = 0; i < lines.Length - 1; i++)
          {
            _PrimaryStringBuilder.Append("\t\t");
            _PrimaryStringBuilder.AppendLine(lines[i]);
          }
          _PrimaryStringBuilder.Append("\t\t");
          // The last line gets no line break, so the next comma or the suffix follows it directly.
          _PrimaryStringBuilder.Append(lines[lines.Length - 1]);
        }
      }

      /// <summary>
      /// Appends the suffix to the buffered entries and writes the lot; this is the only place
      /// where entries reach the disk.
      /// </summary>
      public async Task FlushSerializedObjectsToOpenedFileAsync()
      {
        if(FileCreationTimestamp.HasValue)
        {
          _PrimaryStringBuilder.Append(_FILE_SUFFIX);

          // Moves back 18 bytes to the start of the old suffix; for example, a file ending in
          // "...}" plus the suffix becomes "...}" + ",\r\n\t\t{...}" + the suffix.
          if(!_IsNewFile) _StreamWriter.BaseStream.Seek(-_FileSuffixByteCount, SeekOrigin.End); //Go back minus the number

          await _StreamWriter.WriteAsync(_PrimaryStringBuilder.ToString()).ConfigureAwait(false);
          // Emptied so that the same entries are not written twice.
          _PrimaryStringBuilder.Clear();

          _IsNewFile = false;
        }
      }

      /// <summary>
      /// Deletes the oldest matching .zip and .json files, by creation time, until the total is at
      /// most maxSize. With no files the total is -1, so the result is true.
      /// </summary>
      internal static bool CheckLogsSizeAndCleanUp(string path, string baseFileNamePrefix, long maxSize)
      {
        List<FileInfo> files = Directory.GetFiles(path, baseFileNamePrefix + "*.*", SearchOption.TopDirectoryOnly)
                                        .Where(fileName => fileName.EndsWith(".zip",  StringComparison.InvariantCultureIgnoreCase) || 
                                                           fileName.EndsWith(".json", StringComparison.InvariantCultureIgnoreCase))
                                        .Select(fileName => new FileInfo(fileName)).OrderBy(info => new DateTimeOffset(info.CreationTimeUtc).ToUnixTimeMilliseconds())
                                        .ToList();

        // Example: with maxSize 100 and files of 60 and 50 (oldest first), the total is 110;
        // deleting the 60 leaves 50, so the result is true.
        long totalSize = files.Count > 0 ? files.Sum(info => info.Length) : -1;

        int i = 0;
        while (totalSize > maxSize && i < files.Count)
        {
          FileInfo info = files[i++];

          if (!info.Exists)
          { //File is probably already removed
            totalSize -= info.Length;
          }
          else
          {
            // Read-only files and files for which IsFileCouldBeOpened reports false for exclusive
            // read-write access are skipped, so their size still counts against the limit.
            if (!info.IsReadOnly && info.IsFileCouldBeOpened(FileAccess.ReadWrite, FileShare.None))
            {
              totalSize -= info.Length;
              File.Delete(info.FullName);
            }
          }
        }

        // False means the directory is still over the limit, and OpenNewFileAsync then opens no
        // file.
        return totalSize <= maxSize;
      }

      public bool IsDisposed => _SecondaryStringBuilder == null;

      public long? FileCreationTimestamp { get => _FileCreationTimestamp; private set => _FileCreationTimestamp = value; }

      /// <summary>
      /// The length of the open stream, or 0 when no file is open.
      /// </summary>
      public long FileSize => _FileStream?.Length ?? 0;

      public Guid ApplicationId { get; set; }

      public string ApplicationVersion { get; set; }

      /// <summary>
      /// A change of personalisation clears both anonymised caches, because ToTelemetryStringInt
      /// takes IsPersonalized as an argument.
      /// </summary>
      public bool IsPersonalized { get => _IsPersonalized; set { if (_IsPersonalized != value) { _IsPersonalized = value; _AccountIdAnonymized = null; _AuthenticationIdAnonymized = null; } } }

      public string AccountId { get => _AccountId; set { if (!string.Equals(_AccountId, value, StringComparison.InvariantCulture)){ _AccountId = value; _AccountIdAnonymized = null; }}}
      /// <summary>
      /// Computed on first use after a reset, then cached.
      /// </summary>
      private string AccountIdAnonymized => _AccountIdAnonymized ?? (_AccountIdAnonymized = _AccountId.ToTelemetryStringInt(false, false, IsPersonalized));

      public string AuthenticationId { get => _AuthenticationId; set { if (!string.Equals(_AuthenticationId, value, StringComparison.InvariantCulture)) { _AuthenticationId = value; _AuthenticationIdAnonymized = null; } } }
      private string AuthenticationIdAnonymized => _AuthenticationIdAnonymized ?? (_AuthenticationIdAnonymized = _AuthenticationId.ToTelemetryStringInt(false, false, IsPersonalized));
    }
    #endregion
  }
}
