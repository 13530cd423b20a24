/*
 * Three command kinds; Repeating has value zero, so it is the default.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    public enum EUICommandType
    {
        Repeating,
        Start,
        End
    }
}
