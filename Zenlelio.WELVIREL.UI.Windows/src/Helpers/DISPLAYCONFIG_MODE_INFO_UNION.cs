/*
 * Both members start at offset zero and share memory; read only the one matching the owning
 * entry's infoType.
 */
using System.Runtime.InteropServices;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    [StructLayout(LayoutKind.Explicit)]
    internal struct DISPLAYCONFIG_MODE_INFO_UNION
    {
        [FieldOffset(0)]
        public DISPLAYCONFIG_TARGET_MODE targetMode;

        [FieldOffset(0)]
        public DISPLAYCONFIG_SOURCE_MODE sourceMode;
    }
}
