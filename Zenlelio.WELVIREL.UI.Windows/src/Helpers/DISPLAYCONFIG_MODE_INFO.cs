/*
 * One display mode entry; infoType says which member of the modeInfo union holds data.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal struct DISPLAYCONFIG_MODE_INFO
    {
        public DISPLAYCONFIG_MODE_INFO_TYPE infoType;
        public uint id;
        public LUID adapterId;
        public DISPLAYCONFIG_MODE_INFO_UNION modeInfo;
    }
}
