namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Specifies the role or purpose of an HTTP client within the application.
/// </summary>
public enum HttpClientType
{
    /// <summary>
    /// Represents the type of an HTTP client used to communicate with an API server.
    /// </summary>
    ApiServer = 0,

    /// <summary>
    /// Represents the type of an HTTP client used to communicate with the CodeMeter license server.
    /// </summary>
    CodeMeter,

    /// <summary>
    /// Represents the HTTP client type used for downloading software jobs.
    /// </summary>
    DownloadJobs,

    /// <summary>
    /// Represents the type of HTTP client used to determine network connectivity state.
    /// </summary>
    NetworkState,

    /// <summary>
    /// Represents the type of an HTTP client used to communicate with an OpenID Connect provider.
    /// </summary>
    OpenId,

    /// <summary>
    /// Represents the type of an HTTP client used to communicate with the connected quality API server.
    /// </summary>
    ConnectedQuality,

    /// <summary>
    /// Client without the default request policies.
    /// </summary>
    NoDefaultPolicies,

    /// <summary>
    /// Names the callers use for the kinds above.
    /// </summary>
    Default = ApiServer,
    Simple = CodeMeter,
    LongTimeOperation = DownloadJobs,
    OpenIdClient = OpenId,
    Standard = ConnectedQuality,

}
