/*
 * Supplies a table column whose cells show and edit text through UITextBox controls. The public
 * column creates a nested DataGridTextColumn subclass on first use and keeps that subclass's width
 * in two-way sync with its own Width. It also exposes the subclass's shared default styles and the
 * resource keys those styles are based on. The inner column builds a UITextBox for both display
 * and editing cells and binds Text and EmptyLabel through the parent column. When an edit begins
 * it remembers the cell's text, so that a blur which leaves the box empty can put the previous
 * value back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// A table column that contains a <see cref="UITextBox"/>.
    /// Use this column to bind text values.
    /// </summary>
    public class UITableTextColumn : UITableBoundColumn
    {
        /// <summary>
        /// The default element style.
        /// </summary>
        public static Style DefaultElementStyle
        {
            // Reads the inner column's static, which UpdateDefaultStyle assigns whenever an inner
            // column is constructed with update enabled.
            get { return InternalTextColumn.DefaultElementStyle; }
        }

        /// <summary>
        /// The default editing element style.
        /// </summary>
        public static Style DefaultElementEditingStyle
        {
            get { return InternalTextColumn.DefaultEditingElementStyle; }
        }

        /// <summary>
        /// ComponenteResourceKey that identifies the default element style.
        /// </summary>
        public static ComponentResourceKey ElementStyleKey
        {
            // A new key object is created on every read, but ComponentResourceKey compares by type
            // and resource id, so each of them resolves the same resource.
            get { return new ComponentResourceKey(typeof(UITableTextColumn), "UITableTextColumnElementStyle"); }
        }

        /// <summary>
        /// ComponentResourceKey that identifies the default editing element style.
        /// </summary>
        public static ComponentResourceKey EditingElementStyleKey
        {
            get
            {
                return new ComponentResourceKey(typeof(UITableTextColumn), "UITableTextColumnEditingElementStyle");
            }
        }

        /// <summary>
        /// Gets or sets the binding on the 'EmptyLabel' dependency property.
        /// </summary>
        public BindingBase EmptyLabel { get; set; }

        /// <summary>
        /// Provides access to the internal column.
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            // The inner column is created on first access with this column as its parent, then
            // cached in _InternalColumn so later reads return the same instance.
            get { return _InternalColumn ?? (_InternalColumn = new InternalTextColumn(this)); }
        }

        /// <inheritdoc/>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        internal class InternalTextColumn : DataGridTextColumn, IUITableInternalColumn
        {
            #region Static Ctor

            /// <inheritdoc />
            static InternalTextColumn()
            {
                DataGridBoundColumn.ElementStyleProperty.OverrideMetadata(typeof(InternalTextColumn), new FrameworkPropertyMetadata(DefaultElementStyle));                
                DataGridBoundColumn.EditingElementStyleProperty.OverrideMetadata(typeof(InternalTextColumn),
                    new FrameworkPropertyMetadata(DefaultEditingElementStyle));              
            }

            #endregion

            #region Private Fields & Variables

            private string _CurrentEditCellValue;

            #endregion

            #region Constructors

            /// <summary>
            /// The parent must be a UITableTextColumn at runtime, because GetElement casts Parent
            /// to that type to call ApplyBinding and to read EmptyLabel.
            /// </summary>
            internal InternalTextColumn(IUITableColumn parent, bool update = true)
            {
                Parent = parent;

                if (update)
                {
                    // With update true, every construction rebuilds both shared static styles from
                    // the current application resources, replacing the styles all inner text
                    // columns fall back to.
                    UpdateDefaultStyle();
                    UpdateDefaultEditingStyle();
                }

                // Binds two-way to the parent's Width dependency property, so a resize in the grid
                // writes back to the column, and a Width set on the column resizes the grid
                // column.
                BindingOperations.SetBinding(this, WidthProperty,
                    new Binding() { Source = Parent, Path = new PropertyPath(UITableColumn.WidthProperty), Mode = BindingMode.TwoWay });
            }

            #endregion

            #region Properties

            public IUITableColumn Parent { get; protected set; }

            public static Style DefaultElementStyle { get; protected set; }

            public static Style DefaultEditingElementStyle { get; protected set; }

            public DataTemplate LeftLabelTemplate { get { return Parent.LeftLabelTemplate; } }

            #endregion

            #region Functions

            protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
            {
                // Display cells go through the same UITextBox setup as editing cells and differ
                // only in the style passed.
                return GetElement(cell, ElementStyleInt);
            }

            protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
            {
                FrameworkElement editingElement = GetElement(cell, EditingElementStyleInt);
                // The handler detaches itself in EditingElementOnLostFocus when focus leaves while
                // neither Enter nor Tab is held.
                editingElement.LostFocus += EditingElementOnLostFocus;

                return editingElement;
            }

            protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
            {
                TextBox textBox = editingElement as TextBox;

                if (textBox != null)
                {
                    // Focusing and selecting all means the first keystroke replaces the whole
                    // text.
                    textBox.Focus();
                    textBox.SelectAll();
                    // Kept so that a blur leaving the cell empty can put the text back.
                    _CurrentEditCellValue = textBox.Text;
                }

                return null;
            }

            protected virtual FrameworkElement GetElement(DataGridCell cell, Style style)
            {
                // Example: a null cell, a null style, or a style whose TargetType is plain TextBox
                // all skip this block and reach the exception below.
                if (cell != null && style != null && typeof(UITextBox).IsAssignableFrom(style.TargetType))
                {
                    // Reuses a UITextBox already in the cell. Otherwise, a display TextBlock that
                    // has text seeds _CurrentEditCellValue before a fresh box is created.
                    UITextBox textBox = cell.Content as UITextBox;
                    if (textBox == null)
                    {
                        TextBlock textBlock = cell.Content as TextBlock;
                        if (textBlock != null && !string.IsNullOrEmpty(textBlock.Text))
                        {
                            _CurrentEditCellValue = textBlock.Text;
                        }

                        textBox = new UITextBox();
                    }
                   
                    textBox.IsUpdateValidationOnLoad = false;
                    UISettings.SetInternalVariable(textBox, true);
                    // Adds the UITableContent flag to the layout area read from the cell, keeping
                    // the cell's other flags.
                    UISettings.SetLayoutArea(textBox, LayoutAreaHelpers.SetFlags(UISettings.GetLayoutArea(cell), EUILayoutAreaType.UITableContent));
                    textBox.Style = style;
                    ((UITableTextColumn)Parent).ApplyBinding(textBox, TextBox.TextProperty);
                    ((UITableTextColumn)Parent).ApplyBinding(textBox, UITextBox.EmptyLabelProperty, ((UITableTextColumn)Parent).EmptyLabel);
                    // Under the Classic theme the box gets a zero margin so it fills the cell.
                    if (ApplicationResources.Instance.ActiveThemeType == Zenlelio.WELVIREL.UI.Enumerations.EUITheme.Classic)
                        textBox.Margin = new Thickness(0d, 0d, 0d, 0d);

                    return textBox;
                }

                // Thrown for a null cell, a null style, or a style targeting a type that UITextBox
                // is not assignable to.
                throw new Exception("Not supported style type");
            }

            private static void UpdateDefaultStyle()
            {
                // The new style targets UITextBox and is based on the resource found under the
                // key; if no resource is found, TryFindResource yields null and the style has no
                // base.
                Style style = new Style(typeof(UITextBox), Application.Current.TryFindResource(ElementStyleKey) as Style);
                UITableColumn.ApplyAutomationId(ref style);

                DefaultElementStyle = style;
                // Sealing makes the shared instance read-only once it is handed to many cells.
                DefaultElementStyle.Seal();
            }

            private static void UpdateDefaultEditingStyle()
            {
                Style style = new Style(typeof(UITextBox), Application.Current.TryFindResource(EditingElementStyleKey) as Style);
                UITableColumn.ApplyAutomationId(ref style);

                DefaultEditingElementStyle = style;
                DefaultEditingElementStyle.Seal();
            }

            /// <summary>
            /// A blur while Enter or Tab is held counts as a deliberate commit, so no restore
            /// happens and the handler stays attached.
            /// </summary>
            private void EditingElementOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
            {
                TextBox textBox = sender as TextBox;
                TextBlock textBlock = sender as TextBlock;

                if (textBox != null && !Keyboard.IsKeyDown(Key.Enter)
                    && !Keyboard.IsKeyDown(Key.Tab))
                {
                    // Example: the cell held "Alpha", the user clears it and clicks elsewhere;
                    // Text is empty and the stored value is "Alpha", so "Alpha" is written back.
                    if (string.IsNullOrEmpty(textBox.Text) && !string.IsNullOrEmpty(_CurrentEditCellValue))
                    {
                        textBox.SetValue(TextBox.TextProperty, _CurrentEditCellValue);
                    }

                    // Detaches here so a later blur of the same box does not restore again.
                    textBox.LostFocus -= EditingElementOnLostFocus;
                }
                else if (textBlock != null && !Keyboard.IsKeyDown(Key.Enter)
                    && !Keyboard.IsKeyDown(Key.Tab))
                {
                    if (string.IsNullOrEmpty(textBlock.Text) && !string.IsNullOrEmpty(_CurrentEditCellValue))
                    {
                        textBlock.SetValue(TextBox.TextProperty, _CurrentEditCellValue);
                    }

                    textBlock.LostFocus -= EditingElementOnLostFocus;
                }

                // Cleared on every blur, so the next PrepareCellForEdit or GetElement captures a
                // fresh value.
                _CurrentEditCellValue = null;
            }

            #endregion

            #region Properties

            protected virtual Style ElementStyleInt
            {
                // An ElementStyle set explicitly wins; otherwise the shared default built by
                // UpdateDefaultStyle is used.
                get { return ElementStyle ?? DefaultElementStyle; }
            }

            protected virtual Style EditingElementStyleInt
            {
                get { return EditingElementStyle ?? DefaultEditingElementStyle; }
            }

            #endregion
        }
    }
}
