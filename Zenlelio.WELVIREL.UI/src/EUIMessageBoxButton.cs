/*
 * Powers of two let buttons combine, for example YES | NO = 0x06; CUSTOME is zero.
 * EUIMessageBoxButtonStandardAction marks default or cancel roles.
 */
using System;

namespace Zenlelio.WELVIREL.UI
{
    [Flags]
    public enum EUIMessageBoxButton
    {
        CUSTOME = 0x00,
        OK      = 0x01,
        YES     = 0x02,
        NO      = 0x04,
        CANCEL  = 0x08,
        RETRY   = 0x10,
        CLOSE   = 0x20,
        IGNORE  = 0x40
    }

    public enum EUIMessageBoxButtonStandardAction
    {
        NONE,
        DEFAULT,
        CANCEL
    }
}
