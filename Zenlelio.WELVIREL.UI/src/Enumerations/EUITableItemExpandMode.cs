namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// How table rows expand.
    /// </summary>
    public enum EUITableItemExpandMode
    {
        None,
        Auto,
        Always,

    } // enum EUITableItemExpandMode

} // namespace Zenlelio.WELVIREL.UI.Enumerations
