namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents the possible results of a generic validation operation, indicating whether data was accepted or rejected and the reason for rejection.
/// </summary>
public enum DirectoryValidationResult
{
    /// <summary>
    /// Represents the validity state of data.
    /// </summary>
    Valid,

    /// <summary>
    /// The requested operation failed due to a general access error.
    /// </summary>
    GeneralAccessError,

    /// <summary>
    /// Indicates that the data format or size limit was exceeded.
    /// </summary>
    PathTooLong,

    /// <summary>
    /// Indicates that the specified directory was not found.
    /// </summary>
    DoesNotExist,

    /// <summary>
    /// Indicates that the current user does not have permission to write to the specified location.
    /// </summary>
    NoWriteAccess,
}
