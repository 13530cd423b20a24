/*
 * Display rotation from identity (1) through 270 degrees (4), each step a further 90 degrees; zero
 * matches no member.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal enum DISPLAYCONFIG_ROTATION : uint
    {
        DISPLAYCONFIG_ROTATION_IDENTITY = 1,
        DISPLAYCONFIG_ROTATION_ROTATE90 = 2,
        DISPLAYCONFIG_ROTATION_ROTATE180 = 3,
        DISPLAYCONFIG_ROTATION_ROTATE270 = 4,
        DISPLAYCONFIG_ROTATION_FORCE_UINT32 = 0xFFFFFFFF
    }
}
