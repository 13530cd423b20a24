/*
 * Connected and Unconnected are aliases of Online (2) and Offline (1), and ServiceConnectionOnly
 * is 3.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public enum NetworkState: long { Pending, Offline, Online, Connected = Online, Unconnected = Offline, ServiceConnectionOnly = 3 }
}
