namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Event arguments describing a status change of a tracked process.
/// </summary>
public class ProcessEventArgs : EventArgs
{
    /// <summary>
    /// Id of the process.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Parent Id of the process.
    /// </summary>
    public int ParentId { get; init; }

    /// <summary>
    /// Name of the process.
    /// </summary>
    public string? Name { get; init; }

    /// <summary>
    /// Gets the event details for the associated event.
    /// </summary>
    public object? Event { get; init; }

    /// <summary>
    /// Gets the exit code returned by the associated operation, if available.
    /// </summary>
    public uint? ExitCode { get; init; }

    /// <summary>
    /// Gets or sets the type of event associated with the process execution.
    /// </summary>
    public ProcessEventType EventType { get; set; }
}
