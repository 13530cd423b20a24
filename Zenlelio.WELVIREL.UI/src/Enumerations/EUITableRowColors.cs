namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Colouring of table rows.
    /// </summary>
    public enum EUITableRowColors
    {
        None,

    } // enum EUITableRowColors

} // namespace Zenlelio.WELVIREL.UI.Enumerations
