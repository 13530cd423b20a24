/*
 * Lets a table column whose cells are bound to data carry element styles and a cell binding, and
 * keeps them in step with the wrapped DataGridBoundColumn returned by InternalColumn. The two
 * style properties pass each new value to the column's indexer under the matching
 * DataGridBoundColumn property. Binding reads and writes straight through to the wrapped column.
 * Subclasses that build cell elements call ApplyBinding to attach either the column's own binding
 * or another one to a target property.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;


    /// <summary>
    /// UITableBoundColumn
    /// </summary>
    public abstract class UITableBoundColumn : UITableColumn
    {
        /// <summary>
        /// On each change the new style goes to the column's indexer, keyed by
        /// DataGridBoundColumn.EditingElementStyleProperty; the default value is null.
        /// </summary>
        public readonly static DependencyProperty EditingElementStyleProperty = DependencyProperty.Register("EditingElementStyle", typeof(Style), typeof(UITableBoundColumn), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UITableBoundColumn)d)[DataGridBoundColumn.EditingElementStyleProperty] = e.NewValue;
        })));
        /// <summary>
        /// Same forwarding as EditingElementStyleProperty, keyed by
        /// DataGridBoundColumn.ElementStyleProperty.
        /// </summary>
        public static readonly DependencyProperty ElementStyleProperty = DependencyProperty.Register("ElementStyle", typeof(Style), typeof(UITableBoundColumn), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UITableBoundColumn)d)[DataGridBoundColumn.ElementStyleProperty] = e.NewValue;
        })));

        /// <summary>
        /// EditingElementStyle
        /// </summary>
        public Style EditingElementStyle
        {
            get { return (Style)GetValue(EditingElementStyleProperty); }
            set { SetValue(EditingElementStyleProperty, value); }
        }

        /// <summary>
        /// ElementStyle
        /// </summary>
        public Style ElementStyle
        {
            get { return (Style)GetValue(ElementStyleProperty); }
            set { SetValue(ElementStyleProperty, value); }
        }

        /// <summary>
        /// ApplyBinding
        /// </summary>
        /// <param name="target"></param>
        /// <param name="property"></param>
        internal void ApplyBinding(DependencyObject target, DependencyProperty property)
        {
            // A null binding clears whatever binding the target property already holds, so a
            // reused cell element doesn't keep one it was given earlier.
            if (null == Binding)
            {
                BindingOperations.ClearBinding(target, property);
                return;
            }

            BindingOperations.SetBinding(target, property, Binding);
        }

        /// <summary>
        /// ApplyBinding
        /// </summary>
        /// <param name="target"></param>
        /// <param name="property"></param>
        internal void ApplyBinding(DependencyObject target, DependencyProperty property, BindingBase binding)
        {
            // Same rule as the overload above, but with a caller-supplied binding in place of the
            // column's Binding.
            if (null == binding)
            {
                BindingOperations.ClearBinding(target, property);
                return;
            }

            BindingOperations.SetBinding(target, property, binding);
        }

        /// <summary>
        /// Binding
        /// </summary>
        public virtual BindingBase Binding
        {
            // Both accessors cast InternalColumn to DataGridBoundColumn, so a subclass whose
            // InternalColumn is another kind of column throws InvalidCastException here.
            get => ((DataGridBoundColumn)InternalColumn).Binding;

            set => ((DataGridBoundColumn)InternalColumn).Binding = value;
        }

        /// <summary>
        /// UITableBoundColumn
        /// </summary>
        protected UITableBoundColumn()
        {
        }
    }
}
