/*
 * Button sets a system message box can show, from OK alone to YesNoCancel.
 */
namespace Zenlelio.WELVIREL.UI
{
    public enum ESystemMessageBoxButton
    {
        OK,
        OKCancel,
        YesNoCancel,
        YesNo
    }
}
