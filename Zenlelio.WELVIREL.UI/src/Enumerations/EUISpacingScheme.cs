namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Spacing between and inside controls.
    /// </summary>
    public enum EUISpacingScheme
    {
        Default,
        NoSpace,
        Compact,
        Small,
        Comfortable,
        Large,
        NeoUI,

    } // enum EUISpacingScheme

} // namespace Zenlelio.WELVIREL.UI.Enumerations
