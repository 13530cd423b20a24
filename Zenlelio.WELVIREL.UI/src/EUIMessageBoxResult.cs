/*
 * Single result of a UI message box, numbered 0 to 9; these numbers do not match the button flags,
 * for example NO is 3 here but 0x04 there.
 */
namespace Zenlelio.WELVIREL.UI
{
    public enum EUIMessageBoxResult
    {
        NONE    = 0x00,
        OK      = 0x01,
        YES     = 0x02,
        NO      = 0x03,
        CANCEL  = 0x04,
        RETRY   = 0x05,
        CLOSE   = 0x06,
        CUSTOME = 0x07,
        ABORT   = 0x08,
        IGNORE  = 0x09
    }
}
