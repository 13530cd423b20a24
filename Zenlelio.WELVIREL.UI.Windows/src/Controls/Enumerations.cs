using System.ComponentModel;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Text size variants for info text.
    /// </summary>
    internal enum EUIInfoTextSizes
    {
        Small,
        Medium
    }

    /// <summary>
    /// Defines modes for the Zoom method of <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIPanAndZoomScroll"/>.
    /// </summary>
    public enum EUIZoomType
    {
        /// <summary>
        /// Zooms to the center point. All elements remain in their current place,
        /// elements that are away from the center might be moved out of the visible area.
        /// </summary>
        ToCenterPoint,

        /// <summary>
        /// Zooms to the content center of all elements. It is guaranteed,
        /// that the elements remain in the visible area.
        /// </summary>
        ToContentCenter
    }

    /// <summary>
    /// Defines the behaviour of resizing <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIPanAndZoomScroll"/> while zooming (using <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.UIPanAndZoomScroll.ZoomActive"/>).
    /// </summary>
    public enum EUIResizeMode
    {
        /// <summary>
        /// While resizing the viewport, try to adjust the offset of content for keeping the same zoom factor.
        /// When the limit of panning is reached, the zoom is adjusted anyway.
        /// </summary>
        AdjustOffset,

        /// <summary>
        /// While resizing the viewport, the zoom factor is readjusted every time resizing occurs.
        /// The offset will be adjusted to panning limits if necessary, thus the zoom might change.
        /// </summary>
        AdjustZoom
    }

    /// <summary>
    /// Defines possible target parts of the <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UITransformationGizmo"/> for the rotation action.
    /// </summary>
    [System.Flags]
    public enum EUITransformationDegreesOfFreedom
    {
        /// <summary>
        /// These are bit flags and can be combined, for example RotationX | RotationZ = 5.
        /// </summary>
        None = 0,
        RotationX = 1,
        RotationY = 2,
        RotationZ = 4,
        /// <summary>
        /// This is RotationX | RotationY | RotationZ = 1 + 2 + 4. If an axis is added, this value
        /// must be updated too.
        /// </summary>
        RotationAll = 7
    }

#pragma warning disable 1591 // xml-Comment
    /// <summary>
    /// Defines possible execution states for the <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIAnimationBehaviours"/>.
    /// </summary>
    public enum EUIAnimationBehavioursExecutionState
    {
        /// <summary>
        /// None means no animation is running. Forward and Backward give the direction the
        /// behaviour is playing in.
        /// </summary>
        None,
        Forward,
        Backward
    }
