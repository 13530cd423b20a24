namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Specifies the possible states of an elevated job, indicating its completion status or error condition.
/// </summary>
public enum ElevationJobState
{
    /// <summary>
    /// The item or resource has been fully processed.
    /// </summary>
    Done,

    /// <summary>
    /// Indicates that the specified job was canceled.
    /// </summary>
    Canceled,

    /// <summary>
    /// Represents an invalid operation or request.
    /// </summary>
    Invalid,

    /// <summary>
    /// Represents an error condition or failure.
    /// </summary>
    Error,
}
