using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Base class for all <see cref="UITable"/> columns.
    /// </summary>
    /// <new name="windows.controls.tablecontrol.uitablecolumn.class" />
    public abstract class UITableColumn : DependencyObject, IUITableColumn, INotifyPropertyChanged
    {
        /// <summary>
        /// Hidden from editor completion. The indexer reaches the grid column through
        /// InternalColumn, not through this field.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected DataGridColumn _InternalColumn;

        #region DependencyProperties
        /// <summary>
        /// Gets or sets a value that indicates whether the column can be hidden by opening a ContextMenu.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets a value that indicates whether the column can be hidden by opening a ContextMenu.")]
        [Category("UI")]
        public bool CanUserHide
        {
            get { return (bool)GetValue(CanUserHideProperty); }
            // Bindings and XAML can call SetValue directly without going through this wrapper. Any
            // logic added here would be skipped for them, so put it in the metadata callback
            // instead.
            set { SetValue(CanUserHideProperty, value); }
        }

        /// <summary>
        /// No change callback is registered, unlike most properties here, so this value is never
        /// forwarded to the grid column. It is only stored here and reported through
        /// PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty CanUserHideProperty = DependencyProperty.Register(
            "CanUserHide",
            typeof(bool),
            typeof(UITableColumn),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value that indicates whether the user can change the column
        /// display position by dragging the column header.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets a value that indicates whether the user can change the column display position by dragging the column header.")]
        [Category("UI")]
        public bool CanUserReorder
        {
            get { return (bool)GetValue(CanUserReorderProperty); }
            set { SetValue(CanUserReorderProperty, value); }
        }

        /// <summary>
        /// Change callbacks fire only when the effective value changes. A value equal to this
        /// default is therefore never copied, and the grid column keeps its own default until a
        /// different value is assigned. The same holds for every forwarded property below.
        /// </summary>
        public static readonly DependencyProperty CanUserReorderProperty = DependencyProperty.Register(
            "CanUserReorder",
            typeof(bool),
            typeof(UITableColumn),
            new FrameworkPropertyMetadata(true, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.CanUserReorderProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets a value that indicates whether the user can adjust the column width by using the mouse.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets a value that indicates whether the user can adjust the column width by using the mouse.")]
        [Category("UI")]
        public bool CanUserResize
        {
            get { return (bool)GetValue(CanUserResizeProperty); }
            set { SetValue(CanUserResizeProperty, value); }
        }

        public static readonly DependencyProperty CanUserResizeProperty = DependencyProperty.Register(
            "CanUserResize",
            typeof(bool),
            typeof(UITableColumn),
            new FrameworkPropertyMetadata(true, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.CanUserResizeProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets a value that indicates whether the user can sort the column by clicking the column header.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets a value that indicates whether the user can sort the column by clicking the column header.")]
        [Category("UI")]
        public bool CanUserSort
        {
            get { return (bool)GetValue(CanUserSortProperty); }
            set { SetValue(CanUserSortProperty, value); }
        }


        public static readonly DependencyProperty CanUserSortProperty = DependencyProperty.Register(
            "CanUserSort",
            typeof(bool),
            typeof(UITableColumn),
            new FrameworkPropertyMetadata(true, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.CanUserSortProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the style that is used to render cells in the column.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the style that is used to render cells in the column.")]
        [Category("UI")]
        public Style CellStyle
        {
            get { return (Style)GetValue(CellStyleProperty); }
            set { SetValue(CellStyleProperty, value); }
        }

        public static readonly DependencyProperty CellStyleProperty = DependencyProperty.Register(
            "CellStyle",
            typeof(Style),
            typeof(UITableColumn),
            new FrameworkPropertyMetadata(null, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.CellStyleProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the display position of the column relative to the other columns.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the display position of the column relative to the other columns.")]
        [Category("UI")]
        public int DisplayIndex
        {
            get { return (int)GetValue(DisplayIndexProperty); }
            set { SetValue(DisplayIndexProperty, value); }
        }

        /// <summary>
        /// The default 0 is never forwarded; only later changes reach the grid column.
        /// </summary>
        public static readonly DependencyProperty DisplayIndexProperty = DependencyProperty.Register(
            "DisplayIndex",
            typeof(int),
            typeof(UITableColumn),
            new PropertyMetadata(0, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.DisplayIndexProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the style object to apply to the column header during a drag operation.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the style object to apply to the column header during a drag operation.")]
        [Category("UI")]
        public Style DragIndicatorStyle
        {
            get { return (Style)GetValue(DragIndicatorStyleProperty); }
            set { SetValue(DragIndicatorStyleProperty, value); }
        }

        public static readonly DependencyProperty DragIndicatorStyleProperty = DependencyProperty.Register(
            "DragIndicatorStyle",
            typeof(Style),
            typeof(UITableColumn),
            new PropertyMetadata(null, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.DragIndicatorStyleProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the content of the column header.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the content of the column header.")]
        [Category("UI")]
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header",
            typeof(object),
            typeof(UITableColumn),
            new PropertyMetadata(null, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.HeaderProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the format pattern to apply to the content of the column header.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the format pattern to apply to the content of the column header.")]
        [Category("UI")]
        public string HeaderStringFormat
        {
            get { return (string)GetValue(HeaderStringFormatProperty); }
            set { SetValue(HeaderStringFormatProperty, value); }
        }

        public static readonly DependencyProperty HeaderStringFormatProperty = DependencyProperty.Register(
            "HeaderStringFormat",
            typeof(string),
            typeof(UITableColumn),
            new PropertyMetadata(null, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.HeaderStringFormatProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the style that is used when rendering the column header.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the style that is used when rendering the column header.")]
        [Category("UI")]
        public Style HeaderStyle
        {
            get { return (Style)GetValue(HeaderStyleProperty); }
            set { SetValue(HeaderStyleProperty, value); }
        }

        public static readonly DependencyProperty HeaderStyleProperty = DependencyProperty.Register(
            "HeaderStyle",
            typeof(Style),
            typeof(UITableColumn),
            new PropertyMetadata(null, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.HeaderStyleProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the template that defines the visual representation of the column header.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the template that defines the visual representation of the column header.")]
        [Category("UI")]
        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(
            "HeaderTemplate",
            typeof(DataTemplate),
            typeof(UITableColumn),
            new PropertyMetadata(null, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.HeaderTemplateProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the object that selects which template to use for the column header.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the object that selects which template to use for the column header.")]
        [Category("UI")]
        public DataTemplateSelector HeaderTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(HeaderTemplateSelectorProperty); }
            set { SetValue(HeaderTemplateSelectorProperty, value); }
        }

        public static readonly DependencyProperty HeaderTemplateSelectorProperty = DependencyProperty.Register(
            "HeaderTemplateSelector",
            typeof(DataTemplateSelector),
            typeof(UITableColumn),
            new PropertyMetadata(null, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.HeaderTemplateSelectorProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets a value that indicates whether the user can edit values in the column.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the object that selects which template to use for the column header.")]
        [Category("UI")]
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof(bool),
            typeof(UITableColumn),
            new PropertyMetadata(false, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.IsReadOnlyProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the maximum width constraint of the column.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the maximum width constraint of the column.")]
        [Category("UI")]
        public double MaxWidth
        {
            get { return (double)GetValue(MaxWidthProperty); }
            set { SetValue(MaxWidthProperty, value); }
        }

        /// <summary>
        /// NaN here means no value has been given. Because the default is never forwarded, the grid
        /// column keeps its own constraint until this is assigned.
        /// </summary>
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register(
            "MaxWidth",
            typeof(double),
            typeof(UITableColumn),
            new PropertyMetadata(Double.NaN, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.MaxWidthProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the minimum width constraint of the column.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the minimum width constraint of the column.")]
        [Category("UI")]
        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        /// <summary>
        /// NaN means unset, as for MaxWidth. Setting it back to NaN after another value forwards
        /// NaN to the grid column.
        /// </summary>
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register(
            "MinWidth",
            typeof(double),
            typeof(UITableColumn),
            new PropertyMetadata(Double.NaN, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.MinWidthProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the sort direction (ascending or descending) of the column.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the sort direction (ascending or descending) of the column.")]
        [Category("UI")]
        public ListSortDirection? SortDirection
        {
            get { return (ListSortDirection?)GetValue(SortDirectionProperty); }
            set { SetValue(SortDirectionProperty, value); }
        }

        /// <summary>
        /// No change callback is registered, so the sort direction is only stored here and is not
        /// pushed to the grid column.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.Register(
            "SortDirection",
            typeof(ListSortDirection?),
            typeof(UITableColumn),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a property name, or a period-delimited hierarchy of property names,
        /// that indicates the member to sort by.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets a property name, or a period-delimited hierarchy of property names, that indicates the member to sort by.")]
        [Category("UI")]
        public string SortMemberPath
        {
            get { return (string)GetValue(SortMemberPathProperty); }
            set { SetValue(SortMemberPathProperty, value); }
        }

        /// <summary>
        /// The default is an empty string, not null, so readers of this property see "" until it is
        /// set.
        /// </summary>
        public static readonly DependencyProperty SortMemberPathProperty = DependencyProperty.Register(
            "SortMemberPath",
            typeof(string),
            typeof(UITableColumn),
            new PropertyMetadata(string.Empty, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.SortMemberPathProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the visibility of the column.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the visibility of the column.")]
        [Category("UI")]
        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        /// <summary>
        /// Collapsed and Hidden are forwarded unchanged; the default Visible is never sent.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register(
            "Visibility",
            typeof(Visibility),
            typeof(UITableColumn),
            new PropertyMetadata(Visibility.Visible, (d, e) =>
            {
                ((UITableColumn)d)[DataGridColumn.VisibilityProperty] = e.NewValue;
            }));

        /// <summary>
        /// Gets or sets the column width or automatic sizing mode.
        /// </summary>
        /// <newpara />
        /// <new name="SendingCommands/AutomatedTests" />
        /// <seealso cref="AutomationProperties.AutomationIdProperty" />
        [Description("Gets or sets the column width or automatic sizing mode.")]
        [Category("UI")]
        public DataGridLength Width
        {
            get { return (DataGridLength)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// The default is one star unit, meaning a share of the remaining space. No change callback
        /// is registered, so the width is not pushed to the grid column from here.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            "Width",
            typeof(DataGridLength),
            typeof(UITableColumn),
            new PropertyMetadata(new DataGridLength(1, DataGridLengthUnitType.Star)));
        #endregion DependencyProperties

        #region properties
        /// <summary>
        /// Internal name used for automated generated columns, it will be undefined if its not an autogenerated column
        /// </summary>
        public string AutoGeneratedColumnName { get; internal set; }

        /// <summary>
        /// Data Binding with boolean read-only status for <see cref="UITableRow.RowValidation"/>
        /// </summary>
        public BindingBase IsCellReadOnly { get; set; }

        /// <summary>
        /// Data Binding with string label if this column is used as left label, otherwise property is ignored
        /// </summary>
        public BindingBase LeftLabel { get; set; }

        /// <summary>
        /// Data Binding to an double value to add a margin on the left of the default label
        /// </summary>
        public BindingBase LeftLabelOffset { get; set; }

        /// <summary>
        /// Same as <see cref="Header"/> but has priority over <see cref="HeaderTemplate"/> and the default presenter.
        /// </summary>
        public DataTemplate LeftLabelTemplate { get; set; }

        /// <summary>
        /// Allow to override the row background color by binding with a color. By default there is no color change.
        /// </summary>
        public BindingBase RowColor { get; set; }

        /// <summary>
        /// Write-only bridge to the grid column. A null property is ignored. While InternalColumn
        /// is null the value is silently dropped, and nothing shown here re-sends it once a grid
        /// column exists, so anything set before that point never reaches the grid column through
        /// this path.
        /// </summary>
        protected object this[DependencyProperty dp]
        {
            set
            {
                // A null property is skipped.
                if (dp != null)
                {
                    (InternalColumn as DependencyObject)?.SetValue(dp, value);
                }
            }
        }
		
        #endregion properties

        /// <summary>
        /// Explicit interface implementation, so the event can only be subscribed through an
        /// INotifyPropertyChanged reference. It forwards to the private event that
        /// OnPropertyChanged raises.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                PropertyChanged += value;
            }
            remove
            {
                PropertyChanged -= value;
            }
        }

        private event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs for every dependency property change on this object, including attached properties
        /// such as AutomationProperties. The base call comes first so normal DependencyObject
        /// handling is done before listeners are told. For an attached property the event carries
        /// only its short registered name, for example "AutomationId".
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Raise event to propagate that a property
            // has been modified (including DependencyProperties ones)
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.Property.Name));
        }

        /// <summary>
        /// Adds the AutomationId Setter with the DataGridCell Id and the current Cell
        /// </summary>
        /// <param name="style"></param>
        internal static void ApplyAutomationId(ref Style style)
        {
            // The style must be non-null and not yet sealed. Adding a setter to a sealed style,
            // for example one already in use, throws. The ref parameter is never reassigned, so
            // the caller's instance is the one that is modified.
            var collection = style.Setters;
            var dp = AutomationProperties.AutomationIdProperty;

            // ConcatStrings.Instance receives the bound values in the order they are added: the
            // cell's id first, then the constant.
            var multiBinding = new MultiBinding() { Converter = ConcatStrings.Instance };
            // Reads the AutomationId of the nearest DataGridCell ancestor, with AncestorLevel 1
            // meaning the closest one. The parentheses in the path are required because the
            // property is attached. If there is no such ancestor, this value is unset.
            multiBinding.Bindings.Add(new Binding()
            {
                Path = new PropertyPath("(AutomationProperties.AutomationId)"),
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridCell), 1)
            });
            // A binding with a Source and no Path yields the source itself, so this always
            // supplies the literal string "Control".
            multiBinding.Bindings.Add(new Binding() { Source = "Control" });
            // The setter applies to whatever element the style targets, giving it an id derived
            // from its cell.
            collection.Add(new Setter(dp, multiBinding));
        }

        /// <summary>
        /// The base returns null, so this base class forwards nothing to a grid column on its own.
        /// A derived column has to override this to supply its DataGridColumn.
        /// </summary>
        internal virtual DataGridColumn InternalColumn => null;
    }
}
