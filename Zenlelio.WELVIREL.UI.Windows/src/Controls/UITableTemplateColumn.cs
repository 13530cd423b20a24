namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    #region Using Directives

    using Helpers;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Zenlelio.WELVIREL.UI.Enumerations;
    using Zenlelio.WELVIREL.UI.Windows.Enumerations;

    #endregion Using Directives

    /// <summary>
    /// Provides a wrapper for the standard <see cref="System.Windows.Controls.DataGrid"/> control
    /// <see cref="System.Windows.Controls.DataGridTemplateColumn"/> column.
    /// </summary>
    public class UITableTemplateColumn : UITableColumn
    {
        #region Properties

        #region CellEditingTemplate

        /// <summary>
        /// Gets or sets a data template that controls how cells look when
        /// they are in edited mode.
        /// </summary>
        public DataTemplate CellEditingTemplate
        {
            // Each change is passed through the column's indexer under the matching
            // DataGridTemplateColumn property. The other three template properties follow the same
            // pattern. Only changes are passed on; the initial null is never sent.
            get { return (DataTemplate)GetValue(CellEditingTemplateProperty); }
            set { SetValue(CellEditingTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the CellEditingTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty CellEditingTemplateProperty =
            DependencyProperty.Register(@"CellEditingTemplate",
                typeof(DataTemplate),
                typeof(UITableTemplateColumn),
                new FrameworkPropertyMetadata(null,
                    (d, e) => ((UITableTemplateColumn)d)[DataGridTemplateColumn.CellEditingTemplateProperty] = e.NewValue));

        #endregion CellEditingTemplate

        #region CellEditingTemplateSelector

        /// <summary>
        /// Gets or sets a template selector that provides your own logic for
        /// choosing between multiple DataTemplate instances.
        /// </summary>
        public DataTemplateSelector CellEditingTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(CellEditingTemplateSelectorProperty); }
            set { SetValue(CellEditingTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Identifies the CellEditingTemplateSelector dependency property.
        /// </summary>
        public static readonly DependencyProperty CellEditingTemplateSelectorProperty =
            DependencyProperty.Register(@"CellEditingTemplateSelector",
                typeof(DataTemplateSelector),
                typeof(UITableTemplateColumn),
                new FrameworkPropertyMetadata(null,
                    (d, e) => ((UITableTemplateColumn)d)[DataGridTemplateColumn.CellEditingTemplateSelectorProperty] = e.NewValue));

        #endregion CellEditingTemplateSelector

        #region CellTemplate

        /// <summary>
        /// Gets or sets a data template that is used to display the content
        /// of the cell.
        /// </summary>
        public DataTemplate CellTemplate
        {
            get { return (DataTemplate)GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the CellTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty CellTemplateProperty =
            DependencyProperty.Register(@"CellTemplate",
                typeof(DataTemplate),
                typeof(UITableTemplateColumn),
                new FrameworkPropertyMetadata(null,
                    (d, e) => ((UITableTemplateColumn)d)[DataGridTemplateColumn.CellTemplateProperty] = e.NewValue));

        #endregion CellTemplate

        #region CellTemplateSelector

        /// <summary>
        /// Gets or sets a template selector that provides your own logic for
        /// choosing between multiple DataTemplate instances.
        /// </summary>
        public DataTemplateSelector CellTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(CellTemplateSelectorProperty); }
            set { SetValue(CellTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Identifies the CellTemplateSelector dependency property.
        /// </summary>
        public static readonly DependencyProperty CellTemplateSelectorProperty =
            DependencyProperty.Register(@"CellTemplateSelector",
                typeof(DataTemplateSelector),
                typeof(UITableTemplateColumn),
                new FrameworkPropertyMetadata(null,
                    (d, e) => ((UITableTemplateColumn)d)[DataGridTemplateColumn.CellTemplateSelectorProperty] = e.NewValue));

        #endregion CellTemplateSelector

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="UITableTemplateColumn"/> class.
        /// </summary>
        public UITableTemplateColumn()
        {
            IsCellReadOnly = null;
        }

        #endregion Ctor

        #region FocusedElementName

        /// <summary>
        /// Null means no height was set: RowHeight then reads 28, and IsRowHeightSet tells an
        /// explicit 28 apart from the default.
        /// </summary>
        private System.Nullable<double> _RowHeight;

        /// <summary>
        /// Gets or sets a <see cref="string"/> instance representing the name of the control inside the element editing style
        /// that will have the focus by default.
        /// </summary>
        public string FocusedElementName { get; set; }

        #endregion FocusedElementName

        #region RowHeight

        /// <summary>
        /// Gets or sets the height of each row within the <see cref="System.Windows.Controls.DataGrid" />.
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double RowHeight
        {
            get
            {
                if (!_RowHeight.HasValue)
                    return 28;
                return _RowHeight.Value;
            }
            set
            {
                // Any double is stored as set, including NaN or negative values; once set, the
                // value is never reported as unset again.
                _RowHeight = value;
            }
        }

        /// <summary>
        /// Internal flag to check, if the rowheight is null
        /// </summary>
        internal bool IsRowHeightSet { get { return _RowHeight.HasValue; } }
        #endregion RowHeight

        #endregion Properties

        #region InternalColumn

        /// <summary>
        /// Gets the internal <see cref="System.Windows.Controls.DataGrid"/> column
        /// that provides the implementation to represent the
        /// <see cref="UITableTemplateColumn"/>.
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            get
            {
                // Created on first access and cached, so the template and width bindings stay on
                // one instance.
                return _InternalColumn ?? (_InternalColumn = new InternalTemplateColumn(this));
            }
        }

        #endregion InternalColumn

        #region Nested Types

        /// <summary>
        /// Internally represents the <see cref="UITableTemplateColumn"/> column.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal class InternalTemplateColumn : DataGridTemplateColumn, IUITableInternalColumn
        {
            #region Ctor

            /// <summary>
            /// Initializes a new instance of the <see cref="InternalTemplateColumn"/> class.
            /// </summary>
            /// <param name="parent">The public <see cref="IUITableColumn"/> instance that represents the parent column of this implementation.</param>
            public InternalTemplateColumn(IUITableColumn parent)
            {
                // Parent must be assigned before the width binding, because the binding uses it as
                // its source.
                Parent = parent;

                // Get the correct size from parent
                var binding = new Binding()
                {
                    Source = Parent,
                    Path = new PropertyPath(UITableColumn.WidthProperty),
                    Mode = BindingMode.TwoWay
                };

                // Two-way, so a resize in the grid is written back to the public column.
                BindingOperations.SetBinding(this, WidthProperty, binding);
            }

            #endregion Ctor

            #region Methods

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
                // When the base produces no element, GetElement passes the null through unchanged.
                return GetElement(cell, base.GenerateEditingElement(cell, dataItem));
            }

            /// <summary>
            /// When overridden in a derived class, returns a
            /// <see cref="System.Windows.FrameworkElement" /> that is bound to the column's
            /// value property.
            /// </summary>
            /// <param name="cell">The cell to generate the element in.</param>
            /// <param name="dataItem">The data record to display in the cell.</param>
            /// <returns>
            /// A <see cref="System.Windows.FrameworkElement" /> that is bound to the column's
            /// value property is generated if successful; otherwise, <c>null</c> is
            /// returned.
            /// </returns>
            protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
            {
                return GetElement(cell, base.GenerateElement(cell, dataItem));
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
                // The base result is discarded; this method always returns null.
                base.PrepareCellForEdit(editingElement, editingEventArgs);

                var tableColumn = this.Parent as UITableTemplateColumn;

                // Make sure the actual edit element has the focus.
                if (!string.IsNullOrWhiteSpace(tableColumn?.FocusedElementName))
                {
                    // FindName on a template needs the element the template was applied to, which
                    // here is the presenter.
                    if (editingElement is System.Windows.Controls.ContentPresenter presenter)
                    {
                        // When the template is not applied yet or does not contain the name,
                        // nothing receives focus.
                        if (presenter.ContentTemplate?.FindName(tableColumn.FocusedElementName, editingElement) is FrameworkElement element)
                        {
                            // Focus is deferred to Loaded because the named element may not be in
                            // the visual tree yet.
                            element.Loaded += OnEditingFocusedElementLoaded;
                        }
                    }
                }

                return null;
            }

            private FrameworkElement GetElement(DataGridCell cell, FrameworkElement element)
            {
                if (element != null)
                {
                    if (ApplicationResources.Instance.ActiveThemeType == EUITheme.ZENLELIO)
                    {
                        // Under the theme type tested above, hierarchical template columns get a
                        // 2-pixel negative left margin and other columns get none.
                        element.Margin = Parent is IUITableHierarchicalColumn ? new Thickness(-2, 0, 0, 0) : new Thickness(0, 0, 0, 0);
                    }

                    // Applied under every theme, including for the editing element.
                    UISettings.SetLayoutArea(element, UISettings.GetLayoutArea(cell).SetFlags(EUILayoutAreaType.UITableContent));
                }
                return element;
            }

            private static void OnEditingFocusedElementLoaded(object sender, RoutedEventArgs routedEventArgs)
            {
                if (sender is FrameworkElement element)
                {
                    // Unsubscribed first so focus is taken only once, even if the element loads
                    // again later.
                    element.Loaded -= OnEditingFocusedElementLoaded;
                    // Selecting all the text in a TextBox lets typing replace the current value.
                    element.Focus();
                    (element as TextBox)?.SelectAll();
                }
            }

            #endregion Methods

            #region Public

            /// <summary>
            /// Gets the public <see cref="IUITableColumn"/> instance that represents
            /// the parent column of this implementation.
            /// </summary>
            public IUITableColumn Parent { get; protected set; }

            /// <summary>
            /// Gets the left label template.
            /// </summary>
            public DataTemplate LeftLabelTemplate
            {
                get
                {
                    // Read through from the parent on every access, so it follows later changes on
                    // the parent column.
                    return Parent.LeftLabelTemplate;
                }
            }

            #endregion Public
        }

        #endregion Nested Types
    }
}
