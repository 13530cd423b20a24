namespace VelvoTro.TelemetryNetCommon.Contracts
{
    /// <summary>
    /// A notification queued in an <see cref="AsyncDataUpdater{TData, TNotification}"/>.
    /// </summary>
    public interface IAsyncDataUpdaterNotification
    {
        long Timestamp { get; }
    }
}
