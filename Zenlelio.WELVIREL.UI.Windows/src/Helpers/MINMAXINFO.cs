/*
 * Five POINT fields: reserved, maximized size and position, minimum and maximum tracking sizes.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal struct MINMAXINFO
    {
        public POINT Reserved;
        public POINT MaxSize;
        public POINT MaxPosition;
        public POINT MinTrackSize;
        public POINT MaxTrackSize;
    }
}
