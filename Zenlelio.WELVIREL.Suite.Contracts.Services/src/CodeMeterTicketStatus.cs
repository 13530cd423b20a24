namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Specifies the possible statuses of a CodeMeter license ticket during activation or operation.
/// </summary>
/// <remarks>Use this enumeration to interpret the result of ticket-based licensing operations, such as
/// checking the validity or result of a CodeMeter license. The values indicate success, various failure conditions, or
/// unknown states, which can help guide error handling and user feedback in licensing workflows.</remarks>
public enum CodeMeterTicketStatus
{
    /// <summary>
    /// Indicates that an object or state is considered valid or functional.
    /// </summary>
    Ok,

    /// <summary>
    /// Represents the outcome when an operation has failed.
    /// </summary>
    Failed,

    /// <summary>
    /// Specifies that the ticket is not supported.
    /// </summary>
    TicketNotSupported,

    /// <summary>
    /// Represents the status where the specified ticket does not exist in the system.
    /// </summary>
    TicketNotExisting,

    /// <summary>
    /// Specifies that the access to or identification of the container is not recognized by the system.
    /// </summary>
    UnknownContainer,

    /// <summary>
    /// Represents an unknown or unspecified status.
    /// </summary>
    Unknown,
    Expired,
    OnlyExpired,
    OnlyNotInstalled,
    All
}
