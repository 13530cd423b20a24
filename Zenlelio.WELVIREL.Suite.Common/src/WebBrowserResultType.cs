namespace Zenlelio.WELVIREL.Suite.Common
{
    /// <summary>
    /// Success is the zero member, so a default-initialized result reads as Success rather than
    /// UnknownError.
    /// </summary>
    public enum WebBrowserResultType
    {
        /// <summary>
        /// Indicates a successful operation
        /// </summary>
        Success,
        /// <summary>
        /// Indicates a failure with an HTTP error
        /// </summary>
        HttpError,
        /// <summary>
        /// Indicates a failure caused by user cancellation
        /// </summary>
        UserCancel,
        /// <summary>
        /// Indicates a failure due to a timeout
        /// </summary>
        Timeout,
        /// <summary>
        /// Indicates an unknown error
        /// </summary>
        UnknownError
    }
}
