/*
 * Builds one Microsoft.Extensions.Logging factory backed by NLog, which writes Log4J XML events to
 * a file under a log directory and rolls the file over by size. The first ExportLoggerFactory call
 * sets the global NLog configuration, wraps an NLog provider in a new factory, and registers that
 * factory with SimpleComponentModelHelper. Later calls return the cached factory. When the
 * requested level differs, they only replace LogManager.Configuration, because the provider reads
 * NLog's process-wide state.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using NLog;
using NLog.Config;
using NLog.Extensions.Logging;
using NLog.Layouts;
using NLog.Targets;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[Export(typeof(ILoggerFactoryServiceContract))]
internal class LoggerFactoryService : ILoggerFactoryServiceContract
{
    /// <summary>
    /// Starts at None until the first export; later calls compare against it to decide whether to
    /// rebuild the configuration.
    /// </summary>
    public LogLevel MinimumLogLevel { get; private set; } = LogLevel.None;

    #region [private members]

    /// <summary>
    ///     The file name of the log file.
    /// </summary>
    private const string _LOG_FILE_NAME = "Suite.log";

    /// <summary>
    ///     The maximum size of the log file in bytes.
    /// </summary>
    private const long _LOG_MAXIMUM_SIZE = 10485760; //10.485.760;

    /// <summary>
    ///     The file name of the log archive.
    ///     In this case the file name is the same as the log file name.
    /// </summary>
    private const string _LOG_ARCHIVE_FILE_NAME = _LOG_FILE_NAME;

    /// <summary>
    ///     The maximum number of log archive files.
    /// </summary>
    private const int _LOG_ARCHIVE_MAX_FILES = 4;

    /// <summary>
    /// Null until the first export and never cleared afterwards, so each instance hands out at most
    /// one factory.
    /// </summary>
    private ILoggerFactory? _LoggerFactory;

    private readonly string _Path;

    #endregion

    #region [public members]

    #endregion

    #region [constructor/destructor]

    /// <summary>
    ///     Initializes a new instance of the <see cref="LoggerFactoryService" /> class.
    /// </summary>
    [ImportingConstructor]
    public LoggerFactoryService()
    {
        _Path = EnvironmentPaths.AppLogDirectory;
    }

    // <summary>
    //     Initializes a new instance of the <see cref="LoggerFactoryService" /> class.
    // </summary>
    // <param name="logPath">The log path.</param>
    internal LoggerFactoryService(string logPath)
    {
        // The given directory is used as-is for both the live file and its archives.
        _Path = logPath;
    }

    #endregion

    #region [public methods]

    public ILoggerFactory ExportLoggerFactory(LogLevel minimumLogLogLevel, string? logFileName = null)
    {
        if (_LoggerFactory != null)
        {
            // A later call with the same level but a different logFileName keeps the old file,
            // because the configuration is rebuilt only on a level change.
            if (minimumLogLogLevel != MinimumLogLevel)
            {
                MinimumLogLevel = minimumLogLogLevel;
                // Assigning a new configuration retargets the loggers NLog already created, so the
                // cached factory keeps working without being rebuilt.
                LogManager.Configuration =
                    CreateDefaultLoggerProviderConfiguration(MinimumLogLevel, logFileName);
                // This message is written after the new rules apply, so it is dropped when the new
                // level is above Information, for example Warning.
                new Logger<LoggerFactoryService>(_LoggerFactory)
                    .LogInformation(
                        "LogLevel is set to {logLevel}", minimumLogLogLevel);
            }

            return _LoggerFactory;
        }

        // Unmapped enum values make the next line throw ArgumentOutOfRangeException; this property
        // has already changed by then, while _LoggerFactory stays null.
        MinimumLogLevel = minimumLogLogLevel;
        _LoggerFactory = GetLoggerFactory(MinimumLogLevel, logFileName);
        SimpleComponentModelHelper.Instance.ExportReplaceableValue(
            _LoggerFactory);

        Logger<LoggerFactoryService>? logger = new(_LoggerFactory);
        logger.LogTrace("LoggerFactory is exported.");
        logger.LogInformation(
            "LogLevel is set to {logLevel}", minimumLogLogLevel);
        return _LoggerFactory;
    }

    #endregion

    #region [private methods]

    private ILoggerFactory GetLoggerFactory(LogLevel minimumLogLogLevel, string? logFileName)
    {
        LoggerFactory loggerFactory = new();
        loggerFactory.AddProvider(CreateDefaultLoggerProvider(minimumLogLogLevel, logFileName));
        return loggerFactory;
    }

    private ILoggerProvider CreateDefaultLoggerProvider(LogLevel minimumLogLogLevel, string? logFileName)
    {
        LogManager.Configuration =
            CreateDefaultLoggerProviderConfiguration(minimumLogLogLevel, logFileName);
        // The global configuration is assigned above before this provider exists.
        // ShutdownOnDispose makes disposing the provider shut down NLog's LogManager.
        return new NLogLoggerProvider
        {
            Options = new NLogProviderOptions
            {
                IncludeScopes = true,
                ShutdownOnDispose = true
            }
        };
    }

    private LoggingConfiguration CreateDefaultLoggerProviderConfiguration(LogLevel minimumLogLogLevel,
        string? alternativeLogFileName)
    {
        LoggingConfiguration configuration = new();

        string logFileName = _LOG_FILE_NAME;
        string logFileArchiveName = _LOG_ARCHIVE_FILE_NAME;

        // A null or empty name falls back to Suite.log. The archive always shares the live file's
        // name.
        if (!string.IsNullOrEmpty(alternativeLogFileName))
        {
            logFileName = alternativeLogFileName;
            logFileArchiveName = alternativeLogFileName;
        }

        // The rule sends every logger ("*") from the mapped minimum up to Fatal to one file. For
        // example, Information yields Info through Fatal. Past 10485760 bytes the file rolls to
        // numbered ".{#}" archives, keeping at most 4. AutoFlush together with KeepFileOpen writes
        // each event at once without reopening the file.
        configuration.AddRule(
            LogLevelToNLogLogLevel(minimumLogLogLevel),
            NLog.LogLevel.Fatal,
            new FileTarget
            {
                Name = "logFile",
                FileName = Path.Combine(_Path, logFileName),
                AutoFlush = true,
                KeepFileOpen = true,
                CreateDirs = true,
                ArchiveFileName = Path.Combine(_Path, logFileArchiveName),
                ArchiveSuffixFormat = ".{#}",
                ArchiveAboveSize = _LOG_MAXIMUM_SIZE,
                MaxArchiveFiles = _LOG_ARCHIVE_MAX_FILES,
                Layout = new Log4JXmlEventLayout
                {
                    IncludeEventProperties = true,
                    IncludeScopeProperties = true,
                    LoggerName = Layout.FromString("${logger}")
                }
            },
            "*");

        return configuration;
    }

    [ExcludeFromCodeCoverage]
    private static NLog.LogLevel LogLevelToNLogLogLevel(LogLevel logLevel)
    {
        // Maps each Microsoft level to its NLog counterpart, with Critical becoming Fatal and None
        // becoming Off.
        return logLevel switch
        {
            LogLevel.Trace => NLog.LogLevel.Trace,
            LogLevel.Debug => NLog.LogLevel.Debug,
            LogLevel.Information => NLog.LogLevel.Info,
            LogLevel.Warning => NLog.LogLevel.Warn,
            LogLevel.Error => NLog.LogLevel.Error,
            LogLevel.Critical => NLog.LogLevel.Fatal,
            LogLevel.None => NLog.LogLevel.Off,
            _ => throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null)
        };
    }

    #endregion
}
