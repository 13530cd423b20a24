namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Specifies the possible results of a connection check operation.
/// </summary>
public enum ConnectionCheckResult
{
    /// <summary>
    /// The connection check completed successfully with no issues detected.
    /// </summary>
    Success = 0,

    /// <summary>
    /// The specified URL is not valid or could not be parsed as a correct web address.
    /// </summary>
    InvalidUrl = 1,

    /// <summary>
    /// Indicates that certificate-level issues were encountered during connection checks.
    /// </summary>
    CertificateError = 2,

    /// <summary>
    /// Indicates that the server could not be reached after all retries, suggesting possible network connectivity or server issues.
    /// </summary>
    NotReachable = 3,

    /// <summary>
    /// Represents the status where the device is not connected to any network and is offline.
    /// </summary>
    Offline = 4,

    /// <summary>
    /// Represents an unexpected error that occurred during the operation.
    /// </summary>
    UnknownError = 5,

    /// <summary>
    /// Represents the initial status where no connection check has been run.
    /// </summary>
    NotExecuted = 6,
}
