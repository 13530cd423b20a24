/*
 * Contract for sending trace and exception telemetry items, disposed when done.
 */
using Microsoft.ApplicationInsights.DataContracts;
using System;

namespace VelvoTro.TelemetryNetReader.Contracts
{
    internal interface ITelemetryTracker : IDisposable
    {
        void TrackTrace(TraceTelemetry telemetry);

        void TrackException(ExceptionTelemetry telemetry);
    }
}
