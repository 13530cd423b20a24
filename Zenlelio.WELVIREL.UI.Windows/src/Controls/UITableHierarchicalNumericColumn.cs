/*
 * Extends the numeric column with IUITableHierarchicalColumn. It adds four binding slots for
 * hierarchy data and substitutes an internal numeric column. That column keeps the base element
 * building but forces left text alignment on the numeric box it produces. The four binding
 * properties are stored without change notification.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{

    public partial class UITableHierarchicalNumericColumn : UITableNumericColumn, IUITableHierarchicalColumn
    {
        /// <summary>
        /// Stored only; this class does not read it.
        /// </summary>
        public BindingBase HierarchicalItemsSource { get; set; }

        public BindingBase IsExpanded { get; set; }

        public BindingBase ExpandMode { get; set; }

        public BindingBase ExpanderVisibility { get; set; }
    }

    public partial class UITableHierarchicalNumericColumn
    {
        /// <summary>
        ///  Internal column class. DataGridBoundColumn is an abastract base class to derive bound Physical Columns from.
        ///  s. https://referencesource.microsoft.com/PresentationFramework/a/5377cb83e20a51a0/DataGridTextColumn.cs.html#e9b145288232ad7b
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private class InternalHierarchicalNumericColumn : UITableNumericColumn.InternalNumericColumn, IUITableInternalHierarchicalColumn
        {
            /// <summary>
            /// Adds no constructor logic; the parent goes straight to InternalNumericColumn.
            /// </summary>
            public InternalHierarchicalNumericColumn(IUITableHierarchicalColumn parent)
                : base(parent)
            {
            }

            /// <summary>
            /// Lets the base build the element with the given style, then sets TextAlignment to
            /// Left when the element is a UINumericBox. Every cell produced through this method in
            /// a hierarchical numeric column is therefore left-aligned, whatever alignment the base
            /// or the style sets.
            /// </summary>
            protected override FrameworkElement GetElement(DataGridCell cell, Style style)
            {
                var element = base.GetElement(cell, style) as UINumericBox;
                if (element != null)
                {
                    element.TextAlignment = TextAlignment.Left;
                }
                return element;
            }
        }
    }

    public partial class UITableHierarchicalNumericColumn
    {
        /// <summary>
        /// Created on first access and cached, replacing the plain numeric internal column for this
        /// type.
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            get
            {
                return _InternalColumn ?? (_InternalColumn = new InternalHierarchicalNumericColumn(this));
            }
        }
    }
}
