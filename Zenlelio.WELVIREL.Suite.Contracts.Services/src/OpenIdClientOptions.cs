using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents configuration options used to initialize an OpenID Connect client, including authority, client
/// credentials, scopes, and other settings required for authentication and authorization flows.
/// </summary>
/// <remarks>OpenIdClientOptions is typically used to configure OpenID Connect clients for web or native
/// applications. Additional options, such as Scope, RedirectUri, and security flags, allow
/// for advanced scenarios like custom endpoints, additional scopes, or enhanced token validation. All properties are
/// immutable after initialization, ensuring predictable configuration throughout the lifetime of the
/// OpenIdClientOptions instance.</remarks>
public record OpenIdClientOptions
{
    /// <summary>
    /// Gets the base URL of the authentication server that issues tokens for secure access.
    /// </summary>
    public string? Authority { get; init; }

    /// <summary>
    /// Gets the unique identifier of the entity responsible for issuing tokens or security credentials.
    /// </summary>
    public string? Issuer { get; init; }

    /// <summary>
    /// Gets detailed information about the identity provider used for authentication and authorization in the OpenID
    /// Connect protocol.
    /// </summary>
    public OpenIdProviderInformation? ProviderInformation { get; init; }

    /// <summary>
    /// Gets the client identifier.
    /// </summary>
    public string? ClientId { get; init; }

    /// <summary>
    /// Gets the client secret.
    /// </summary>
    public string? ClientSecret { get; init; }

    /// <summary>
    /// Gets the scope to request from the authentication server.
    /// </summary>
    public string? Scope { get; init; }

    /// <summary>
    /// Gets the redirect URI.
    /// </summary>
    public string? RedirectUri { get; init; }

    /// <summary>
    /// Gets the browser instance used to render views.
    /// </summary>
    public IWebBrowser? Browser { get; init; }

    /// <summary>
    /// Gets a value indicating whether the user profile shall be loaded from the authentication server.
    /// </summary>
    public bool LoadProfile { get; init; }

    /// <summary>
    /// Gets a value indicating whether the access token shall be validated.
    /// </summary>
    public bool ValidateAccessToken { get; init; }

    /// <summary>
    /// Gets a value indicating whether the response mode should be configured to form_post explicitly.
    /// </summary>
    public bool UseResponseModeFormPost { get; init; } = true;

    /// <summary>
    /// Gets the address of the proxy used for the authorize endpoint.
    /// </summary>
    public string? AuthorizeEndpointProxy { get; init; }
}
