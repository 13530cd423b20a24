namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Which grid lines a table shows.
    /// </summary>
    public enum EUITableGridLinesVisibility
    {
        None,
        All,

    } // enum EUITableGridLinesVisibility

} // namespace Zenlelio.WELVIREL.UI.Enumerations
