namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Marks the inner data grid columns of hierarchical table columns: only these show the expander
    /// and indent of tree rows.
    /// </summary>
    internal interface IUITableInternalHierarchicalColumn
    {
    }
}
