/*
 * Icons for a UI message box, numbered 0 to 6; exactly one is chosen, not combined.
 */
namespace Zenlelio.WELVIREL.UI
{
    public enum EUIMessageBoxIcon
    {
        NONE        = 0x00,
        ERROR       = 0x01,
        WARNING     = 0x02,
        INFORMATION = 0x03,
        QUESTION    = 0x04,
        SUCCESS     = 0x05,
        CUSTOM      = 0x06
    }
}
