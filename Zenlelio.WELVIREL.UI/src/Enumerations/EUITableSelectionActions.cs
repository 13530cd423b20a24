namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Selection actions a table allows for an item; combined as flags.
    /// </summary>
    [System.Flags]
    public enum EUITableSelectionActions
    {
        NONE = 0,
        Self = 1,
        AncestorsAndDescendants = 2,

    } // enum EUITableSelectionActions

} // namespace Zenlelio.WELVIREL.UI.Enumerations
