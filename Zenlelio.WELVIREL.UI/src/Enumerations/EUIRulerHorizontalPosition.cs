namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Where a horizontal ruler is shown.
    /// </summary>
    public enum EUIRulerHorizontalPosition
    {
        None,
        Bottom,
        Both,

    } // enum EUIRulerHorizontalPosition

} // namespace Zenlelio.WELVIREL.UI.Enumerations
