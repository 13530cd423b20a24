using System.Text.Json.Serialization;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

/// <summary>
/// JSON entry for an update source. The lowercase property names must match the payload, and Name
/// is the machine-readable key.
/// </summary>
public record UpdateSource
{

    /// <summary>
    /// Gets the machine readable name of the entry.
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; init; }

    /// <summary>
    /// Gets the value of the entry.
    /// </summary>
    [JsonPropertyName("url")]
    public string Url { get; init; }
}
