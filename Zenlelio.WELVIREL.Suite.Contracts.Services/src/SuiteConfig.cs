/*
 * Suite settings read from JSON; a missing softwareStoreApiUrl key leaves the empty default.
 */
using Newtonsoft.Json;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

public record SuiteConfig
{
    [JsonProperty("softwareStoreApiUrl")]
    public string SoftwareStoreApiUrl { get; init; } = string.Empty;
}