#pragma warning restore 1591 // xml-Comment

    /// <summary>
    /// Interface for accessing the selection of a control.
    /// </summary>
    internal interface ISelectionControl<T> where T : class
    {
        /// <summary>
        /// Forces the control to bring its selected items into view.
        /// </summary>
        void BringIntoViewSelectedItems();

        /// <summary>
        /// Sets or gets the currently selected item.
        /// </summary>
        T SelectedItem { get; set; }
        /// <summary>
        /// Sets or gets the index of the currently selected item within the list of items.
        /// </summary>
        int SelectedIndex { get; set; }
        /// <summary>
        /// Gets the collection containing the selected items.
        /// </summary>
        System.Collections.Generic.IEnumerable<T> SelectedItems { get; }
        /// <summary>
        /// Gets if the control is automatically calls <see cref="M:Zenlelio.WELVIREL.UI.Windows.Controls.Generic.ISelectionControl`1.BringIntoViewSelectedItems"/> when the selection has changed.
        /// </summary>
        bool AutomaticallyBringIntoViewSelectedItems { get; }
        /// <summary>
        /// Gets a collection containing the <typeparamref name="T"/> items within the control.
        /// </summary>
        UIObservableCollection<T> Items { get; }
    }

    /// <summary>
    /// <para>
    /// Represents <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIControl"/> and <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIContentControl"/> that can be accessed via interface.
    /// </para>
    /// </summary>
    internal interface IUIControl
    {
        /// <summary>
        /// Visual child of the current element.
        /// </summary>
        System.Collections.IEnumerator LogicalChildrenInt { get; }
    }

    /// <summary>
    /// <para>
    /// Represents <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIItemsControl"/> that can be accessed via interface.
    /// </para>
    /// </summary>
    internal interface IUIItemsControl : IUIControl
    {
        /// <summary>
        /// Occurs when [collection changed].
        /// </summary>
        event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;
        /// <summary>Removes the element from childrens of the <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIItemsControl"/>.</summary>
        /// <param name="child">The child element.</param>
        void RemoveChild(FrameworkElement child);

        /// <summary>
        /// Gets the items contained in the <see cref="T:System.Windows.Controls.ItemsControl"/>.
        /// </summary>
        /// <value>
        /// The contents of the <see cref="T:System.Windows.Controls.ItemsControl"/>.
        /// </value>
        System.Windows.Controls.ItemCollection Items { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIItemsControl"/> has any content.
        /// </summary>
        bool HasItems { get; }

        /// <summary>
        /// Gets an object associated with a <see cref="T:System.Windows.Controls.ItemsControl"/> that is responsible for generating the container elements for the items in the control.
        /// </summary>
        /// <value>An object associated with a <see cref="T:System.Windows.Controls.ItemsControl"/> that is responsible for generating the container elements for the items in the control.</value>
        System.Windows.Controls.ItemContainerGenerator ItemContainerGenerator { get; }

        /// <summary>
        /// Sets a Prepare Container for Item Override Handler.
        /// </summary>
        System.Action<System.Action<System.Windows.DependencyObject, object>, System.Windows.DependencyObject, object> PrepareContainerForItemOverrideHandler { set; get; }
        /// <summary>
        /// Sets a Clear Container for Item Override Handler.
        /// </summary>
        System.Action<System.Action<System.Windows.DependencyObject, object>, System.Windows.DependencyObject, object> ClearContainerForItemOverrideHandler  { set; get; }
        /// <summary>
        /// Sets a Get Container for Item Override Handler.
        /// </summary>
        System.Func<System.Func<System.Windows.DependencyObject>, System.Windows.DependencyObject> GetContainerForItemOverrideHandler  { set; get; }
        /// <summary>
        /// Sets a Is Item Its Own Container Override Handler.
        /// </summary>
        System.Func<System.Func<object, bool>, object, bool> IsItemItsOwnContainerOverrideHandler  { set; get; }
    }


    /// <summary>
    /// <para>
    /// Provides functionality for all range-controls, to access custom properties.
    /// </para>
    /// <para>All native controls that inherit from <see cref="T:System.Windows.Controls.Primitives.RangeBase"/> could be not accessed directly as they are not allowed to be accessed from external plugins</para>
    /// </summary>
    public interface IUIRange
    {
        /// <summary>
        /// Gets or sets the amount by which to decrease or increase the value of a scroll bar when the user clicks a horizontal scroll bar arrow.
        /// </summary>
        /// <returns>The amount by which to decrease or increase the value of a scroll bar when the user clicks a horizontal scroll bar arrow. The default value is 10.</returns>
        double LargeChange { get; set; }

        /// <summary>
        /// Occurs when the <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.Generic.IUIRange.Value"/> property changes.
        /// </summary>
        event System.Windows.RoutedPropertyChangedEventHandler<double> ValueChanged;

        /// <summary>
        /// Gets or sets the amount of change to the <see cref="P:System.Windows.Controls.Primitives.RangeBase.Value"/> property when either the <see cref="E:System.Windows.Controls.Primitives.ScrollBar.LineDownCommand"/> or <see cref="E:System.Windows.Controls.Primitives.ScrollBar.LineUpCommand"/> commands are invoked.
        /// </summary>
        /// <returns>The amount of change to the <see cref="P:System.Windows.Controls.Primitives.RangeBase.Value"/> property when either the <see cref="E:System.Windows.Controls.Primitives.ScrollBar.LineDownCommand"/> or <see cref="E:System.Windows.Controls.Primitives.ScrollBar.LineUpCommand"/> commands are invoked. The default value is 1.</returns>
        double SmallChange { get; set; }

        /// <summary>
        /// Occurs when the <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.Generic.IUIRange.Maximum"/> property changes.
        /// </summary>
        event System.Windows.RoutedPropertyChangedEventHandler<double> MaximumChanged;

        /// <summary>
        /// Gets or sets the highest value of the range.
        /// </summary>
        /// <returns>The highest value of the range. The default is 1.0.</returns>
        double Maximum { get; set; }

        /// <summary>
        /// Occurs when the <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.Generic.IUIRange.Minimum"/> property changes.
        /// </summary>
        event System.Windows.RoutedPropertyChangedEventHandler<double> MinimumChanged;

        /// <summary>
        /// Gets or sets the lowest possible value of the range.
        /// </summary>
        /// <returns>The lowest possible value of the range; or 0, if no value is defined. The default is 0.0</returns>
        double Minimum { get; set; }

        /// <summary>
        /// Gets or sets the current value of the range.
        /// </summary>
        /// <returns>The current value of the range. The default is 0.</returns>
        double Value { get; set; }
    }

    /// <summary>
    /// <para>Provides functionality for all interval-controls, to access custom second value property.</para>
    /// <para>All controls that implement this interface must inherit from <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIRangeBase"/></para>
    /// </summary>
    /// <remarks>
    /// <para>This interface cannot be used by plugins, as it is completely internal.
    /// To access native or custom controls use the <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.Generic.IUIRange"/> interface instead.</para>
    /// </remarks>
    public interface IUIRangedInterval : IUIRange
    {
        /// <summary>
        /// Gets or sets the second value of the interval.
        /// </summary>
        /// <value>
        /// The possible range of <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.Generic.IUIRange.Minimum"/> up to <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.Generic.IUIRange.Maximum"/>.
        /// </value>
        double SecondValue { get; set; }

        /// <summary>
        /// Occurs when <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.Generic.IUIRangedInterval.SecondValue"/> changes.
        /// </summary>
        event System.Windows.RoutedPropertyChangedEventHandler<double> SecondValueChanged;
    }

    /// <summary>
    /// <para>Represents a column in a <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIBaseTable"/>.</para>
    /// <para>This interface is used to pass arguments in a uniform way to all standard- as well as hierarchical columns.
    /// Use this interface also, when writing new table control.</para>
    /// </summary>
    public interface IUITableColumn
    {
        /// <summary>
        /// Gets or sets a value indicating whether a user can change column display positions by dragging the column header.
        /// </summary>
        /// <value>
        /// <c>true</c> if a column can be repositioned; otherwise, <c>false</c>. The default is <c>true</c>.
        /// </value>
        bool CanUserReorder { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user can resize a column by using the mouse.
        /// </summary>
        /// <value>
        /// <c>true</c> if a column can be resized; otherwise, <c>false</c>. The default is <c>true</c>.
        /// </value>
        bool CanUserResize { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether a user can sort a column by clicking the column header.
        /// </summary>
        /// <value>
        /// <c>true</c> if a column can be sorted; otherwise, <c>false</c>, The default is <c>true</c>.
        /// </value>
        bool CanUserSort { get; set; }
        /// <summary>
        /// Gets or sets a value indicating the current sort direction for a column.
        /// </summary>
        /// <value>
        /// One of the enumeration values that specifies the direction of sorting for a column. The default is <c>null</c>.
        /// </value>
        System.ComponentModel.ListSortDirection? SortDirection { get; set; }
        /// <summary>
        /// Gets or sets the <see cref="P:System.Windows.Controls.DataGridColumn.SortMemberPath"/> for this <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIBaseTable"/> or <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIBaseTreeTable"/>.
        /// </summary>
        /// <value>
        /// The default is the value of <see cref="P:System.Windows.Controls.DataGridColumn.SortMemberPath"/> for this <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIBaseTable"/> or <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIBaseTreeTable"/>.
        /// </value>
        string SortMemberPath {get;set;}

        /// <summary>
        /// Gets or sets the column visibility.
        /// </summary>
        bool CanUserHide { get; set; }
        /// <summary>
        /// Gets or sets the style that contains visual properties for cells.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.Style"/> that defines the visual properties for the <see cref="T:System.Windows.Controls.DataGridCell"/> in this column. The default is <c>null</c>.
        /// </value>
        System.Windows.Style CellStyle { get; set; }
        /// <summary>
        /// Gets or sets the index of the column within the <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIBaseTable"/> or the <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIBaseTreeTable"/> when the column is reordered.
        /// </summary>
        /// <value>
        /// The display index of the <see cref="T:System.Windows.Controls.DataGridColumn"/>.
        /// </value>
        int DisplayIndex { get; set; }
        /// <summary>
        /// Gets or sets the style that is used when the user repositions the column header. 
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.Style"/> that defines the visual properties for the <see cref="T:System.Windows.Controls.Primitives.DataGridColumnHeadersPresenter"/>.
        /// </value>
        System.Windows.Style DragIndicatorStyle { get; set; }
        /// <summary>
        /// Gets or sets the content of a column header.
        /// </summary>
        /// <value>
        /// An object that defines the content of the column header. The default is <c>null</c>.
        /// </value>
        object Header { get; set; }
        /// <summary>
        /// Gets or sets a string that specifies how to format the <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.UITableColumn.Header"/> if it is displaying as <c>String</c>.
        /// </summary>
        /// <value>
        /// A <c>String</c> value that specifies how to format the <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.UITableColumn.Header"/> if it is displaying as text.
        /// The default is <c>null</c>, and no string formatting is applied.
        /// </value>
        string HeaderStringFormat { get; set; }

        /// <summary>
        /// Gets or sets the style that is used when rendering the <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.IUITableColumn.Header"/>.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.Style"/> that defines the visual properties for the column <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.IUITableColumn.Header"/>.
        /// </value>
        System.Windows.Style HeaderStyle { get; set; }
        /// <summary>
        /// Gets or sets the template that is used to display the content of the column header.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.DataTemplate"/> that specifies the visualization of the column header. The default is <c>null</c>.
        /// </value>
        System.Windows.DataTemplate HeaderTemplate { get; set; }
        /// <summary>
        /// Gets or sets the custom logic for choosing a template that is used to display the content of the column header.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.Controls.DataTemplateSelector"/> object that provides custom logic for choosing the template that is used to display the content of the column header.
        /// The default is <c>null</c>. 
        /// </value>
        System.Windows.Controls.DataTemplateSelector HeaderTemplateSelector { get; set; }
        /// <summary>
        /// Gets or sets the value used to determine if a cell is read-only.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.Data.BindingBase"/> object that is used to determine if a cell is read-only.. The default is <c>null</c>.
        /// </value>
        System.Windows.Data.BindingBase IsCellReadOnly { get; set; }
        /// <summary>
        /// Gets or sets a value that indicates whether the user can edit the cells in the column.
        /// </summary>
        /// <value>
        /// <c>true</c> if the column cells are read-only; otherwise, <c>false</c>. 
        /// </value>
        bool IsReadOnly { get; set; }
        /// <summary>
        /// Gets or sets the maximum width of the column in device-independent units (1/96th inch per unit).
        /// </summary>
        /// <value>
        /// Same as <see cref="P:System.Windows.Controls.DataGridColumn.MaxWidth"/>.
        /// </value>
        double MaxWidth { get; set; }
        /// <summary>
        /// Gets or sets the minimum width of a column in device-independent units (1/96th inch per unit). 
        /// </summary>
        /// <value>
        /// Same as <see cref="P:System.Windows.Controls.DataGridColumn.MinWidth"/>.
        /// </value>
        double MinWidth { get; set; }
        /// <summary>
        /// Gets or sets a value that indicates whether the column is visible or hidden.
        /// </summary>
        /// <value>
        /// Same as <see cref="P:System.Windows.Controls.DataGridColumn.Visibility"/>.
        /// </value>
        Visibility Visibility { get; set; }
        /// <summary>
        /// Gets or sets the visible width of the column in device-independent units (1/96th inch per unit). 
        /// </summary>
        /// <value>
        /// Same as <see cref="P:System.Windows.Controls.DataGridColumn.Width"/>.
        /// </value>
        System.Windows.Controls.DataGridLength Width { get; set; }

        /// <summary>
        /// Gets or sets the value used to position labels relative to the cell right edge.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.Data.BindingBase"/> object that is used to position labels relative to the cell right edge.
        /// </value>
        System.Windows.Data.BindingBase LeftLabel { get; set; }

        /// <summary>
        /// Gets or sets the offset value used to position labels relative to the cell right edge.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.Data.BindingBase"/> object that is used to move labels left or right relative to the cell right edge.
        /// </value>
        System.Windows.Data.BindingBase LeftLabelOffset { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="T:System.Windows.DataTemplate"/> for the labels displayeded at the left side of the cell.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.DataTemplate"/> for the labels displayeded at the left side of the cell.
        /// </value>
        System.Windows.DataTemplate LeftLabelTemplate { get; set; }

        /// <summary>
        /// Gets or sets the value that is used for row highlighting.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.Data.BindingBase"/> object that is used for row highlighting.
        /// </value>
        System.Windows.Data.BindingBase RowColor { get; set; }
    }

    /// <summary>
    /// <para>Extends <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.IUITableColumn"/>.</para>
    /// <para>This interface is used to pass hierarchical columns Expander-properties in a uniform way to the base tree table. Use this interface also, when writing new table control.</para>
    /// </summary>
    public interface IUITableHierarchicalColumn : IUITableColumn
    {
        /// <summary>
        /// Gets or sets the value used to fetch child elements in the row items for hierarchical tree tables.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.Data.BindingBase"/> object.
        /// </value>
        System.Windows.Data.BindingBase HierarchicalItemsSource { get; set; }

        /// <summary>
        /// Gets or sets the value used to indicate if the hierarchical item is expanded.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.Data.BindingBase"/> object.
        /// </value>
        System.Windows.Data.BindingBase IsExpanded { get; set; }

        /// <summary>
        /// Gets if the hierarchical expandermode is <c>Multiselect</c> or <c>Singleselect</c>.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.Data.BindingBase"/> object.
        /// </value>
        System.Windows.Data.BindingBase ExpandMode { get; set; }

        /// <summary>
        /// Gets or sets the visibility value for all expanders.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.Windows.Data.BindingBase"/> object.
        /// </value>
        System.Windows.Data.BindingBase ExpanderVisibility { get; set; }
    }

    /// <summary>
    /// <para>This interface is used for internal top-level columns perform unified drawing of tables and trees.</para>
    /// </summary>
    internal interface IUITableInternalColumn
    {
        /// <summary>
        /// Gets parent column (the column on which the controls originally binded).
        /// </summary>
        IUITableColumn Parent { get; }
    }

    /// <summary>
    /// <para>Implement this interface to be informed of validation error state changes.</para>
    /// </summary>
    public interface IUIValidationLinkBehaviourControl
    {
        /// <summary>
        /// Called when HasError changes.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        void OnHasErrorChanged(bool? oldValue, bool? newValue);
    }

    /// <summary>
    /// This interface is for test-implementation only (other test classes need insight into <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UITransformationHandles"/>'s protected members).
    /// </summary>
    internal interface IUITransformationHandleTestData
    {
        // rotation handle algorithm test data
        System.Windows.Media.Media3D.Point3D HandleKnobOriginPos { get; }
        /// <summary>
        /// Angles of the rotation knob at its origin, captured for tests.
        /// </summary>
        double HandleKnobOriginStartAngle { get; }
        double HandleKnobOriginAngle { get; }
        double HandleKnobOriginAngleDelta { get; }
        bool HandleKnobOriginIsUndefined { get; }
        bool HandleKnobOriginIsActivated { get; }
        /// <summary>
        /// Position and angles of the knob during the drag, captured for tests.
        /// </summary>
        System.Windows.Media.Media3D.Point3D HandleKnobDragPos { get; }
        double HandleKnobDragStartAngle { get; }
        double HandleKnobDragAngle { get; }
        double HandleKnobDragAngleDelta { get; }
        bool HandleKnobDragIsUndefined { get; }
        bool HandleKnobDragIsActivated { get; }
        /// <summary>
        /// The angle step that rotation snaps to.
        /// </summary>
        double RotationHandleAngleStep { get; }

        // rotation handle test data
        bool RotationHandleXIsUndefined { get; }
        bool RotationHandleXIsHovered { get; }
        double RotationHandleXAngleDelta { get; }
        /// <summary>
        /// Each entry pairs a segment point with its angle.
        /// </summary>
        System.Collections.Generic.List<System.Tuple<System.Windows.Media.Media3D.Point3D, double>> RotationHandleXSegmentData { get; }
        System.Collections.Generic.List<System.Tuple<System.Windows.Media.Media3D.Point3D, double>> RotationHandleXHighlightedSegmentData { get; }
    }

    /// <summary>
    /// Defines the displayed useful size of a tile.
    /// Since the tile itself won't know how much space is available from the outside, the content can evaluate the tile sizes
    /// and adjust the content accordingly.
    /// </summary>
    internal enum TileSize
    {
        /// <summary>
        /// The order runs from largest to smallest size.
        /// </summary>
        Large,
        Medium,
        Small

    }

    /// <summary>
    /// Defines the type of method which is called when a <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIAnimationBehaviours"/> starts the animation, to let the initialization of animation targets happen in user code.
    /// </summary>
    /// <param name="element">
    /// The initialization of animation targets happen in user code.
    /// </param>
    /// <param name="path">
    /// The path of the properties (<see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.UIAnimationBehaviours.Property1"/>, <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.UIAnimationBehaviours.Property2"/>, <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.UIAnimationBehaviours.Property3"/>) that will be animated.
    /// </param>
    /// <param name="state">
    /// The state <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.EUIAnimationBehavioursExecutionState"/>.
    /// </param>
    public delegate void UIAnimationBehavioursTargetInitializerType(FrameworkElement element, PropertyPath path, EUIAnimationBehavioursExecutionState state);

    /// <summary>
    /// Defines behaviours for advanced colors of <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.Generic.UIColorChooser"/>.
    /// </summary>
    public enum UIColorChooserAdvancedColorsVisibility
    {
        /// <summary>
        /// Advanced Colors are collapsed, but can be shown by expanding the control.
        /// </summary>
        [Description("Advanced Colors are collapsed, but can be shown by expanding the control.")]
        Collapsed,

        /// <summary>
        /// Advanced Colors are shown, but can be hidden by collapsing the control.
        /// </summary>
        [Description("Advanced Colors are shown, but can be hidden by collapsing the control.")]
        Expanded,

        /// <summary>
        /// Advanced Colors are always visible, no possibility of expanding or collapsing.
        /// </summary>
        [Description("Advanced Colors are always visible, no possibility of expanding or collapsing.")]
        Visible,

        /// <summary>
        /// Advanced Colors are always hidden, no possibility of expanding or collapsing.
        /// </summary>
        [Description("Advanced Colors are always hidden, no possibility of expanding or collapsing.")]
        Hidden
    }

    /// <summary>
    /// Base interface for converting list items of the <see cref="UIComboBoxWithImage"/> control.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IListItemConverter
    {
        /// <summary>
        /// Convert master list item.
        /// </summary>
        /// <param name="masterListItem">Master list item</param>
        /// <returns>Custom control list item</returns>
        object Convert(object masterListItem);
        /// <summary>
        /// Convert back target list item.
        /// </summary>
        /// <param name="targetListItem">Target list item</param>
        /// <returns>Master list item</returns>
        object ConvertBack(object targetListItem);
    }
}
