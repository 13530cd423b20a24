namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Non-client hit test results of WM_NCHITTEST.
    /// </summary>
    internal enum HT
    {
        NOWHERE = 0,
        CLIENT = 1,
        CAPTION = 2,
        LEFT = 10,
        RIGHT = 11,
        TOP = 12,
        TOPLEFT = 13,
        TOPRIGHT = 14,
        BOTTOM = 15,
        BOTTOMLEFT = 16,
        BOTTOMRIGHT = 17
    }
}
