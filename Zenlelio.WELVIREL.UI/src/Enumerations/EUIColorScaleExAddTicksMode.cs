namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// How ticks are added to a colour scale.
    /// </summary>
    public enum EUIColorScaleExAddTicksMode
    {
        DoubleClick,
        TwoBlocks,

    } // enum EUIColorScaleExAddTicksMode

} // namespace Zenlelio.WELVIREL.UI.Enumerations
