namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Specifies the type of event that can occur for a process.
/// </summary>
public enum ProcessEventType
{
    /// <summary>
    /// Start and Stop are the only two event kinds, so a handler that tests for one can treat every
    /// other value as the other.
    /// </summary>
    Start,
    Stop
}

/// <summary>
/// Provides a mechanism to monitor and respond to process-related events.
/// </summary>
public interface IProcessEventWatcher : IDisposable
{
    /// <summary>
    /// Starts monitoring and handling process events.
    /// </summary>
    void Start();

    /// <summary>
    /// Stops monitoring and handling process events.
    /// </summary>
    void Stop();

    /// <summary>
    /// Occurs when a process-related event is raised.
    /// </summary>
    /// <remarks>Subscribers can handle this event to receive notifications about changes or actions
    /// involving processes. Event handlers are invoked on the thread that raised the event; ensure that any UI updates
    /// are marshaled to the appropriate thread if necessary.</remarks>
    event EventHandler<ProcessEventArgs>? ProcessEvent;
}
