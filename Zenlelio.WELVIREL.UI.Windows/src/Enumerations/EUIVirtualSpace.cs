namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Defines virtual space, that has been used within overlay area. It will make the approche of moving overlay more comfortable.
    /// </summary>
    public enum EUIVirtualSpace
    {
        /// <summary>
        /// The with of the virtual space will be overlay viewport.
        /// </summary>
        ViewPort,

        /// <summary>
        /// The with of the virtual space will be overlay viewport placed in middle, but visible area can be extended half way out.
        /// </summary>
        ExtendedViewPort,

        /// <summary>
        /// The with of the virtual space will be for given size, and overlay can be moved entirely.
        /// </summary>
        Free
    }
}
