using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

/// <summary>
/// Token validation settings read from JSON. Endpoint and Issuer map to Pascal-case keys that must
/// match exactly.
/// </summary>
[ExcludeFromCodeCoverage]
public record ValidationInformation
{
    /// <summary>
    /// Gets or sets the endpoint.
    /// </summary>
    [JsonPropertyName("Endpoint")]
    public string Endpoint { get; init; }

    /// <summary>
    /// Gets or sets the issuer.
    /// </summary>
    [JsonPropertyName("Issuer")]
    public string Issuer { get; init; }
}
