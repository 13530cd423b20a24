/*
 * Header for a device info query: info type, total struct size, adapter and device id.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal struct DISPLAYCONFIG_DEVICE_INFO_HEADER
    {
        public DISPLAYCONFIG_DEVICE_INFO_TYPE type;
        public uint size;
        public LUID adapterId;
        public uint id;
    }
}
