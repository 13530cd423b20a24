/*
 * Extends the icon-text column with IUITableHierarchicalColumn. It adds four binding slots for
 * hierarchy data and uses an InternalIconTextColumn subclass as the physical column. The subclass
 * adds nothing, so the icon binding and the restore-on-empty editing behaviour carry over
 * unchanged.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{

    public partial class UITableHierarchicalIconTextColumn : UITableIconTextColumn, IUITableHierarchicalColumn
    {
        /// <summary>
        /// A plain auto-property: setting it raises no notification and applies nothing to existing
        /// cells.
        /// </summary>
        public BindingBase HierarchicalItemsSource { get; set; }

        public BindingBase IsExpanded { get; set; }

        public BindingBase ExpandMode { get; set; }

        public BindingBase ExpanderVisibility { get; set; }
    }


    public partial class UITableHierarchicalIconTextColumn
    {
        /// <summary>
        ///  Internal column class. DataGridBoundColumn is an abastract base class to derive bound Physical Columns from.
        ///  s. https://referencesource.microsoft.com/PresentationFramework/a/5377cb83e20a51a0/DataGridTextColumn.cs.html#e9b145288232ad7b
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private class InternalHierarchicalIconTextColumn : UITableIconTextColumn.InternalIconTextColumn, IUITableInternalHierarchicalColumn
        {
            /// <summary>
            /// Relies on the base's optional update argument defaulting to true, so constructing
            /// this column also rebuilds the shared icon-text default styles.
            /// </summary>
            public InternalHierarchicalIconTextColumn(IUITableHierarchicalColumn parent)
                : base(parent)
            {
            }
        }
    }

    public partial class UITableHierarchicalIconTextColumn
    {
        /// <summary>
        /// Overrides UITableIconTextColumn's factory. The cached instance is the hierarchical
        /// variant, and since that variant is also an InternalIconTextColumn, the cast to
        /// UITableIconTextColumn in GetElement still holds.
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            get
            {
                return _InternalColumn ?? (_InternalColumn = new InternalHierarchicalIconTextColumn(this));
            }
        }
    }
}
