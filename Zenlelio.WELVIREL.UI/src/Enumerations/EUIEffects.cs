namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Effects of the theme.
    /// </summary>
    public enum EUIEffects
    {
        ShadowContextLight,
        ShadowContextDark,
        ShadowDialogLight,
        ShadowDialogDark,
        ShadowTooltipLight,
        ShadowTooltipDark,

    } // enum EUIEffects

} // namespace Zenlelio.WELVIREL.UI.Enumerations
