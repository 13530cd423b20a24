namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Handles suite protocol links.
    /// </summary>
    public interface ISuiteProtocolServiceContract
    {
        #region Methods

        /// <summary>
        /// isRetry marks a second attempt at the same uri.
        /// </summary>
        bool ParseAndExecute(string uri, bool isRetry = false);

        /// <summary>
        /// Determines whether the specified URI uses the SELTENIX scheme ("seltenix-software").
        /// </summary>
        /// <param name="uri">The URI string to evaluate. Can be either an absolute or relative URI.</param>
        /// <returns><c>true</c> if the URI is an absolute SELTENIX URI; otherwise, <c>false</c>.</returns>
        bool IsSeltenixProtocol(string uri);

        /// <summary>
        /// Determines whether the specified URI represents an open project file request.
        /// </summary>
        /// <param name="uri">The URI to check.</param>
        /// <returns><c>true</c> if <paramref name="uri"/> is a valid "open project file" URI; otherwise, <c>false</c>.</returns>
        bool IsOpenProjectUri(string uri);
        /// <summary>
        /// True when the uri can only be handled inside a running suite instance.
        /// </summary>
        bool RequiresRunningSuite(string uri);

        #endregion
    }
}
