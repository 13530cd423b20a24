/*
 * Proxy modes NO_PROXY = 0, SYSTEM_PROXY = 1 and MANUAL_PROXY = 2, so the default is NO_PROXY.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    [System.Serializable]
    public enum ProxyType { NO_PROXY, SYSTEM_PROXY, MANUAL_PROXY }
}
