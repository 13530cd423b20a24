using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents the status of a process, including its exit state, identifier, name, exit code, and hierarchical child
/// processes.
/// </summary>
public class ProcessStatus
{
    /// <summary>
    /// Gets a flattened hierarchy of pending (those with <see cref="IsExited"/> false) child processes and this instance.
    /// </summary>
    public IEnumerable<ProcessStatus> GetPendingProcessesFlatten()
    {
        // When this instance is still pending it is yielded first. The sequence is lazy, so it
        // reflects IsExited at enumeration time, not at the call.
        if (!IsExited)
        {
            yield return this;
        }

        // Each returned item is filtered on its own IsExited rather than its parent's.
        foreach (var process in ChildProcesses
            .Flatten(x => x.ChildProcesses)
            .Where(x => !x.IsExited))
        {
            yield return process;
        }
    }

    /// <summary>
    /// Gets the collection of child processes associated with this process.
    /// </summary>
    public IList<ProcessStatus> ChildProcesses { get; } = [];

    /// <summary>
    /// Gets or sets the name of the entity.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the process.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the parent process identifier.
    /// </summary>
    public int ParentId { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the associated operation has completed.
    /// </summary>
    public bool IsExited { get; set; }

    /// <summary>
    /// Gets or sets the exit code returned by the operation, if available.
    /// </summary>
    public uint? ExitCode { get; set; }

    /// <summary>
    /// Gets a value indicating whether the process and all its child processes have exited.
    /// </summary>
    public bool IsProcessTreeExited
    {
        get
        {
            // A null or empty child list counts as exited, so a leaf's tree state is just its own
            // IsExited.
            var isChildProcessTreeExited = ChildProcesses == null
                || !ChildProcesses.Any()
                || ChildProcesses.All(cp => cp.IsProcessTreeExited);

            // An exited child tree never makes a still-running parent count as exited.
            return IsExited && isChildProcessTreeExited;
        }
    }
}
