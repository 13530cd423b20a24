/*
 * Each request pairs a Guid, which stays Guid.Empty unless set, with an optional
 * TaskCompletionSource through which the handler completes the response the caller awaits.
 */
using System;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

public record ConnectedQualityAuthenticationRequest
{
    public TaskCompletionSource<ConnectedQualityAuthenticationResponse>? TaskCompletionSource { get; init; } = null;
    public Guid Id { get; init; } = Guid.Empty;
}

public record ConnectedQualityLogoutRequest
{
    public TaskCompletionSource<ConnectedQualityResponse>? TaskCompletionSource { get; init; } = null;
    public Guid Id { get; init; } = Guid.Empty;
}
