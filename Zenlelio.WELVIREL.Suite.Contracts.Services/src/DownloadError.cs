namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents an error that occurred during a file download, including the file name, error code, and error message.
/// </summary>
public record DownloadError
{
    /// <summary>
    /// Gets the name of the file associated with the current operation.
    /// </summary>
    public string? File { get; init; }

    /// <summary>
    /// Gets the error code returned by the download operation.
    /// </summary>
    public uint ErrorCode { get; init; }

    /// <summary>
    /// Gets the error message that describes the failure of the download operation.
    /// </summary>
    public string? ErrorMessage { get; init; }
}
