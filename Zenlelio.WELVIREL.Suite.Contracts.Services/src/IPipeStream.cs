namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides a contract for pipe stream implementations to manage asynchronous data communication.
/// </summary>
/// <remarks>Implementers of this interface are expected to handle asynchronous connection, stream management,
/// and resource cleanup for inter-process or inter-component communication via pipes. The interface is suitable for
/// scenarios such as named pipes or anonymous pipes where message-based or byte-based communication is required. All
/// members are intended for use in asynchronous contexts and may throw exceptions related to I/O or argument validation
/// as appropriate for the implementation.</remarks>
public interface IPipeStream : IDisposable
{
    /// <summary>
    /// Asynchronously establishes a connection within the specified time interval.
    /// </summary>
    /// <param name="timeout">The maximum amount of time, in milliseconds, to wait for the connection to be established. Must be a non-negative
    /// integer. Specify 0 to return immediately if a connection cannot be established; use System.Threading.Timeout.Infinite
    /// to wait indefinitely.</param>
    /// <returns>A task that represents the asynchronous connection operation.</returns>
    Task ConnectAsync(int timeout);

    /// <summary>
    /// Gets a value indicating whether the current connection is active.
    /// </summary>
    bool IsConnected { get; }

    /// <summary>
    /// Gets the IStreamString instance associated with this object.
    /// </summary>
    IStreamString Stream { get; init; }
}
