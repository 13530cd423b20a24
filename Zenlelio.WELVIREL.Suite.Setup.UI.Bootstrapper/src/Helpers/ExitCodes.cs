/*
 * Exit and status code constants, plus an extension that treats any non-negative int status as
 * success.
 */
namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Helpers
{
    internal static class ExitCodes
    {
        public const uint EDGE_CONNECT_FAILED = 0x80040801;

        public const int USER_CANCELED_ELEVATION = 1602;

        public const uint SUCCESS = 0;

        public static bool Succeeded(this int statusCode)
        {
            // For example, 0 and 1602 count as succeeded, and -1 does not.
            return statusCode >= 0;
        }
    }
}
