namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Specifies the possible results of a file verification operation, including success and various error conditions.
/// </summary>
/// <remarks>Use this enumeration to interpret the outcome of file verification checks, which can help diagnose
/// issues with file access, execution, or validation. The values represent both expected results and detailed failure
/// cases to aid in troubleshooting and user feedback.</remarks>
public enum FileVerificationResult
{
    /// <summary>
    /// File verification completed successfully with no issues detected.
    /// </summary>
    Success,

    /// <summary>
    /// Indicates that a file format error occurred during processing.
    /// </summary>
    WrongFormatError = 1,

    /// <summary>
    /// Indicates that validation of the tool signature failed.
    /// </summary>
    ToolSignatureValidationError,

    /// <summary>
    /// Indicates that the file does not conform to the expected format or structure.
    /// </summary>
    OldFormatError,

    /// <summary>
    /// Represents an error that occurred during the signature validation of a legacy file verification file.
    /// </summary>
    LegacyFileVerificationSignatureValidationError,

    /// <summary>
    /// Represents an error that occurred during legacy validation of a file verification record.
    /// </summary>
    LegacyValidationError,

    /// <summary>
    /// Indicates that validation of the digital signature failed.
    /// </summary>
    SignatureValidationError,

    /// <summary>
    /// Indicates that validation of the file hash failed.
    /// </summary>
    HashValidationError,

    /// <summary>
    /// Indicates that a file path error occurred during processing.
    /// </summary>
    FilePathError,

    /// <summary>
    /// Indicates that a file availability error occurred while attempting to access a required file.
    /// </summary>
    FileAvailabilityError,

    /// <summary>
    /// Indicates that a file execution error occurred during the operation.
    /// </summary>
    FileExecutionError,

    /// <summary>
    /// Represents an unknown or unspecified file verification error.
    /// </summary>
    UnknownError,
    /// <summary>
    /// The elevation service did not start the executable because it is already running.
    /// </summary>
    ExecutableAlreadyRunning,
    /// <summary>
    /// The elevation service found no file at the given path.
    /// </summary>
    FileDoesNotExist,
    /// <summary>
    /// The elevation service found no directory at the given path.
    /// </summary>
    DirectoryDoesNotExist,
}
