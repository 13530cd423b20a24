/*
 * Extends the spin column with IUITableHierarchicalColumn. It adds four binding slots for
 * hierarchy data and uses an internal spin column whose GetElement left-aligns the text of the
 * UISpinBox built by the base. The four binding properties are plain auto-properties without
 * notification.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{

    public partial class UITableHierarchicalSpinColumn : UITableSpinColumn, IUITableHierarchicalColumn
    {
        /// <summary>
        /// Kept as a BindingBase and not applied anywhere in this class.
        /// </summary>
        public BindingBase HierarchicalItemsSource { get; set; }

        public BindingBase IsExpanded { get; set; }

        public BindingBase ExpandMode { get; set; }

        public BindingBase ExpanderVisibility { get; set; }
    }

    public partial class UITableHierarchicalSpinColumn
    {
        /// <summary>
        ///  Internal column class. DataGridBoundColumn is an abastract base class to derive bound Physical Columns from.
        ///  s. https://referencesource.microsoft.com/PresentationFramework/a/5377cb83e20a51a0/DataGridTextColumn.cs.html#e9b145288232ad7b
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private class InternalHierarchicalSpinColumn : UITableSpinColumn.InternalSpinColumn, IUITableInternalHierarchicalColumn
        {
            /// <summary>
            /// Passes the hierarchical parent through to InternalSpinColumn without further setup.
            /// </summary>
            public InternalHierarchicalSpinColumn(IUITableHierarchicalColumn parent)
                : base(parent)
            {
            }

            /// <summary>
            /// Builds the element through the base, then overrides its TextAlignment with Left when
            /// the element is a UISpinBox. This runs after the style is applied, so a style setter
            /// for TextAlignment is overwritten.
            /// </summary>
            protected override FrameworkElement GetElement(DataGridCell cell, Style style)
            {
                var element = base.GetElement(cell, style) as UISpinBox;
                if (element != null)
                {
                    element.TextAlignment = TextAlignment.Left;
                }
                return element;
            }
        }
    }

    public partial class UITableHierarchicalSpinColumn
    {
        /// <summary>
        /// Lazily creates and caches the hierarchical spin column in place of the base type's
        /// internal column.
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            get
            {
                return _InternalColumn ?? (_InternalColumn = new InternalHierarchicalSpinColumn(this));
            }
        }
    }

}
