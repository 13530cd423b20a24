/*
 * Source end of a display path: adapter, source id, mode index and status flags.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal struct DISPLAYCONFIG_PATH_SOURCE_INFO
    {
        public LUID adapterId;
        public uint id;
        public uint modeInfoIdx;
        public uint statusFlags;
    }
}
