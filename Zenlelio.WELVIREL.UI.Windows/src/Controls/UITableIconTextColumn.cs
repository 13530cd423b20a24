/*
 * Provides a text column whose cells also carry an icon: the Icon binding is applied to every
 * generated text element through UISettings.InternalVariableProperty. InternalIconTextColumn
 * reuses the text column's element building but supplies its own shared default styles. These
 * target UITextBox and are based on the application resources found under this class's keys.
 * During an edit, the cell text at the start is remembered. If focus then leaves with the text
 * emptied and neither Return nor Tab held, the remembered text is put back.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UITableIconTextColumn : UITableTextColumn
    {
        /// <summary>
        /// GetElement reads this each time it builds an element, so changing it affects only cells
        /// generated afterwards.
        /// </summary>
        public BindingBase Icon { get; set; }

        /// <summary>
        /// Null until an internal column has been constructed with update set to true, because only
        /// UpdateDefaultStyle assigns the underlying property.
        /// </summary>
        public static Style DefaultElementStyle
        {
            get
            {
                return InternalIconTextColumn.DefaultElementStyle;
            }
        }

        public static Style DefaultElementEditingStyle
        {
            get
            {
                return InternalIconTextColumn.DefaultEditingElementStyle;
            }
        }

        /// <summary>
        /// The key is registered under UITableIconTextColumn, so a resource with this name declared
        /// for UITableTextColumn does not match it.
        /// </summary>
        public static ComponentResourceKey ElementStyleKey
        {
            get { return new ComponentResourceKey(typeof(UITableIconTextColumn), "UITableIconTextColumnElementStyle"); }
        }

        public static ComponentResourceKey EditingElementStyleKey
        {
            get { return new ComponentResourceKey(typeof(UITableIconTextColumn), "UITableIconTextColumnEditingElementStyle"); }
        }

        /// <summary>
        /// Passes update as true, so constructing each wrapper's internal column rebuilds the
        /// shared icon-text default styles.
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            get
            {
                return _InternalColumn ?? (_InternalColumn = new InternalIconTextColumn(this, true));
            }
        }
    }

    public partial class UITableIconTextColumn
    {
        /// <summary>
        ///     Internal column class. DataGridBoundColumn is an abastract base class to derive bound Physical Columns from. 
        ///     s. https://referencesource.microsoft.com/PresentationFramework/a/5377cb83e20a51a0/DataGridTextColumn.cs.html#e9b145288232ad7b
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        internal class InternalIconTextColumn : UITableTextColumn.InternalTextColumn
        {
            /// <summary>
            /// The cell text when the current edit began. PrepareCellForEdit sets it, and every
            /// LostFocus call clears it.
            /// </summary>
            private string _CurrentEditCellValue;

            public static Style DefaultElementStyle { get; protected set; }

            public static Style DefaultEditingElementStyle { get; protected set; }

            /// <summary>
            /// The display style fallback is the icon-text DefaultElementStyle rather than the
            /// plain text column's default.
            /// </summary>
            protected override Style ElementStyleInt
            {
                get
                {
                    return ElementStyle ?? DefaultElementStyle;
                }
            }

            protected override Style EditingElementStyleInt
            {
                get
                {
                    return EditingElementStyle ?? DefaultEditingElementStyle;
                }
            }

            /// <summary>
            /// Overrides the metadata defaults with whatever the static styles hold at type
            /// initialisation; the Update methods change only the static properties afterwards.
            /// </summary>
            static InternalIconTextColumn()
            {
                ElementStyleProperty.OverrideMetadata(typeof(InternalIconTextColumn), new FrameworkPropertyMetadata(DefaultElementStyle));
                EditingElementStyleProperty.OverrideMetadata(typeof(InternalIconTextColumn), new FrameworkPropertyMetadata(DefaultEditingElementStyle));
            }

            /// <summary>
            /// Passes false to the base and then does its own setup: it assigns Parent, rebuilds
            /// both default styles only when update is true, and binds the width TwoWay to the
            /// parent's UITableColumn.WidthProperty.
            /// </summary>
            internal InternalIconTextColumn(IUITableColumn parent, bool update = true) :
                base(parent, false) // Inhibit default behaviour
            {
                Parent = parent;
                if (update)
                {
                    UpdateDefaultStyle();
                    UpdateDefaultEditingStyle();
                }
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

            /// <summary>
            /// Builds the editor with the same method as display cells, but with the editing style.
            /// It also hooks LostFocus so that an emptied edit can be undone.
            /// </summary>
            protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
            {
                var element = GetElement(cell, EditingElementStyleInt);
                element.LostFocus += EditingElementOnLostFocus;
                return element;
            }

            /// <summary>
            /// Returns the base's unedited value, so the DataGrid's cancel handling works as it
            /// does in the base. It separately records the editor's text for the LostFocus handler;
            /// for an element that is neither a TextBox nor a TextBlock, the recorded value is
            /// null.
            /// </summary>
            protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
            {
                var uneditedValue = base.PrepareCellForEdit(editingElement, editingEventArgs);
                _CurrentEditCellValue = (editingElement as TextBox)?.Text ?? (editingElement as TextBlock)?.Text;
                return uneditedValue;
            }

            /// <summary>
            /// Parent must be a UITableIconTextColumn, which the hierarchical variant also
            /// satisfies. The icon binding goes on the element built by the base text column.
            /// </summary>
            protected override FrameworkElement GetElement(DataGridCell cell, Style style)
            {
                var element = base.GetElement(cell, style);
                ((UITableIconTextColumn)Parent).ApplyBinding(element, UISettings.InternalVariableProperty, ((UITableIconTextColumn)Parent).Icon);
                return element;
            }

            /// <summary>
            /// Example: a cell showing Alpha is cleared, and the user clicks elsewhere without
            /// Return or Tab held. The text box gets Alpha back and the handler detaches. If Return
            /// or Tab is held, the empty text stays and the handler stays attached. The remembered
            /// value is cleared in every case, so a later LostFocus on the same element restores
            /// nothing.
            /// </summary>
            private void EditingElementOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
            {
                if ((sender is TextBox textBox) && !Keyboard.IsKeyDown(Key.Return) && !Keyboard.IsKeyDown(Key.Tab))
                {
                    if (string.IsNullOrEmpty(textBox.Text) && !string.IsNullOrEmpty(_CurrentEditCellValue))
                    {
                        textBox.SetValue(TextBox.TextProperty, _CurrentEditCellValue);
                    }
                    textBox.LostFocus -= EditingElementOnLostFocus;
                }
                else if ((sender is TextBlock textBlock) && !Keyboard.IsKeyDown(Key.Return) && !Keyboard.IsKeyDown(Key.Tab))
                {
                    // The TextBlock branch follows the same rule as the text box branch: it
                    // restores the value only when the current text is empty and a non-empty value
                    // was recorded.
                    if (string.IsNullOrEmpty(textBlock.Text) && !string.IsNullOrEmpty(_CurrentEditCellValue))
                    {
                        textBlock.SetValue(TextBox.TextProperty, _CurrentEditCellValue);
                    }
                    textBlock.LostFocus -= EditingElementOnLostFocus;
                }
                _CurrentEditCellValue = null;
            }

            /// <summary>
            /// Follows the same pattern as the combo box column, except that the style targets
            /// UITextBox. Assigning through the protected setter replaces the value shared by all
            /// instances, and sealing keeps that shared style from being modified.
            /// </summary>
            private static void UpdateDefaultStyle()
            {
                var style = new Style(typeof(UITextBox), Application.Current.TryFindResource(ElementStyleKey) as Style);
                ApplyAutomationId(ref style);
                DefaultElementStyle = style;
                DefaultElementStyle.Seal();
            }

            /// <summary>
            /// Matches UpdateDefaultStyle, but uses EditingElementStyleKey and fills
            /// DefaultEditingElementStyle, which EditingElementStyleInt falls back to.
            /// </summary>
            private static void UpdateDefaultEditingStyle()
            {
                var style = new Style(typeof(UITextBox), Application.Current.TryFindResource(EditingElementStyleKey) as Style);
                ApplyAutomationId(ref style);
                DefaultEditingElementStyle = style;
                DefaultEditingElementStyle.Seal();
            }

        }
    }
}
