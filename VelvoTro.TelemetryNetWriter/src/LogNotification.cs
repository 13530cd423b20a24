/*
 * Extends the log notification with the entry's time in Unix milliseconds, which the reader uses
 * as the telemetry timestamp.
 */
using Microsoft.Extensions.Logging;
using System;
using VelvoTro.TelemetryNetCommon;

namespace VelvoTro.TelemetryNetWriter
{
  public partial class TelemetryLoggerProvider
  {
    internal partial class LogNotification
    {
      private LogNotification(DateTime timestamp, string categoryName, object scopeState, Type scopeStateType, LogLevel logLevel,
                              int eventId, string eventName, object state, Type stateType, Exception exception, string message)
        : base(timestamp, categoryName, scopeState, logLevel, eventId, eventName, state, exception, message)
      {
        // For a DateTime whose Kind is not Utc, the DateTimeOffset constructor takes the local
        // time zone's offset to work out the instant.
        TimestampInUnixMilliseconds = new DateTimeOffset(timestamp).ToUnixTimeMilliseconds();
      }
    }
  }
}
