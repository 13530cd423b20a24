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
    public class UITableNumericColumn : UITableTextColumn
    {
        #region Properties

        /// <summary>
        /// Gets or sets the smallest possible value for the
        /// <see cref="UINumericBox.Value"/> property.
        /// </summary>
        public BindingBase Minimum { get; set; }

        /// <summary>
        /// Gets or sets the largest possible value for the
        /// <see cref="UINumericBox.Value"/> property.
        /// </summary>
        public BindingBase Maximum { get; set; }

        /// <summary>
        /// Gets or sets the precision of a numeric value. Precision
        /// specifies how many decimal places of the value will be
        /// displayed.
        /// </summary>
        public BindingBase Precision { get; set; }

        /// <summary>
        /// Gets or sets value from the IsPeriodic property.
        /// </summary>
        public BindingBase IsPeriodic { get; set; }

        /// <summary>
        /// Gets or sets the right side label of the value as a string.
        /// </summary>
        public BindingBase RightLabel { get; set; }

        /// <summary>
        /// Gets or sets the padding of the right label.
        /// </summary>
        public BindingBase RightLabelPadding { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="UINumericBox.IsSignAlwaysVisibleProperty"/> property.
        /// </summary>
        public BindingBase IsSignAlwaysVisible { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="UINumericBox.IsEmptyAllowedProperty"/> property.
        /// </summary>
        public BindingBase IsEmptyAllowed { get; set; }

        /// <summary>
        /// Gets or sets a brush that specifies the foreground color of a <see cref="UICaret"/> instance.
        /// </summary>
        public BindingBase CaretBrush { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="string"/> instance that specifies the format on how to display the value.
        /// </summary>
        public BindingBase ValueStringFormat { get; set; }

        #endregion Properties

        #region StaticProperties

        /// <summary>
        /// Gets the default element style.
        /// </summary>
        public static Style DefaultElementStyle
        {
            // Forwards to the internal column's static style. That style stays null until an
            // internal numeric column has been built with update left true.
            get { return InternalNumericColumn.DefaultElementStyle; }
        }

        /// <summary>
        /// Gets the default editing element style.
        /// </summary>
        public static Style DefaultElementEditingStyle
        {
            get { return InternalNumericColumn.DefaultEditingElementStyle; }
        }

        /// <summary>
        /// Gets the element style resource key to locate the default element style.
        /// </summary>
        public static ComponentResourceKey ElementStyleKey
        {
            // A new key is created on every read. ComponentResourceKey compares by type and id, so
            // each instance finds the same resource.
            get { return new ComponentResourceKey(typeof(UITableNumericColumn), @"UITableNumericColumnElementStyle"); }
        }

        /// <summary>
        /// Gets the editing element style resource key to locate the default
        /// editing element style.
        /// </summary>
        public static ComponentResourceKey EditingElementStyleKey
        {
            get { return new ComponentResourceKey(typeof(UITableNumericColumn), @"UITableNumericColumnEditingElementStyle"); }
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
                // The internal column is created on first access and cached, so later reads return
                // the same instance, with its width binding and edit state.
                return _InternalColumn ?? (_InternalColumn = new InternalNumericColumn(this));
            }
        }

        #endregion InternalColumn

        #region Nested Types

        /// <summary>
        /// Internally represents the numeric column.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal class InternalNumericColumn : InternalTextColumn
        {
            #region StaticCtor

            /// <summary>
            /// Initializes static members of the <see cref="InternalNumericColumn"/> class.
            /// </summary>
            static InternalNumericColumn()
            {
                // At this point no instance constructor has run yet, so the metadata default is
                // whatever DefaultElementStyle holds now. ElementStyleInt falls back to the
                // current default when the styles are used.
                DataGridBoundColumn.ElementStyleProperty.OverrideMetadata(typeof(InternalNumericColumn),
                    new FrameworkPropertyMetadata(DefaultElementStyle));

                DataGridBoundColumn.EditingElementStyleProperty.OverrideMetadata(typeof(InternalNumericColumn),
                    new FrameworkPropertyMetadata(DefaultEditingElementStyle));
            }

            #endregion StaticCtor

            #region Ctor

            /// <summary>
            /// Initializes a new instance of the <see cref="InternalNumericColumn"/> class.
            /// </summary>
            /// <param name="parent">The public <see cref="IUITableColumn"/> instance that represents the parent column of this implementation.</param>
            /// <param name="update">If <b>true</b>, to update the default styles.</param>
            internal InternalNumericColumn(IUITableColumn parent, bool update = true)
                : base(parent, false)
            {
                // The base receives false so it builds no styles of its own. Derived columns pass
                // false here too and build their own defaults instead of the numeric ones.
                if (update)
                {
                    // Every construction rebuilds and re-seals the shared static defaults from the
                    // current application resources. All numeric columns therefore use the styles
                    // from the most recent construction.
                    UpdateDefaultStyle();
                    UpdateDefaultEditingStyle();
                }

                // Get the correct size from parent
                var binding = new Binding()
                {
                    Source = Parent,
                    Path = new PropertyPath(UITableColumn.WidthProperty),
                    Mode = BindingMode.TwoWay
                };

                // Two-way, so a resize in the grid is written back to the public column and a
                // width set on the public column reaches the grid.
                BindingOperations.SetBinding(this, WidthProperty, binding);
            }

            #endregion Ctor

            #region Protected

            /// <summary>
            /// Gets or sets the value of the cell when the element was generated.
            /// </summary>
            protected double CurrentEditCellValue { get; set; } = double.NaN;

            #endregion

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
                // The element is built from the custom style if one is set, otherwise from the
                // default style.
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
                // GetElement throws rather than returning null, so the handler can be attached
                // without a null check.
                var editingElement = GetElement(cell, EditingElementStyleInt);
                // On focus loss this restores the captured value, but only when Escape is held
                // down.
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
                // An editing element that is not a UINumericBox gets neither focus nor the restore
                // handler.
                var editingControl = editingElement as UINumericBox;

                if (editingControl != null)
                {
                    // Moves keyboard focus into the box so typing edits the value at once.
                    editingControl.Focus();

                    if (!editingControl.IsTextBlockImitation)
                    {
                        editingControl.LostFocus += EditingElementOnLostFocus;
                    }
                }

                // DataGrid hands this value to CancelCellEdit. Null means nothing is kept there;
                // cancelling relies on CurrentEditCellValue instead.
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
                // Requires a non-null cell and a style whose TargetType is UINumericBox or a type
                // derived from it. Anything else ends in the exception below.
                if ((cell != null) &&
                    (style != null) &&
                    typeof(UINumericBox).IsAssignableFrom(style.TargetType))
                {
                    // An existing box in the cell is reused, so moving between display and editing
                    // keeps one control and resets its style and bindings.
                    var element = (cell.Content as UINumericBox) ?? new UINumericBox();
                    var tableColumn = Parent as UITableNumericColumn;
                    element.Style = style;
                    UISettings.SetLayoutArea(element, UISettings.GetLayoutArea(cell).SetFlags(EUILayoutAreaType.UITableContent));
                    // This is read before Value is rebound below, so it holds the value from
                    // before this call. For a new box it is the box's default. It is overwritten
                    // on every call, for display and editing elements alike.
                    this.CurrentEditCellValue = element.Value;
                    // A weak reference, so the long-lived column does not keep a row's data
                    // context alive. The restore also uses it to confirm that focus is still on
                    // the same row.
                    this.CurrentEditingViewModelRef = new System.WeakReference(element.DataContext);

                    // When the parent is not a UITableNumericColumn, none of these bindings are
                    // applied, and neither is the Value binding.
                    if (tableColumn != null)
                    {
                        // Since style doesn't support specifying template bindings, we need to apply the bindings through code.
                        tableColumn.ApplyBinding(element, UIRange.MinimumProperty, tableColumn.Minimum);
                        tableColumn.ApplyBinding(element, UIRange.MaximumProperty, tableColumn.Maximum);
                        tableColumn.ApplyBinding(element, UINumericBox.PrecisionProperty, tableColumn.Precision);
                        tableColumn.ApplyBinding(element, UINumericBox.IsPeriodicProperty, tableColumn.IsPeriodic);
                        tableColumn.ApplyBinding(element, UINumericBox.RightLabelProperty, tableColumn.RightLabel);
                        tableColumn.ApplyBinding(element, UINumericBox.RightLabelPaddingProperty, tableColumn.RightLabelPadding);
                        tableColumn.ApplyBinding(element, UINumericBox.IsSignAlwaysVisibleProperty, tableColumn.IsSignAlwaysVisible);
                        tableColumn.ApplyBinding(element, UINumericBox.IsEmptyAllowedProperty, tableColumn.IsEmptyAllowed);
                        tableColumn.ApplyBinding(element, UINumericBox.EmptyLabelProperty, tableColumn.EmptyLabel);
                        tableColumn.ApplyBinding(element, UINumericBox.CaretBrushProperty, tableColumn.CaretBrush);
                        tableColumn.ApplyBinding(element, UINumericBox.ValueStringFormatProperty, tableColumn.ValueStringFormat);

                        // Value is bound last, after the range, precision, label and format
                        // bindings, and after the previous value was captured.
                        tableColumn.ApplyBinding(element, UIRange.ValueProperty);
                    }

                    if (ApplicationResources.Instance.ActiveThemeType == EUITheme.ZENLELIO)
                    {
                        // Only under the theme type tested above. Non-hierarchical columns get a
                        // 1-pixel negative left margin and hierarchical ones get none. Under other
                        // themes, a reused box keeps whatever margin it had.
                        element.Margin = Parent is IUITableHierarchicalColumn ? new Thickness(0, 0, 0, 0) : new Thickness(-1, 0, 0, 0);
                    }

                    return element;
                }

                // A null cell, a null style or a style for another type all end here; this method
                // never returns null.
                throw new Exception("Not supported style type");
            }

            /// <summary>
            /// Event Handler of the LostFocus event.
            /// </summary>
            /// <param name="sender">Event sender.</param>
            /// <param name="routedEventArgs">Event args.</param>
            protected void EditingElementOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
            {
                // Focus loss without Escape held keeps the edited value and leaves the handler
                // attached.
                var element = sender as UINumericBox;

                if (element != null && Keyboard.IsKeyDown(Key.Escape))
                {
                    // Restore the original value if editing is cancelled.

                    if (!double.IsNaN(this.CurrentEditCellValue) &&
                        this.CurrentEditingViewModelRef.IsAlive &&
                        this.CurrentEditingViewModelRef.Target == element.DataContext)
                    {
                        // The restore runs only when a value was captured, the captured data
                        // context is still alive, and it is the same object as the box's current
                        // DataContext.
                        element.SetValue(UIRange.ValueProperty, CurrentEditCellValue);

                        // Release current and weak reference.
                        this.CurrentEditCellValue = double.NaN;
                        // Both fields are cleared together, so a second Escape focus loss does not
                        // restore again. Because the NaN test comes first and short-circuits, the
                        // null reference is never dereferenced.
                        this.CurrentEditingViewModelRef = null;
                    }

                    // The handler is detached on the Escape path whether or not a restore
                    // happened.
                    element.LostFocus -= EditingElementOnLostFocus;
                }
            }

            /// <summary>
            /// Updates the default style.
            /// </summary>
            private static void UpdateDefaultStyle()
            {
                // BasedOn the application resource.
                var style = new Style(typeof(UINumericBox), Application.Current.TryFindResource(ElementStyleKey) as Style);

                // The style is based on whatever TryFindResource finds for the key; a missing
                // resource gives it no base. Application.Current must exist. ApplyAutomationId
                // takes the style by ref and may replace it, so the default is assigned only
                // afterwards.
                UITableColumn.ApplyAutomationId(ref style);

                DefaultElementStyle = style;
                // Sealed, so the shared default cannot be changed once cells use it.
                DefaultElementStyle.Seal();
            }

            /// <summary>
            /// Updates the default editing style.
            /// </summary>
            private static void UpdateDefaultEditingStyle()
            {
                // BasedOn the application resource.
                var style = new Style(typeof(UINumericBox), Application.Current.TryFindResource(EditingElementStyleKey) as Style);

                UITableColumn.ApplyAutomationId(ref style);

                DefaultEditingElementStyle = style;
                // Sealed for the same reason as the element style: every column and cell shares
                // this instance.
                DefaultEditingElementStyle.Seal();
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
            /// Gets or sets a weak reference to the data context of the generated
            /// <see cref="System.Windows.FrameworkElement" />.
            /// </summary>
            protected System.WeakReference CurrentEditingViewModelRef { get; set; }

            /// <summary>
            /// Gets the internal element style or the default element style if
            /// no custom style has been set.
            /// </summary>
            protected override Style ElementStyleInt
            {
                // base.ElementStyle is the style set on this column; null falls back to the shared
                // default.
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
