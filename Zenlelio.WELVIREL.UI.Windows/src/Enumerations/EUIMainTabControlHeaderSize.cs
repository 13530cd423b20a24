/*
 * Two main tab header sizes; TextM is zero, so it is the default.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    public enum EUIMainTabControlHeaderSize
    {
        TextM,
        TextS
    }
}
