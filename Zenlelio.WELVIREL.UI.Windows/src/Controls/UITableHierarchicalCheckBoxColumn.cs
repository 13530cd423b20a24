/*
 * Extends the checkbox column with IUITableHierarchicalColumn. It adds four binding slots for
 * hierarchy data and substitutes an internal column that is an InternalCheckBoxColumn marked with
 * IUITableInternalHierarchicalColumn. The binding properties are plain stored values, so assigning
 * one raises no change notification.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{

    public partial class UITableHierarchicalCheckBoxColumn : UITableCheckBoxColumn, IUITableHierarchicalColumn
    {
        /// <summary>
        /// Held only as a BindingBase; nothing in this class applies it to cells.
        /// </summary>
        public BindingBase HierarchicalItemsSource { get; set; }

        public BindingBase IsExpanded { get; set; }

        public BindingBase ExpandMode { get; set; }

        public BindingBase ExpanderVisibility { get; set; }
    }


    public partial class UITableHierarchicalCheckBoxColumn
    {
        /// <summary>
        ///  Internal column class. DataGridBoundColumn is an abastract base class to derive bound Physical Columns from.
        ///  s. https://referencesource.microsoft.com/PresentationFramework/a/5377cb83e20a51a0/DataGridTextColumn.cs.html#e9b145288232ad7b
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private class InternalHierarchicalCheckBoxColumn : InternalCheckBoxColumn, IUITableInternalHierarchicalColumn
        {
            /// <summary>
            /// Adds no behaviour of its own; the parent is passed straight through to
            /// InternalCheckBoxColumn.
            /// </summary>
            public InternalHierarchicalCheckBoxColumn(IUITableHierarchicalColumn parent)
                : base(parent)
            {
            }
        }
    }

    public partial class UITableHierarchicalCheckBoxColumn
    {
        /// <summary>
        /// Because this property is overridden, the base checkbox factory never runs for this type,
        /// and the instance cached in _InternalColumn is the hierarchical variant.
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            get
            {
                return _InternalColumn ?? (_InternalColumn = new InternalHierarchicalCheckBoxColumn(this));
            }
        }
    }
}
