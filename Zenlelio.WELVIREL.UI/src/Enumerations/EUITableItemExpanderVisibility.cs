namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// When a table row shows its expander.
    /// </summary>
    public enum EUITableItemExpanderVisibility
    {
        Auto,
        Always,
        Visible,
        Never,

    } // enum EUITableItemExpanderVisibility

} // namespace Zenlelio.WELVIREL.UI.Enumerations
