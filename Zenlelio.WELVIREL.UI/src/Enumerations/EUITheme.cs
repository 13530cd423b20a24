namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Application themes.
    /// </summary>
    public enum EUITheme
    {
        Zui,
        Official,
        Classic,
        Light,
        LowContrastDark,
        Orange,
        Windows11StyleDefault,
        ZENLELIO,
        ZenlelioSimplifiedDarkTheme,

    } // enum EUITheme

} // namespace Zenlelio.WELVIREL.UI.Enumerations
