/*
 * Extends the combo box column with IUITableHierarchicalColumn. It adds four binding slots for
 * hierarchy data and substitutes an internal column derived from InternalComboBoxColumn. That
 * column inherits all the combo box generation, including the UIComboBox style check when editing.
 * The four properties are plain auto-properties without change notification.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UITableHierarchicalComboBoxColumn : UITableComboBoxColumn, IUITableHierarchicalColumn
    {
        /// <summary>
        /// Only stored here; no code in this class binds it to any element.
        /// </summary>
        public BindingBase HierarchicalItemsSource { get; set; }

        public BindingBase IsExpanded { get; set; }

        public BindingBase ExpandMode { get; set; }

        public BindingBase ExpanderVisibility { get; set; }
    }

    public partial class UITableHierarchicalComboBoxColumn
    {
        /// <summary>
        ///  Internal column class. DataGridBoundColumn is an abastract base class to derive bound Physical Columns from.
        ///  s. https://referencesource.microsoft.com/PresentationFramework/a/5377cb83e20a51a0/DataGridTextColumn.cs.html#e9b145288232ad7b
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private class InternalHierarchicalComboBoxColumn : UITableComboBoxColumn.InternalComboBoxColumn, IUITableInternalHierarchicalColumn
        {
            /// <summary>
            /// Passes the parent on unchanged, so the base constructor still rebuilds the shared
            /// combo box default styles and binds the width.
            /// </summary>
            public InternalHierarchicalComboBoxColumn(IUITableHierarchicalColumn parent)
                : base(parent)
            {
            }
        }
    }

    public partial class UITableHierarchicalComboBoxColumn
    {
        /// <summary>
        /// Replaces the combo box factory: the first read creates the hierarchical internal column,
        /// and later reads return the cached one. SelectedItemBinding and the other forwarding
        /// properties still work, because this type derives from InternalComboBoxColumn.
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            get
            {
                return _InternalColumn ?? (_InternalColumn = new InternalHierarchicalComboBoxColumn(this));
            }
        }
    }

}
