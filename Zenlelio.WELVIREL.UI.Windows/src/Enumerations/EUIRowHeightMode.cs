/*
 * Six row height modes; Auto is zero, so it is the default.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    public enum EUIRowHeightMode
    {
        Auto,
        XS,
        S,
        M,
        L,
        XL
    }
}
