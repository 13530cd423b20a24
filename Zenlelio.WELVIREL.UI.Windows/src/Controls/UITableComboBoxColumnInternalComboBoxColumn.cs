/*
 * Builds the physical WPF column behind UITableComboBoxColumn. InternalComboBoxColumn derives from
 * DataGridComboBoxColumn and replaces its cell generation with UIComboBox elements for both
 * display and editing. Each element receives the effective style (the column's own style or a
 * shared sealed default), a foreground bound to its cell, whichever selection and text bindings
 * are set, the stored item source binding, and the value and display paths. Every instance
 * construction rebuilds the default styles from application resources and keeps the column width
 * in step with the parent's width in both directions.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UITableComboBoxColumn
    {
        /// <summary>
        ///     Internal column class. DataGridBoundColumn is an abastract base class to derive bound Physical Columns from. 
        ///     s. https://referencesource.microsoft.com/PresentationFramework/a/5377cb83e20a51a0/DataGridTextColumn.cs.html#e9b145288232ad7b
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal class InternalComboBoxColumn : DataGridComboBoxColumn, IUITableInternalColumn
        {

            /// <summary>
            /// The style for display cells: the explicitly set ElementStyle, or DefaultElementStyle
            /// when none is set. It is virtual so derived internal columns can choose another
            /// fallback.
            /// </summary>
            protected virtual Style ElementStyleInt
            {
                get
                {
                    return ElementStyle ?? DefaultElementStyle;
                }
            }

            protected virtual Style EditingElementStyleInt
            {
                get
                {
                    return EditingElementStyle ?? DefaultEditingElementStyle;
                }
            }

            /// <summary>
            /// The wrapper column that owns this instance; LeftLabelTemplate and the width binding
            /// both read from it.
            /// </summary>
            public IUITableColumn Parent { get; protected set; }

            public DataTemplate LeftLabelTemplate
            {
                get
                {
                    return Parent.LeftLabelTemplate;
                }
            }

            /// <summary>
            /// Shared by all instances. UpdateDefaultStyle replaces it on every construction, and
            /// each replacement is sealed, so callers cannot modify it.
            /// </summary>
            public static Style DefaultElementStyle { get; private set; }

            public static Style DefaultEditingElementStyle { get; private set; }

            /// <summary>
            /// Overrides this type's metadata defaults with whatever the static style properties
            /// hold when the type is initialised. Later assignments by the Update methods do not
            /// change this metadata; cell generation reads ElementStyleInt and
            /// EditingElementStyleInt instead.
            /// </summary>
            static InternalComboBoxColumn()
            {
                ElementStyleProperty.OverrideMetadata(typeof(InternalComboBoxColumn), new FrameworkPropertyMetadata(DefaultElementStyle));
                EditingElementStyleProperty.OverrideMetadata(typeof(InternalComboBoxColumn), new FrameworkPropertyMetadata(DefaultEditingElementStyle));
            }

            /// <summary>
            /// Parent is set first because the width binding uses it as its source. With the TwoWay
            /// binding, a width change on either the wrapper or the DataGrid column (for example, a
            /// user resize) shows up on the other.
            /// </summary>
            internal InternalComboBoxColumn(IUITableColumn parent)
            {
                Parent = parent;
                UpdateDefaultStyle();
                UpdateDefaultEditingStyle();
                BindingOperations.SetBinding(this, DataGridColumn.WidthProperty, new Binding
                {
                    Source = Parent,
                    Path = new PropertyPath(UITableColumn.WidthProperty),
                    Mode = BindingMode.TwoWay,
                });
            }

            protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
            {
                return GetElement(cell, ElementStyleInt);
            }

            protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
            {
                return GetEditingElement(cell, EditingElementStyleInt);
            }

            /// <summary>
            /// Builds a fresh UIComboBox on every call; unlike GetEditingElement, it performs no
            /// check on the style's target type.
            /// </summary>
            protected virtual FrameworkElement GetElement(DataGridCell cell, Style style)
            {
                var element = new UIComboBox
                {
                    Style = style
                };

                // Ties the Foreground to the cell's Foreground, so colour changes the DataGrid
                // applies to the cell also reach the combo box.
                BindingOperations.SetBinding(element, TextBlock.ForegroundProperty, new Binding
                {
                    Source = cell,
                    Path = new PropertyPath(Control.ForegroundProperty),
                });

                // Each binding is applied only when it is set, so the combo box keeps its own
                // defaults for the others. SelectedItem and SelectedValue can both be bound at the
                // same time.
                if (SelectedItemBinding != null)
                {
                    BindingOperations.SetBinding(element, Selector.SelectedItemProperty, SelectedItemBinding);
                }

                if (SelectedValueBinding != null)
                {
                    BindingOperations.SetBinding(element, Selector.SelectedValueProperty, SelectedValueBinding);
                }

                if (TextBinding != null)
                {
                    BindingOperations.SetBinding(element, ComboBox.TextProperty, TextBinding);
                }

                BindItemsSource(element);
                // DataGridComboBoxColumn registers these path properties as added owners of the
                // ComboBox's own path properties, so this call sets the element's paths.
                element.SetValue(DataGridComboBoxColumn.SelectedValuePathProperty, SelectedValuePath);
                element.SetValue(DataGridComboBoxColumn.DisplayMemberPathProperty, DisplayMemberPath);
                element.Margin = new Thickness(0);

                return element;
            }

            /// <summary>
            /// Validates its input first: a null cell, a null style, or a style whose TargetType is
            /// neither UIComboBox nor a subclass of it throws NotSupportedException. For example,
            /// an EditingElementStyle targeted at TextBox fails on the first edit. If the cell
            /// already holds a UIComboBox, that element is reused and its bindings are replaced.
            /// </summary>
            protected virtual FrameworkElement GetEditingElement(DataGridCell cell, Style style)
            {
                if (cell == null || style == null || !typeof(UIComboBox).IsAssignableFrom(style.TargetType))
                {
                    throw new NotSupportedException("Not supported style type");
                }

                // Take existing or create standard
                var element = cell.Content as UIComboBox ?? new UIComboBox();

                if (SelectedItemBinding != null)
                {
                    BindingOperations.SetBinding(element, Selector.SelectedItemProperty, SelectedItemBinding);
                }

                if (SelectedValueBinding != null)
                {
                    BindingOperations.SetBinding(element, Selector.SelectedValueProperty, SelectedValueBinding);
                }

                if (TextBinding != null)
                {
                    BindingOperations.SetBinding(element, ComboBox.TextProperty, TextBinding);
                }

                BindItemsSource(element);
                // The style is assigned after the bindings, replacing any style the reused display
                // element carried.
                element.Style = style;
                BindingOperations.SetBinding(element, TextBlock.ForegroundProperty, new Binding
                {
                    Source = cell,
                    Path = new PropertyPath(Control.ForegroundProperty),
                });
                element.Margin = new Thickness(0);
                element.SetValue(DataGridComboBoxColumn.SelectedValuePathProperty, SelectedValuePath);
                element.SetValue(DataGridComboBoxColumn.DisplayMemberPathProperty, DisplayMemberPath);

                return element;
            }

            /// <summary>
            /// Reads the binding that UITableComboBoxColumn.ItemsSource stored on this column and
            /// applies that same BindingBase to the target, which gets its own binding expression.
            /// If no binding is stored, the target's items are left untouched.
            /// </summary>
            private void BindItemsSource(DependencyObject target)
            {
                var binding = BindingOperations.GetBinding(this, DataGridComboBoxColumn.ItemsSourceProperty);

                if (binding != null)
                {
                    BindingOperations.SetBinding(target, ItemsControl.ItemsSourceProperty, binding);
                }
            }

            /// <summary>
            /// Creates a style for UIComboBox based on the application resource found under the
            /// enclosing class's ElementStyleKey. If nothing is found, or the resource is not a
            /// Style, BasedOn stays null. Application.Current must be non-null here. Sealing makes
            /// the shared instance read-only before any cell uses it.
            /// </summary>
            private static void UpdateDefaultStyle()
            {
                var style = new Style(typeof(UIComboBox), Application.Current.TryFindResource(ElementStyleKey) as Style);
                ApplyAutomationId(ref style);
                DefaultElementStyle = style;
                DefaultElementStyle.Seal();
            }

            /// <summary>
            /// Does the same as UpdateDefaultStyle, but uses EditingElementStyleKey and the
            /// DefaultEditingElementStyle slot.
            /// </summary>
            private static void UpdateDefaultEditingStyle()
            {
                var style = new Style(typeof(UIComboBox), Application.Current.TryFindResource(EditingElementStyleKey) as Style);
                ApplyAutomationId(ref style);
                DefaultEditingElementStyle = style;
                DefaultEditingElementStyle.Seal();
            }
        }
    }
}
