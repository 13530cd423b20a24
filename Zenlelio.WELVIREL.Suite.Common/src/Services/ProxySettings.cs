/*
 * Carries one proxy configuration, which with no values set means system proxy on port 80 with
 * authentication off.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services;

/// <summary>
/// Proxy settings.
/// </summary>
public record ProxySettings
{
    public ProxyType Type { get; init; } = ProxyType.SYSTEM_PROXY;

    public string Address { get; init; }

    public int Port { get; init; } = 80;

    public bool UseProxyAuthentication { get; init; }

    public string ProxyUserName { get; init; }
}
