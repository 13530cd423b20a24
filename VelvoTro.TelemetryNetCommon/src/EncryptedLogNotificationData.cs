using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VelvoTro.TelemetryNetCommon
{
    /// <summary>
    /// One log entry as it is written to a telemetry file. Values marked with
    /// <see cref="TelemetryHelpers.ToTelemetryString"/> stay marked until <see cref="Postprocessing"/>
    /// resolves them for the personalization of the file they are written to.
    /// </summary>
    public class EncryptedLogNotificationData
    {
        protected EncryptedLogNotificationData(DateTime timestamp, string categoryName, object scopeState, LogLevel logLevel,
                                               int eventId, string eventName, object state, Exception exception, string message)
        {
            Timestamp = timestamp;
            Category = categoryName;
            LogLevel = logLevel;
            EventId = eventId;
            EventName = eventName;
            Message = message;
            Properties = ToProperties(state);
            Scope = ToProperties(scopeState);
            ExceptionType = exception?.GetType().FullName;
            ExceptionMessage = exception?.Message;
            ExceptionStackTrace = exception?.ToString();
        }

        /// <summary>
        /// Resolves the marked values of the message, the properties and the scope: as they are for
        /// a personalized file, else anonymized.
        /// </summary>
        public void Postprocessing(bool isPersonalized)
        {
            Message = TelemetryHelpers.ResolveTelemetryStrings(Message, isPersonalized);
            Properties = Properties?.ToDictionary(pair => pair.Key, pair => TelemetryHelpers.ResolveTelemetryStrings(pair.Value, isPersonalized));
            Scope = Scope?.ToDictionary(pair => pair.Key, pair => TelemetryHelpers.ResolveTelemetryStrings(pair.Value, isPersonalized));
        }

        /// <summary>
        /// Structured state (key/value pairs, as the message templates give) keeps its keys; any
        /// other state is kept as its text.
        /// </summary>
        private static Dictionary<string, string> ToProperties(object state)
        {
            switch (state)
            {
                case null: return null;
                case IEnumerable<KeyValuePair<string, object>> pairs:
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, object> pair in pairs) properties[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                    return properties;
                default: return new Dictionary<string, string> { { "State", Convert.ToString(state, CultureInfo.InvariantCulture) } };
            }
        }

        public DateTime Timestamp { get; }

        public string Category { get; }

        [JsonConverter(typeof(StringEnumConverter))]
        public LogLevel LogLevel { get; }

        public int EventId { get; }

        public string EventName { get; }

        public string Message { get; private set; }

        public Dictionary<string, string> Properties { get; private set; }

        public Dictionary<string, string> Scope { get; private set; }

        public string ExceptionType { get; }

        public string ExceptionMessage { get; }

        public string ExceptionStackTrace { get; }

        /// <summary>
        /// The (anonymized) id of the user authenticated when the entry was logged.
        /// </summary>
        public string AuthenticatedUserId { get; set; }
    }
}
