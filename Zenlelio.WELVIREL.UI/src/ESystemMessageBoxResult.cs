/*
 * Answers a system message box can return; None means no button decided.
 */
namespace Zenlelio.WELVIREL.UI
{
    public enum ESystemMessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }
}
