/*
 * Separates a base URL from a login URL, with fixed values 0 and 1.
 */
namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal enum UrlType
{
    Base = 0,
    Login = 1,
}
