namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Colour scheme an icon or control is drawn in.
    /// </summary>
    public enum EUIColorScheme
    {
        Default,
        Standard,
        Auto,
        Light,
        Dark,
        LightBackground,
        DarkBackground,
        Brite,
        Blue,
        LightLiquidGlass,

    } // enum EUIColorScheme

} // namespace Zenlelio.WELVIREL.UI.Enumerations
