/*
 * Exception for an application id with no matching instrumentation key; the message embeds the id,
 * and the protected constructor lets serialization rebuild it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace VelvoTro.TelemetryNetReader
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class UnknownApplicationIdException : Exception
    {
        public UnknownApplicationIdException(string applicationId) : base($@"The application {applicationId} has no corresponding instrumentation key configured.")
        {
        }

        protected UnknownApplicationIdException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }
}
