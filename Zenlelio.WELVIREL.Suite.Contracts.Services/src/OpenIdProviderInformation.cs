namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents configuration details for a specific OpenID Connect provider, including its issuer name and relevant
/// endpoint URLs.
/// </summary>
/// <remarks>OpenIdProviderInformation provides the essential endpoints required to interact with an OpenID
/// Connect provider, such as token retrieval and user authorization. This information is typically used to initialize
/// clients that authenticate users and obtain access tokens in accordance with the OpenID Connect protocol.</remarks>
public record OpenIdProviderInformation
{
    /// <summary>
    /// Gets the name of the identity provider that issues tokens or certificates for authentication purposes.
    /// </summary>
    public string? IssuerName { get; init; }

    /// <summary>
    /// Gets the URL of the token endpoint used to request access tokens.
    /// </summary>
    public string? TokenEndpoint { get; init; }

    /// <summary>
    /// Gets the authorization endpoint URL used to initiate authentication and obtain access tokens.
    /// </summary>
    public string? AuthorizeEndpoint { get; init; }
}
