/*
 * Two private 32-bit coordinates that give the struct its x, y layout.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal struct POINTL
    {
        private int x;
        private int y;
    }
}
