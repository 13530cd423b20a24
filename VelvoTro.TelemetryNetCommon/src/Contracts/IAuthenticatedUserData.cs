namespace VelvoTro.TelemetryNetCommon.Contracts
{
    /// <summary>
    /// The user authenticated from <see cref="Timestamp"/> on (Unix milliseconds).
    /// </summary>
    public interface IAuthenticatedUserData
    {
        long Timestamp { get; }

        string AuthenticationId { get; }

        /// <summary>
        /// True if the user agreed that the telemetry data may name him.
        /// </summary>
        bool IsPersonalized { get; }
    }
}
