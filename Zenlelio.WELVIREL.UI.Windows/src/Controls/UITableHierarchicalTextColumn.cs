/*
 * Extends the text column with IUITableHierarchicalColumn. It adds four binding slots for
 * hierarchy data and substitutes an internal column derived from InternalTextColumn. Cell
 * generation is inherited unchanged, and the binding properties are stored without change
 * notification.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UITableHierarchicalTextColumn : UITableTextColumn, IUITableHierarchicalColumn
    {
        /// <summary>
        /// A plain stored binding that is not applied within this class.
        /// </summary>
        public BindingBase HierarchicalItemsSource { get; set; }

        public BindingBase IsExpanded { get; set; }

        public BindingBase ExpandMode { get; set; }

        public BindingBase ExpanderVisibility { get; set; }
    }

    public partial class UITableHierarchicalTextColumn
    {
        /// <summary>
        ///  Internal column class. DataGridBoundColumn is an abastract base class to derive bound Physical Columns from.
        ///  s. https://referencesource.microsoft.com/PresentationFramework/a/5377cb83e20a51a0/DataGridTextColumn.cs.html#e9b145288232ad7b
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private class InternalHierarchicalTextColumn : UITableTextColumn.InternalTextColumn, IUITableInternalHierarchicalColumn
        {
            /// <summary>
            /// Relies on the base constructor's defaults for any further arguments, and adds
            /// nothing itself.
            /// </summary>
            public InternalHierarchicalTextColumn(IUITableHierarchicalColumn parent)
                : base(parent)
            {
            }
        }
    }

    public partial class UITableHierarchicalTextColumn
    {
        /// <summary>
        /// Created on first access and cached in _InternalColumn, replacing the plain text internal
        /// column for this type.
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            get
            {
                return _InternalColumn ?? (_InternalColumn = new InternalHierarchicalTextColumn(this));
            }
        }
    }

}
