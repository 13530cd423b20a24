namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents the possible outcomes of a connected quality request operation.
/// </summary>
public enum ConnectedQualityRequestResult
{
    /// <summary>
    /// Represents a successful operation.
    /// </summary>
    Success,

    /// <summary>
    /// Indicates that a request is already being processed and cannot be duplicated.
    /// </summary>
    RequestAlreadyRunning,

    /// <summary>
    /// Indicates that the specified connection identifier does not exist in the collection.
    /// </summary>
    ConnectionIdDoesNotExist,

    /// <summary>
    /// Specifies that the requested operation is currently in progress and has been canceled.
    /// </summary>
    Canceled,

    /// <summary>
    /// Indicates that the connection URL could not be resolved or reached.
    /// </summary>
    ConnectionUrlNotReachable,
}
