using System.Text.Json.Serialization;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

/// <summary>
/// Sign-in configuration read from JSON. The property names are Pascal case and must match the
/// payload keys exactly. ClientSecret is held as plain text in this record, so instances should not
/// be logged or serialized casually.
/// </summary>
public record LoginInformation
{
    /// <summary>
    /// Gets the authority.
    /// </summary>
    [JsonPropertyName("Authority")]
    public string Authority { get; init; }

    /// <summary>
    /// Gets the authorize endpoint proxy.
    /// </summary>
    [JsonPropertyName("AuthorizeEndpointProxy")]
    public string AuthorizeEndpointProxy { get; init; }

    /// <summary>
    /// Gets the issuer.
    /// </summary>
    [JsonPropertyName("Issuer")]
    public string Issuer { get; init; }

    /// <summary>
    /// Gets the client identifier.
    /// </summary>
    [JsonPropertyName("ClientId")]
    public string ClientId { get; init; }

    /// <summary>
    /// Gets the client secret.
    /// </summary>
    [JsonPropertyName("ClientSecret")]
    public string ClientSecret { get; init; }

    /// <summary>
    /// Gets the redirect URL.
    /// </summary>
    [JsonPropertyName("RedirectUrl")]
    public string RedirectUrl { get; init; }

    /// <summary>
    /// Gets the edit profile URL.
    /// </summary>
    [JsonPropertyName("EditProfileUrl")]
    public string EditProfileUrl { get; init; }

    /// <summary>
    /// Gets the logout URL.
    /// </summary>
    [JsonPropertyName("LogoutUrl")]
    public string LogoutUrl { get; init; }
}
