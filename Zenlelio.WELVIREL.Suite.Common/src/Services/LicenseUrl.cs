using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

/// <summary>
/// JSON record that pairs a license technology key with its URL; the camel-case property names must
/// match the incoming payload.
/// </summary>
[ExcludeFromCodeCoverage]
public record LicenseUrl
{
    /// <summary>
    /// Gets the key of the license.
    /// </summary>
    [JsonPropertyName("licenseTechnology")]
    public string LicenseTechnology { get; init; }

    /// <summary>
    /// Gets the value of the license.
    /// </summary>
    [JsonPropertyName("url")]
    public string Url { get; init; }
}
