/*
 * One display path joining a source to a target, plus path flags.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal struct DISPLAYCONFIG_PATH_INFO
    {
        public DISPLAYCONFIG_PATH_SOURCE_INFO sourceInfo;
        public DISPLAYCONFIG_PATH_TARGET_INFO targetInfo;
        public uint flags;
    }
}
