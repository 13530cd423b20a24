/*
 * Request kinds set in the header passed to DisplayConfigGetDeviceInfo. The values must match what
 * the native API expects, so members must not be renumbered.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Kind of request of DisplayConfigGetDeviceInfo.
    /// </summary>
    internal enum DISPLAYCONFIG_DEVICE_INFO_TYPE : uint
    {
        DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME = 1,
        DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME = 2,
        DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_PREFERRED_MODE = 3,
        DISPLAYCONFIG_DEVICE_INFO_GET_ADAPTER_NAME = 4,
        DISPLAYCONFIG_DEVICE_INFO_FORCE_UINT32 = 0xFFFFFFFF
    }
}
