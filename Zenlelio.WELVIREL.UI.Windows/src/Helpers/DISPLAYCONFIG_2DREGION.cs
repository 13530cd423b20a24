/*
 * Unsigned width and height pair, laid out like the Win32 DISPLAYCONFIG_2DREGION.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal struct DISPLAYCONFIG_2DREGION
    {
        public uint cx;
        public uint cy;
    }
}
