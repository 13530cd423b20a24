namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides a contract for managing an SSL/TCP server service, including starting and stopping the service asynchronously.
/// </summary>
/// <remarks>Implementations of this interface should ensure thread safety if the service is intended to be
/// accessed from multiple threads. The interface does not specify how clients are accepted or how SSL certificates are
/// managed; consult the concrete implementation for details on configuration and usage.</remarks>
public interface ISslTcpServerServiceContract
{
    /// <summary>
    /// Asynchronously starts the operation and returns a task that represents its execution.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation.</returns>
    Task RunAsync();

    /// <summary>
    /// Asynchronously stops the service within the specified timeout period.
    /// </summary>
    /// <param name="timeout">The maximum amount of time to wait for the service to stop before canceling the operation.</param>
    /// <returns>A task that represents the asynchronous stop operation.</returns>
    Task StopAsync(TimeSpan timeout);

    /// <summary>
    /// Gets a value indicating whether the service is currently accepting clients.
    /// </summary>
    Boolean IsRunning { get; }
}
