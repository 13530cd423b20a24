namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    #region Using Directives

    using Helpers;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using Zenlelio.WELVIREL.UI.Enumerations;
    using Zenlelio.WELVIREL.UI.Windows.Enumerations;

    #endregion Using Directives

    /// <summary>
    /// Binding ValueStringFormat is supported.
    /// But the value should be displays as a float point number with N decimals
    /// i.e. value = 0.1, N = 2 then it will display as 0.10
    /// ValueStringFormat = F0 won't work. It will display as 0 instead of 0.10
    /// </summary>
    public class UITableSpinColumn : UITableNumericColumn
    {
        #region Properties

        /// <summary>
        /// Gets or sets value from the <see cref="UIRange.SmallChangeProperty"/> property.
        /// </summary>
        public BindingBase SmallChange { get; set; }

        /// <summary>
        /// Gets or sets value from the <see cref="UIRange.LargeChangeProperty"/> property.
        /// </summary>
        public BindingBase LargeChange { get; set; }

        #endregion Properties

        #region StaticProperties

        /// <summary>
        /// Gets the default element style.
        /// </summary>
        public static Style DefaultElementStyle
        {
            // Refers to the spin column's own default, which is kept apart from
            // UITableNumericColumn.DefaultElementStyle.
            get { return InternalSpinColumn.DefaultElementStyle; }
        }

        /// <summary>
        /// Gets the default editing element style.
        /// </summary>
        public static Style DefaultElementEditingStyle
        {
            get { return InternalSpinColumn.DefaultEditingElementStyle; }
        }

        /// <summary>
        /// Gets the element style resource key to locate the default element style.
        /// </summary>
        public static ComponentResourceKey ElementStyleKey
        {
            // A separate key from the numeric column, so spin cells can be themed on their own.
            get { return new ComponentResourceKey(typeof(UITableSpinColumn), @"UITableSpinColumnElementStyle"); }
        }

        /// <summary>
        /// Gets the editing element style resource key to locate the default
        /// editing element style.
        /// </summary>
        public static ComponentResourceKey EditingElementStyleKey
        {
            get { return new ComponentResourceKey(typeof(UITableSpinColumn), @"UITableSpinColumnEditingElementStyle"); }
        }

        #endregion StaticProperties

        #region InternalColumn

        /// <summary>
        /// Gets the internal <see cref="System.Windows.Controls.DataGrid"/> column
        /// that provides the implementation to represent the
        /// <see cref="UINumericBox"/>.
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            get
            {
                // Cached like the numeric column, but the internal type builds UISpinBox elements.
                return _InternalColumn ?? (_InternalColumn = new InternalSpinColumn(this));
            }
        }

        #endregion InternalColumn

        #region Nested Types

        /// <summary>
        /// Internally represents the spin column.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal class InternalSpinColumn : InternalNumericColumn
        {
            #region StaticCtor

            /// <summary>
            /// Initializes static members of the <see cref="InternalSpinColumn"/> class.
            /// </summary>
            static InternalSpinColumn()
            {
                // Overrides metadata for this type only, leaving the numeric column's metadata
                // alone. The value used is the spin default as it stands when the static
                // constructor runs.
                DataGridBoundColumn.ElementStyleProperty.OverrideMetadata(typeof(InternalSpinColumn),
                    new FrameworkPropertyMetadata(DefaultElementStyle));

                DataGridBoundColumn.EditingElementStyleProperty.OverrideMetadata(typeof(InternalSpinColumn),
                    new FrameworkPropertyMetadata(DefaultEditingElementStyle));
            }

            #endregion StaticCtor

            #region Ctor

            /// <summary>
            /// Initializes a new instance of the <see cref="InternalSpinColumn"/> class.
            /// </summary>
            /// <param name="parent">The public <see cref="IUITableColumn"/> instance that represents the parent column of this implementation.</param>
            internal InternalSpinColumn(IUITableColumn parent)
                : base(parent, false)
            {
                // Update styles.
                UpdateDefaultStyle();
                // The base receives false so the numeric defaults are not rebuilt. These private
                // static calls resolve to this class's methods, so only the spin defaults are
                // refreshed, on every construction.
                UpdateDefaultEditingStyle();
            }

            #endregion Ctor

            #region Methods

            /// <summary>
            /// When overridden in a derived class, returns a
            /// <see cref="System.Windows.FrameworkElement" /> that is bound to the column's
            /// value property.
            /// </summary>
            /// <param name="cell">The cell to generate the element in.</param>
            /// <param name="dataItem">The data record to display in the cell.</param>
            /// <returns>
            /// A <see cref="System.Windows.FrameworkElement" /> that is bound to the column's
            /// value property is generated if successful; otherwise, <b>null</b> is
            /// returned.
            /// </returns>
            protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
            {
                return GetElement(cell, ElementStyleInt);
            }

            /// <summary>
            /// When overridden in a derived class, returns a
            /// <see cref="System.Windows.FrameworkElement" /> that is bound to the column's
            /// value property and can be edited
            /// </summary>
            /// <param name="cell">The cell to generate the element in.</param>
            /// <param name="dataItem">The data record to display in the cell.</param>
            /// <returns>
            /// A <see cref="System.Windows.FrameworkElement" /> that is bound to the column's
            /// value property and can be edited is generated if successful; otherwise,
            /// <b>null</b> is returned.
            /// </returns>
            protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
            {
                var editingElement = GetElement(cell, EditingElementStyleInt);
                editingElement.LostFocus += EditingElementOnLostFocus;
                return editingElement;
            }

            /// <summary>
            /// Prepares the cell for edit.
            /// </summary>
            /// <param name="editingElement">The editing element.</param>
            /// <param name="editingEventArgs">The editing event arguments.</param>
            /// <returns>
            /// An object.
            /// </returns>
            protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
            {
                // Only a UISpinBox editing element is focused and given the restore handler.
                var editingControl = editingElement as UISpinBox;

                if (editingControl != null)
                {
                    editingControl.Focus();

                    if (!editingControl.IsTextBlockImitation)
                    {
                        editingControl.LostFocus += EditingElementOnLostFocus;
                    }
                }

                // Null, as in the numeric column; a cancelled edit is restored from
                // CurrentEditCellValue.
                return null;
            }

            /// <summary>
            /// Gets the element for the cell given the style to apply.
            /// </summary>
            /// <param name="cell">The cell to generate the element in.</param>
            /// <param name="style">The style to apply on the element.</param>
            /// <returns>A <see cref="FrameworkElement" />.</returns>
            protected override FrameworkElement GetElement(DataGridCell cell, Style style)
            {
                // Requires a style whose TargetType is UISpinBox or a type derived from it;
                // otherwise the exception below is thrown.
                if ((cell != null) &&
                    (style != null) &&
                    typeof(UISpinBox).IsAssignableFrom(style.TargetType))
                {
                    var element = (cell.Content as UISpinBox) ?? new UISpinBox();
                    var tableColumn = Parent as UITableSpinColumn;
                    element.Style = style;
                    UISettings.SetLayoutArea(element, UISettings.GetLayoutArea(cell).SetFlags(EUILayoutAreaType.UITableContent));
                    // Captured before Value is rebound at the end of the block, so this is the
                    // value from before this call.
                    this.CurrentEditCellValue = element.Value;
                    this.CurrentEditingViewModelRef = new System.WeakReference(element.DataContext);

                    if (tableColumn != null)
                    {
                        // Since style doesn't support specifying template bindings, we need to apply the bindings through code.
                        tableColumn.ApplyBinding(element, UINumericBox.PrecisionProperty, tableColumn.Precision);
                        tableColumn.ApplyBinding(element, UINumericBox.RightLabelProperty, tableColumn.RightLabel);
                        tableColumn.ApplyBinding(element, UINumericBox.RightLabelPaddingProperty, tableColumn.RightLabelPadding);
                        tableColumn.ApplyBinding(element, UINumericBox.IsSignAlwaysVisibleProperty, tableColumn.IsSignAlwaysVisible);
                        tableColumn.ApplyBinding(element, UINumericBox.IsEmptyAllowedProperty, tableColumn.IsEmptyAllowed);
                        tableColumn.ApplyBinding(element, UINumericBox.EmptyLabelProperty, tableColumn.EmptyLabel);
                        // Only the spin column binds IsReadOnly, and it uses the column's
                        // IsCellReadOnly.
                        tableColumn.ApplyBinding(element, UINumericBox.IsReadOnlyProperty, tableColumn.IsCellReadOnly);
                        tableColumn.ApplyBinding(element, UIRange.MinimumProperty, tableColumn.Minimum);
                        tableColumn.ApplyBinding(element, UIRange.MaximumProperty, tableColumn.Maximum);
                        tableColumn.ApplyBinding(element, UINumericBox.IsPeriodicProperty, tableColumn.IsPeriodic);
                        // Step sizes exist only on the spin column; the numeric column leaves them
                        // at the box's own values.
                        tableColumn.ApplyBinding(element, UIRange.SmallChangeProperty, tableColumn.SmallChange);
                        tableColumn.ApplyBinding(element, UIRange.LargeChangeProperty, tableColumn.LargeChange);
                        tableColumn.ApplyBinding(element, UINumericBox.ValueStringFormatProperty, tableColumn.ValueStringFormat);
                        tableColumn.ApplyBinding(element, UINumericBox.CaretBrushProperty, tableColumn.CaretBrush);

                        tableColumn.ApplyBinding(element, UIRange.ValueProperty);
                    }

                    // A preview event tunnels from the box down to its buttons, so this handler
                    // sees the click before the repeat buttons do.
                    element.PreviewMouseLeftButtonDown += SpinBoxPreviewMouseLeftButtonDown;

                    if (ApplicationResources.Instance.ActiveThemeType == EUITheme.ZENLELIO)
                    {
                        // Under the theme type tested above, spin cells get zero margin whether or
                        // not the column is hierarchical.
                        element.Margin = new Thickness(0, 0, 0, 0);
                    }

                    return element;
                }

                throw new Exception("Not supported style type");
            }

            /// <summary>
            /// Updates the default style.
            /// </summary>
            private static void UpdateDefaultStyle()
            {
                // BasedOn the application resource.
                var style = new Style(typeof(UISpinBox), Application.Current.TryFindResource(ElementStyleKey) as Style);

                UITableColumn.ApplyAutomationId(ref style);

                DefaultElementStyle = style;
                DefaultElementStyle.Seal();
            }

            /// <summary>
            /// Updates the default editing style.
            /// </summary>
            private static void UpdateDefaultEditingStyle()
            {
                // BasedOn the application resource.
                var style = new Style(typeof(UISpinBox), Application.Current.TryFindResource(EditingElementStyleKey) as Style);

                UITableColumn.ApplyAutomationId(ref style);

                DefaultEditingElementStyle = style;
                DefaultEditingElementStyle.Seal();
            }

            /// <summary>
            /// Hit-tests the click against the increase part and then the decrease part, runs the
            /// matching button's command itself, and marks the click handled. The decrease part is
            /// checked only when the increase part exists and was missed.
            /// </summary>
            private void SpinBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                if (sender is UISpinBox spinbox)
                {
                    RepeatButton button = null;
                    if (spinbox.FindVisualChild("PART_IncreaseButton") is RepeatButton inc)
                    {
                        var position = e.MouseDevice.GetPosition(inc);

                        // Bounds are half-open: for a 16-wide button, X = 0 counts as inside and X
                        // = 16 as outside. Comparisons go through DoubleFloatHelpers.Compare
                        // rather than plain operators.
                        if ((DoubleFloatHelpers.Compare(position.X, 0) >= 0)
                            && (DoubleFloatHelpers.Compare(position.Y, 0) >= 0)
                            && (DoubleFloatHelpers.Compare(position.X, inc.ActualWidth) < 0)
                            && (DoubleFloatHelpers.Compare(position.Y, inc.ActualHeight) < 0))
                        {
                            button = inc;
                        }
                        else if (spinbox.FindVisualChild("PART_DecreaseButton") is RepeatButton dec)
                        {
                            position = e.MouseDevice.GetPosition(dec);

                            if ((DoubleFloatHelpers.Compare(position.X, 0) >= 0)
                                && (DoubleFloatHelpers.Compare(position.Y, 0) >= 0)
                                && (DoubleFloatHelpers.Compare(position.X, dec.ActualWidth) < 0)
                                && (DoubleFloatHelpers.Compare(position.Y, dec.ActualHeight) < 0))
                            {
                                button = dec;
                            }
                        }
                    }
                    if (button != null)
                    {
                        // Delta is 0 only when Shift alone is held. Shift with Ctrl gives 1,
                        // because the whole modifier set is compared.
                        var delta = (Keyboard.Modifiers != ModifierKeys.Shift) ? 1 : 0;
                        // The command receives an object array holding the spin box and the delta,
                        // so it must accept that shape.
                        button.Command.Execute(new object[] { sender, delta });
                        // Handling the preview event also stops the bubbling MouseLeftButtonDown,
                        // so the button does not act on the same click a second time.
                        e.Handled = true;
                    }
                }
            }

            #endregion Methods

            #region DefaultElementStyle

            /// <summary>
            /// Gets the default element style.
            /// </summary>
            public static Style DefaultElementStyle { get; private set; }

            #endregion DefaultElementStyle

            #region DefaultEditingElementStyle

            /// <summary>
            /// Gets the default editing element style.
            /// </summary>
            public static Style DefaultEditingElementStyle { get; private set; }

            #endregion DefaultEditingElementStyle

            #region Protected

            /// <summary>
            /// Gets the internal element style or the default element style if
            /// no custom style has been set.
            /// </summary>
            protected override Style ElementStyleInt
            {
                get { return base.ElementStyle ?? DefaultElementStyle; }
            }

            /// <summary>
            /// Gets the internal editing element style or the default editing
            /// element style if no custom editing style has been set.
            /// </summary>
            protected override Style EditingElementStyleInt
            {
                get { return base.EditingElementStyle ?? DefaultEditingElementStyle; }
            }

            #endregion Protected
        }

        #endregion Nested Types
    }
}
