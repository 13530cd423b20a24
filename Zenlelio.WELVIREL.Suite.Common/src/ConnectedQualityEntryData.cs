/*
 * Holds one connection entry's encrypted login data and token expiry dates, and reports when its
 * access token lapses. StartTimer arms a one-shot timer that fires 50 ms after the access-token
 * expiry and then raises AccessTokenExpired followed by AuthenticationStateChanged. Logout stops
 * that timer, clears the login data and dates, and raises the state event only if the
 * authenticated state actually changed.
 */
using System;
using System.Threading;

namespace Zenlelio.WELVIREL.Suite.Common;

public class ConnectedQualityEntryData
{
    private Timer _RefreshTimer;

    public Guid Id { get; init; } = Guid.NewGuid();

    public string DisplayName { get; set; } = string.Empty;

    public string Url { get; set; } = string.Empty;

    public byte[] EncryptedLoginData { get; set; } = [];

    public DateTimeOffset AccessTokenExpirationDate { get; set; }

    public DateTimeOffset RefreshTokenExpirationDate { get; set; }

    public bool IsAuthenticated
        => EncryptedLoginData is { Length: > 0 } && AccessTokenExpirationDate.ToUniversalTime() > DateTimeOffset.UtcNow;

    public event Action<ConnectedQualityEntryData> AccessTokenExpired;

    public event Action<bool> AuthenticationStateChanged;

    public void StartTimer()
    {
        // Remaining time is clamped at zero, plus 50 ms: expiry 2 s ahead gives 2050, an expiry
        // already past gives 50.
        long dueTime = Math.Max(0, (long)(AccessTokenExpirationDate.ToUniversalTime() - DateTimeOffset.UtcNow).TotalMilliseconds) + 50;
        _RefreshTimer?.Dispose();
        _RefreshTimer = new(_ =>
        {
            AccessTokenExpired?.Invoke(this);
            AuthenticationStateChanged?.Invoke(IsAuthenticated);
        }, null, dueTime, Timeout.Infinite);

        // A dueTime above 50 means the token is still valid, so listeners receive the current
        // state at once.
        if (dueTime > 50)
        {
            AuthenticationStateChanged?.Invoke(IsAuthenticated);
        }
    }

    public void Logout()
    {
        var wasAuthenticated = IsAuthenticated;
        // The timer is stopped first so that it schedules no later expiry callback for cleared
        // data.
        StopTimer();
        EncryptedLoginData = [];
        AccessTokenExpirationDate = default;
        RefreshTokenExpirationDate = default;

        if (wasAuthenticated != IsAuthenticated)
        {
            AuthenticationStateChanged?.Invoke(IsAuthenticated);
        }
    }

    public void StopTimer()
    {
        _RefreshTimer?.Dispose();
        _RefreshTimer = null;
    }
}
