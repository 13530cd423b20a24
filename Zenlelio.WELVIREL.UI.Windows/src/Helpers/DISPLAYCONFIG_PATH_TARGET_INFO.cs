/*
 * The target side of a display path in native layout. The field order and types mirror the native
 * struct, so reordering them breaks marshaling.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Target (monitor) side of a display path.
    /// </summary>
    internal struct DISPLAYCONFIG_PATH_TARGET_INFO
    {
        public LUID adapterId;
        public uint id;
        public uint modeInfoIdx;
        public uint outputTechnology;
        public DISPLAYCONFIG_ROTATION rotation;
        public uint scaling;
        public DISPLAYCONFIG_RATIONAL refreshRate;
        public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
        /// <summary>
        /// A bool field marshals as a 4-byte Win32 BOOL, which matches the native field.
        /// </summary>
        public bool targetAvailable;
        public uint statusFlags;
    }
}
