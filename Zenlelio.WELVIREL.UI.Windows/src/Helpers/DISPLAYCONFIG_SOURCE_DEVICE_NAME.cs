using System.Runtime.InteropServices;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// GDI device name of a path source (as in Screen.DeviceName).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DISPLAYCONFIG_SOURCE_DEVICE_NAME
    {
        public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string viewGdiDeviceName;
    }
}
