using System;
using System.Collections.Generic;
using VelvoTro.TelemetryNetCommon.Contracts;

namespace VelvoTro.TelemetryNetReader
{
    public static class TelemetryProcessorFactory
    {
        /// <summary>
        /// Creates the processor of the given type; <paramref name="instrumentationKeys"/> maps each
        /// application id to its instrumentation key.
        /// </summary>
        public static ITelemetryProcessor Create(TelemetryProcessorType processorType, IDictionary<string, string> instrumentationKeys)
        {
            switch (processorType)
            {
                case TelemetryProcessorType.ApplicationInsights:
                    return new ApplicationInsightsTelemetryProcessor(instrumentationKeys, instrumentationKey => new ApplicationInsightsTelemetryTracker(instrumentationKey));
                default:
                    throw new ArgumentOutOfRangeException(nameof(processorType));
            }
        }
    }
}
