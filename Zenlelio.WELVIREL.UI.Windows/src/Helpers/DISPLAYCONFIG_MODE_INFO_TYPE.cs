/*
 * Marks a mode entry as source (1) or target (2); values start at 1, so a zeroed entry matches
 * neither.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal enum DISPLAYCONFIG_MODE_INFO_TYPE : uint
    {
        DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE = 1,
        DISPLAYCONFIG_MODE_INFO_TYPE_TARGET = 2,
        DISPLAYCONFIG_MODE_INFO_TYPE_FORCE_UINT32 = 0xFFFFFFFF
    }
}
