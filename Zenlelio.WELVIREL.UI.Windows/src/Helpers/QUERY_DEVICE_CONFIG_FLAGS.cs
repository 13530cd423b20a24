/*
 * Bit flags 1, 2 and 4 selecting which display paths a query returns.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal enum QUERY_DEVICE_CONFIG_FLAGS : uint
    {
        QDC_ALL_PATHS = 0x00000001,
        QDC_ONLY_ACTIVE_PATHS = 0x00000002,
        QDC_DATABASE_CURRENT = 0x00000004
    }
}
