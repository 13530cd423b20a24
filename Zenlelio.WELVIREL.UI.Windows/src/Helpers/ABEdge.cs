/*
 * Appbar screen edges with values 0 to 3, in the order of the Win32 ABE constants.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal enum ABEdge
    {
        ABE_LEFT,
        ABE_TOP,
        ABE_RIGHT,
        ABE_BOTTOM
    }
}
