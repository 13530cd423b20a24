namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Where a vertical ruler is shown.
    /// </summary>
    public enum EUIRulerVerticalPosition
    {
        None,
        Right,
        Both,

    } // enum EUIRulerVerticalPosition

} // namespace Zenlelio.WELVIREL.UI.Enumerations
