using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Creates a logger factory at the given minimum level that writes to logFileName when one is
    /// given.
    /// </summary>
    public interface ILoggerFactoryServiceContract
    {
        ILoggerFactory ExportLoggerFactory(LogLevel minimumLogLogLevel, string logFileName = null);

        /// <summary>
        /// Gets the minimum log level of the created MIDAS logger factory.
        /// </summary>
        LogLevel MinimumLogLevel { get; }
    }
}
