/*
 * Builds, caches and publishes a telemetry logger factory. The first ExportLoggerFactory call
 * creates a factory with one telemetry provider, hands it to the component model service as a
 * replaceable value and returns it. Later calls return that same instance. The provider gets the
 * application id, the version of the loaded ZQS assembly, Guid.NewGuid for new ids, and a callback
 * that waits for the login service and then forwards the start timestamp to it. Loggers from the
 * factory wrap the standard ones behind the suite's logger interface.
 */
using VelvoTro.TelemetryNetCommon.Contracts;
using VelvoTro.TelemetryNetWriter;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[Export(typeof(ITelemetryLoggerFactoryServiceContract))]
internal class TelemetryLoggerFactoryService : ITelemetryLoggerFactoryServiceContract
{
    #region Fields

    /// <summary>
    /// Falls back to Guid.Empty when the configured key does not parse as a GUID.
    /// </summary>
    private static readonly Guid _ApplicationId = Guid.TryParse(Common.TelemetryKeys.Suite.Item3, out var applicationId) ? applicationId : Guid.Empty;

    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    /// <summary>
    /// Created as Logger&lt;TelemetryLoggerFactoryService&gt;, so entries use the concrete class as
    /// their category even though the field type names the contract.
    /// </summary>
    private readonly ILogger<ITelemetryLoggerFactoryServiceContract> _Logger;
    /// <summary>
    /// Resolved lazily by AuthenticatedUserDataProviderAsync and kept once found.
    /// </summary>
    private ILoginServiceContract _LoginService;
    private Common.ITelemetryLoggerFactory _TelemetryLoggerFactory;

    #endregion

    #region Construction

    [ImportingConstructor]
    public TelemetryLoggerFactoryService(
        [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
        [Import] ILoggerFactory loggerFactory)
    {
        _SimpleComponentModelService = simpleComponentModelService;
        _Logger = new Logger<TelemetryLoggerFactoryService>(loggerFactory);
        _Logger.LogTrace("Service is started");
    }

    #endregion

    #region Methods

    /// <summary>
    /// Only the level passed on the first call takes effect. Once the factory is cached,
    /// minimumLogLogLevel is ignored.
    /// </summary>
    public Common.ITelemetryLoggerFactory ExportLoggerFactory(LogLevel minimumLogLogLevel)
    {
        if (_TelemetryLoggerFactory is not null)
        {
            return _TelemetryLoggerFactory;
        }

        _TelemetryLoggerFactory = GetTelemetryLoggerLoggerFactory(minimumLogLogLevel);
        // ExportReplaceableValue is called only once, on the call that creates the factory.
        _SimpleComponentModelService.ExportReplaceableValue(_TelemetryLoggerFactory);

        _Logger.LogTrace("TelemetryLoggerFactory is exported.");
        return _TelemetryLoggerFactory;
    }

    private Common.ITelemetryLoggerFactory GetTelemetryLoggerLoggerFactory(LogLevel minimumDefaultLogLevel)
    {
        TelemetryLoggerFactory factory = new();

        factory.AddProvider(TelemetryLoggerProvider.Create(
            _ApplicationId,
            AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(assembly =>
                string.Equals(assembly.GetName().Name, "ZQS", StringComparison.InvariantCultureIgnoreCase))?.GetName().Version?.ToString() ?? "0.0.0.0",
            Guid.NewGuid,
            AuthenticatedUserDataProviderAsync,
            minimumDefaultLogLevel));

        return factory;
    }

    [ExcludeFromCodeCoverage]
    private async Task<(long startTimestamp, IReadOnlyList<IAuthenticatedUserData> authenticatedUserData)> AuthenticatedUserDataProviderAsync(long startTimestamp)
    {
        // Polls every 50 ms until the login service can be resolved. Exceptions during resolution
        // are swallowed and treated as not yet available, so the returned task does not finish
        // until the service appears.
        while (_LoginService is null)
        {
            try
            {
                _LoginService = _SimpleComponentModelService.GetExportedValue<ILoginServiceContract>();
            }
            catch
            {
                _LoginService = null;
            }

            if (_LoginService is not null)
            {
                // continue re-tests the loop condition, which now ends the loop without a delay.
                continue;
            }

            _Logger.LogTrace("Waiting for LoginService availability");
            await Task.Delay(50).ConfigureAwait(false);
        }

        return await _LoginService.GetTelemetryTimestampRangeAsync(startTimestamp).ConfigureAwait(false);
    }

    #endregion

    #region Nested Types

    [ExcludeFromCodeCoverage]
    private sealed class TelemetryLogger : Common.ITelemetryLogger
    {
        #region Fields

        private readonly ILogger _Logger;

        #endregion

        #region Construction

        public TelemetryLogger(ILogger logger)
        {
            // A null inner logger is rejected here, so every wrapper forwards to a real logger.
            _Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        #endregion

        #region Methods

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) => _Logger.Log(logLevel, eventId, state, exception, formatter);
        public bool IsEnabled(LogLevel logLevel) => _Logger.IsEnabled(logLevel);
        public IDisposable BeginScope<TState>(TState state) where TState : notnull => _Logger.BeginScope(state);

        #endregion
    }

    [ExcludeFromCodeCoverage]
    private class TelemetryLoggerFactory : LoggerFactory, Common.ITelemetryLoggerFactory
    {
        #region Methods

        public Common.ITelemetryLogger CreateLogger(string categoryName) => new TelemetryLogger(base.CreateLogger(categoryName));
        /// <summary>
        /// The category is the type's ToString, its full name, such as Namespace.Outer+Inner for a
        /// nested type. A null type passes a null name on.
        /// </summary>
        public Common.ITelemetryLogger CreateLogger(Type hostingType) => CreateLogger(hostingType?.ToString());

        #endregion
    }

    #endregion
}
