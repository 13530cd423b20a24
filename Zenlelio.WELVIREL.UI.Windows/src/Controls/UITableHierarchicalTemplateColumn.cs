/*
 * Extends the template column with IUITableHierarchicalColumn. It adds four binding slots for
 * hierarchy data and substitutes an internal column derived from InternalTemplateColumn. Cell
 * generation is fully inherited, and the four properties are plain auto-properties without change
 * notification.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UITableHierarchicalTemplateColumn : UITableTemplateColumn, IUITableHierarchicalColumn
    {
        /// <summary>
        /// Stored only; nothing in this class applies it to a cell.
        /// </summary>
        public BindingBase HierarchicalItemsSource { get; set; }

        public BindingBase IsExpanded { get; set; }

        public BindingBase ExpandMode { get; set; }

        public BindingBase ExpanderVisibility { get; set; }
    }

    public partial class UITableHierarchicalTemplateColumn
    {
        /// <summary>
        ///  Internal column class. DataGridBoundColumn is an abastract base class to derive bound Physical Columns from.
        ///  s. https://referencesource.microsoft.com/PresentationFramework/a/5377cb83e20a51a0/DataGridTextColumn.cs.html#e9b145288232ad7b
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private class InternalHierarchicalTemplateColumn : UITableTemplateColumn.InternalTemplateColumn, IUITableInternalHierarchicalColumn
        {
            /// <summary>
            /// Adds no behaviour; the parent is passed through to InternalTemplateColumn.
            /// </summary>
            public InternalHierarchicalTemplateColumn(IUITableHierarchicalColumn parent)
                : base(parent)
            {
            }
        }
    }

    public partial class UITableHierarchicalTemplateColumn
    {
        /// <summary>
        /// Overrides the template column's factory, so the first read creates and caches the
        /// hierarchical variant instead of the plain template column.
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            get
            {
                return _InternalColumn ?? (_InternalColumn = new InternalHierarchicalTemplateColumn(this));
            }
        }
    }

}
