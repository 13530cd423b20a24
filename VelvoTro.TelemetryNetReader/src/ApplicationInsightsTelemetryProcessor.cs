/*
 * Turns the parsed content of one telemetry file into Application Insights telemetry. Process
 * looks up the instrumentation key for the file's ApplicationId and creates one tracker for the
 * whole file. It sends each entry in Logs as an exception when the entry has an ExceptionType, and
 * as a trace otherwise. SetContext copies the file-level values (version, session, account) and
 * the entry's user, timestamp and properties onto each item. ToSeverityLevel maps the logging
 * level names to Application Insights severities.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using VelvoTro.TelemetryNetCommon.Contracts;
using VelvoTro.TelemetryNetReader.Contracts;

namespace VelvoTro.TelemetryNetReader
{
    /// <summary>
    /// Sends each log entry of a telemetry file as trace (or, with an exception, as exception)
    /// telemetry, tagged with the file's application version, session and account and the entry's
    /// user, to the instrumentation key of the file's application id.
    /// </summary>
    internal sealed class ApplicationInsightsTelemetryProcessor : ITelemetryProcessor
    {
        private readonly IDictionary<string, string> _InstrumentationKeys;
        private readonly Func<string, ITelemetryTracker> _CreateTracker;

        public ApplicationInsightsTelemetryProcessor(IDictionary<string, string> instrumentationKeys, Func<string, ITelemetryTracker> createTracker)
        {
            // The keys are copied into a case-insensitive dictionary, so an ApplicationId of
            // "AppA" finds a key configured as "appa". Later changes to the caller's dictionary do
            // not reach the processor.
            _InstrumentationKeys = new Dictionary<string, string>(instrumentationKeys ?? throw new ArgumentNullException(nameof(instrumentationKeys)), StringComparer.OrdinalIgnoreCase);
            _CreateTracker = createTracker;
        }

        public void Process(JObject telemetryData)
        {
            string applicationId = (string)telemetryData["ApplicationId"];
            // A missing ApplicationId and an unknown one both throw before any tracker is created,
            // so nothing from such a file is sent.
            if (applicationId == null || !_InstrumentationKeys.TryGetValue(applicationId, out string instrumentationKey))
                throw new UnknownApplicationIdException(applicationId);

            // The tracker is disposed only after every entry of the file has been tracked, so all
            // of them are flushed together.
            using (ITelemetryTracker tracker = _CreateTracker(instrumentationKey))
            {
                // If Logs is missing or is not an array, the file yields no telemetry, and items
                // that are not objects are skipped.
                foreach (JObject log in (telemetryData["Logs"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    SeverityLevel severityLevel = ToSeverityLevel((string)log["LogLevel"]);
                    string exceptionType = (string)log["ExceptionType"];

                    if (exceptionType != null)
                    {
                        ExceptionDetailsInfo details = new ExceptionDetailsInfo(0, -1, exceptionType, (string)log["ExceptionMessage"], true, (string)log["ExceptionStackTrace"], Array.Empty<StackFrame>());
                        ExceptionTelemetry telemetry = new ExceptionTelemetry(new[] { details }, severityLevel, null, new Dictionary<string, string>(), new Dictionary<string, double>());
                        // Built from details, the telemetry's Message cannot be set: the entry's message goes with its properties.
                        telemetry.Properties["Message"] = (string)log["Message"];
                        SetContext(telemetry, telemetry.Properties, telemetryData, log);
                        tracker.TrackException(telemetry);
                    }
                    else
                    {
                        // A trace needs a message text, so an entry without a Message is sent with
                        // an empty one.
                        TraceTelemetry telemetry = new TraceTelemetry((string)log["Message"] ?? string.Empty, severityLevel);
                        SetContext(telemetry, telemetry.Properties, telemetryData, log);
                        tracker.TrackTrace(telemetry);
                    }
                }
            }
        }

        private static void SetContext(ITelemetry telemetry, IDictionary<string, string> properties, JObject telemetryData, JObject log)
        {
            // The timestamp is set only when the entry has one; otherwise the telemetry keeps its
            // own value.
            long? timestamp = (long?)log["TimestampInUnixMilliseconds"];
            if (timestamp.HasValue) telemetry.Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(timestamp.Value);

            telemetry.Context.Component.Version = (string)telemetryData["ApplicationVersion"];
            telemetry.Context.Session.Id = (string)telemetryData["SessionId"];
            telemetry.Context.User.AccountId = (string)telemetryData["AccountId"];
            telemetry.Context.User.AuthenticatedUserId = (string)log["AuthenticatedUserId"];

            // These three keys are written first, so a Properties entry with the same name, for
            // example "Category", overwrites them. For exceptions it also overwrites the Message
            // property that was set before this call.
            properties["Category"] = (string)log["Category"];
            properties["EventId"] = (string)log["EventId"];
            properties["EventName"] = (string)log["EventName"];
            foreach (JProperty property in (log["Properties"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                properties[property.Name] = (string)property.Value;
            // The "Scope." prefix keeps scope values apart from the entry's own properties: a
            // scope key "Id" becomes "Scope.Id" and cannot replace a property "Id".
            foreach (JProperty property in (log["Scope"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                properties["Scope." + property.Name] = (string)property.Value;
        }

        /// <summary>
        /// Null, "Information", "None" and any other unknown name all fall to Information; both
        /// "Trace" and "Debug" become Verbose.
        /// </summary>
        private static SeverityLevel ToSeverityLevel(string logLevel)
        {
            switch (logLevel)
            {
                case "Trace":
                case "Debug": return SeverityLevel.Verbose;
                case "Warning": return SeverityLevel.Warning;
                case "Error": return SeverityLevel.Error;
                case "Critical": return SeverityLevel.Critical;
                default: return SeverityLevel.Information;
            }
        }
    }
}
