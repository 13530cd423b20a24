/*
 * Holds the result of connected quality requests; the authentication variant adds connection data,
 * which may be null.
 */
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

public record ConnectedQualityResponse
{
    public ConnectedQualityRequestResult RequestResult { get; init; }
}

public record ConnectedQualityAuthenticationResponse : ConnectedQualityResponse
{
    public ConnectedQualityEntryData? ConnectionData { get; init; }
}
