/*
 * Video signal timing of a display target mode. The field order mirrors the native struct for
 * marshaling, and the frequencies are numerator/denominator rationals.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Video signal of a target mode.
    /// </summary>
    internal struct DISPLAYCONFIG_VIDEO_SIGNAL_INFO
    {
        public ulong pixelRate;
        public DISPLAYCONFIG_RATIONAL hSyncFreq;
        public DISPLAYCONFIG_RATIONAL vSyncFreq;
        public DISPLAYCONFIG_2DREGION activeSize;
        public DISPLAYCONFIG_2DREGION totalSize;
        public uint videoStandard;
        public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
    }
}
