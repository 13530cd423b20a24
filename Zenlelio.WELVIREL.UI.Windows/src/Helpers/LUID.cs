/*
 * Locally unique id split into an unsigned low part and a signed high part.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal struct LUID
    {
        public uint LowPart;
        public int HighPart;
    }
}
