/*
 * Wraps a WPF DataGridComboBoxColumn in the table's own column type. Style and path settings are
 * dependency properties: their change callbacks pass each new value through the column's indexer,
 * keyed by the matching DataGridComboBoxColumn property. The item source and the selection
 * bindings are read and written directly on the internal column. That internal column is created
 * on the first access to InternalColumn and then cached. Its element builders copy these settings
 * onto every combo box they generate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UITableComboBoxColumn : UITableColumn
    {
        /// <summary>
        ///     Identifies the <see cref="DisplayMemberPath"/> dependency property
        /// </summary> 
        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register(
                "DisplayMemberPath", typeof(string), typeof(UITableComboBoxColumn),
                new FrameworkPropertyMetadata(
                    string.Empty, (d, e) =>
                    {
                        ((UITableComboBoxColumn)d)[DataGridComboBoxColumn.DisplayMemberPathProperty] = e.NewValue;
                    }));

        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        /// <summary>
        ///     Identifies the <see cref="EditingElementStyle"/> dependency property
        /// </summary> 
        public static readonly DependencyProperty EditingElementStyleProperty =
            DependencyProperty.Register(
                "EditingElementStyle", typeof(Style), typeof(UITableComboBoxColumn),
                new FrameworkPropertyMetadata(
                    null, (d, e) =>
                    {
                        ((UITableComboBoxColumn)d)[DataGridComboBoxColumn.EditingElementStyleProperty] = e.NewValue;
                    }));

        public Style EditingElementStyle
        {
            get { return (Style)GetValue(EditingElementStyleProperty); }
            set { SetValue(EditingElementStyleProperty, value); }
        }

        /// <summary>
        ///     Identifies the <see cref="ElementStyle"/> dependency property
        /// </summary> 
        public static readonly DependencyProperty ElementStyleProperty =
            DependencyProperty.Register(
                "ElementStyle", typeof(Style), typeof(UITableComboBoxColumn),
                new FrameworkPropertyMetadata(
                    null, (d, e) =>
                    {
                        ((UITableComboBoxColumn)d)[DataGridComboBoxColumn.ElementStyleProperty] = e.NewValue;
                    }));

        public Style ElementStyle
        {
            get { return (Style)GetValue(ElementStyleProperty); }
            set { SetValue(ElementStyleProperty, value); }
        }

        /// <summary>
        ///     Identifies the <see cref="SelectedValuePath"/> dependency property
        /// </summary> 
        public static readonly DependencyProperty SelectedValuePathProperty =
            DependencyProperty.Register(
                "SelectedValuePath", typeof(string), typeof(UITableComboBoxColumn),
                new FrameworkPropertyMetadata(
                    string.Empty, (d, e) =>
                    {
                        ((UITableComboBoxColumn)d)[DataGridComboBoxColumn.SelectedValuePathProperty] = e.NewValue;
                    }));

        public string SelectedValuePath
        {
            get { return (string)GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }

        /// <summary>
        /// The internal column's UpdateDefaultStyle looks this key up in the application resources
        /// and uses the result as the base of its default display style. A new key is built on each
        /// read and registered under the UITableTextColumn type, so a matching resource must be
        /// declared with that type and this name.
        /// </summary>
        public static ComponentResourceKey ElementStyleKey
        {
            get { return new ComponentResourceKey(typeof(UITableTextColumn), "UITableComboBoxColumnElementStyle"); }
        }

        /// <summary>
        /// The editing-style counterpart of ElementStyleKey, also created afresh on each access and
        /// also registered under UITableTextColumn.
        /// </summary>
        public static ComponentResourceKey EditingElementStyleKey
        {
            get { return new ComponentResourceKey(typeof(UITableTextColumn), "UITableComboBoxColumnEditingElementStyle"); }
        }

        /// <summary>
        /// Exposes the binding, not the items. The setter stores it on the internal column's
        /// ItemsSourceProperty, and the getter returns whatever binding is there, or null.
        /// BindItemsSource later reads that same binding back and applies it to each generated
        /// combo box, so a plain collection has to be wrapped in a Binding before it is assigned.
        /// </summary>
        public BindingBase ItemsSource
        {
            get { return BindingOperations.GetBinding(InternalColumn, DataGridComboBoxColumn.ItemsSourceProperty); }
            set { BindingOperations.SetBinding(InternalColumn, DataGridComboBoxColumn.ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Forwarded straight to the internal column. The cast holds because InternalColumn, both
        /// here and in UITableHierarchicalComboBoxColumn, yields an InternalComboBoxColumn or a
        /// subclass of it. When this is null, the element builders skip the SelectedItem binding.
        /// </summary>
        public BindingBase SelectedItemBinding
        {
            get { return ((DataGridComboBoxColumn)InternalColumn).SelectedItemBinding; }
            set { ((DataGridComboBoxColumn)InternalColumn).SelectedItemBinding = value; }
        }

        public BindingBase SelectedValueBinding
        {
            get { return ((DataGridComboBoxColumn)InternalColumn).SelectedValueBinding; }
            set { ((DataGridComboBoxColumn)InternalColumn).SelectedValueBinding = value; }
        }

        /// <summary>
        /// As with the two bindings above, this is applied to the combo box's Text only when it is
        /// not null.
        /// </summary>
        public BindingBase TextBinding
        {
            get { return ((DataGridComboBoxColumn)InternalColumn).TextBinding; }
            set { ((DataGridComboBoxColumn)InternalColumn).TextBinding = value; }
        }
    }

    public partial class UITableComboBoxColumn
    {
        /// <summary>
        /// Creates the InternalComboBoxColumn on first read and caches it in _InternalColumn, so
        /// later reads return the same instance. Constructing it also rebuilds the shared default
        /// styles and binds the width to this column.
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            get
            {
                return _InternalColumn ?? (_InternalColumn = new InternalComboBoxColumn(this));
            }
        }
    }
}
