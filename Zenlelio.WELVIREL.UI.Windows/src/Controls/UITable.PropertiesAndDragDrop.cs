using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// The UITable control for displaying hierarchical data. It is based on the WPF DataGrid control with its <see cref="DataGrid"/>
    /// behaviors enabled. The grid is tuned for special support and style for hierarchical data structures.
    /// </summary>
    public partial class UITable : Control, IDisposable
    {
        #region DataGridRowMouseOverConverter

        /// <summary>
        /// These converters are static, so one instance is shared by every table. They are hidden
        /// from editor completion but stay public so that they can be referenced from bindings.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter DataGridRowMouseOverConverter { get; } = new UITableValueConverterGroup(BoolNegation.Instance, new MouseOverConverterBase());

        #endregion

        #region DataGridRowToTreeItemConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter DataGridRowToTreeItemConverter { get; } = new UITableValueConverterGroup(new DataGridRowToItemConverter(), new ItemToTreeNodeConverter());

        #endregion

        #region DataGridCellToToggleButtonVisibilityConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter DataGridCellToToggleButtonVisibilityConverter { get; } = new UITableValueConverterGroup(new DataGridCellToItemConverter(), new IsItemExpandableConverter(), new BooleanToVisibilityConverter());

        #endregion

        #region ItemExpanderIndentConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter ItemExpanderIndentConverter { get; } = new UITableValueConverterGroup(new LeftThicknessConverterZUI(), new DoubleToGridLengthConverter { TargetType = typeof(GridLength) }, new DoubleToGridLengthConverter { TargetType = typeof(GridLength) });

        #endregion

        #region SelectionColorConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter SelectionColorConverter { get; } = new UITableValueConverterGroup(new SelectedItemsHierarchicalConverter(), new ForegroundSelectedItemsToSelectionColorConverter(), new BaseForegroundProvider());

        #endregion

        #region IsFirstOrLastHeaderItemPaddingConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter IsFirstOrLastHeaderItemPaddingConverter { get; } = new UITableValueConverterGroup(new DataGridColumnHeaderToItemsConverter(), new IsFirstOrLastHeaderItemConverter(), new ZeroThicknessWhenFalseButPaddingWhenTrueConverter());

        #endregion

        #region IsFirstOrLastCellItemMarginConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter IsFirstOrLastCellItemMarginConverter { get; } = new UITableValueConverterGroup(new DataGridCellToItemConverter(), new IsFirstOrLastItemConverter(), new ZeroThicknessWhenTrueConverter());

        #endregion

        #region IsFirstOrLastCellItemPaddingConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter IsFirstOrLastCellItemPaddingConverter { get; } = new UITableValueConverterGroup(new DataGridCellToItemConverter(), new IsFirstOrLastItemConverter(), new ZeroThicknessWhenTrueButPaddingWhenFalseConverter());

        #endregion

        #region IsFirstOrLastHeaderItemMarginConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter IsFirstOrLastHeaderItemMarginConverter { get; } = new UITableValueConverterGroup(new DataGridColumnHeaderToItemsConverter(), new IsFirstOrLastHeaderItemConverter(), new ZeroThicknessWhenTrueConverter());

        #endregion

        #region IsFirstOrLastCellContentPresenterMarginConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter IsFirstOrLastCellContentPresenterMarginConverter { get; } = new UITableValueConverterGroup(new DataGridCellToItemConverter(), new IsFirstOrLastItemConverter(), new ExpanderIndentConverter { Mode = ExpanderIndentConverter.ConvertModes.NegativeMargin });

        #endregion

        #region FrozenColumnSeparatorIsVisibleConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter FrozenColumnSeparatorIsVisibleConverter { get; } = new UITableValueConverterGroup(new DataGridCellColumnToColumnsConverter(), new IsLastFrozenColumnConverter(), new LastFrozenColumnVisibilityConverter());

        #endregion

        #region LeftLabelIndentCalculator

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter LeftLabelIndentCalculator { get; } = new UITableValueConverterGroup(new LeftThicknessConverterZUI(), new DoubleToThicknessConverter { TargetType = typeof(Thickness) }, new DoubleToThicknessConverter { TargetType = typeof(Thickness) });

        #endregion

        #region BorderThicknessConverterZui

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter BorderThicknessConverterZui { get; } = new UITableValueConverterGroup(new BorderThicknessConverterZUI(), new DoubleToThicknessConverter { TargetType = typeof(Thickness) }, new SubtractThicknessConverter(), new DoubleToThicknessConverter { TargetType = typeof(Thickness) });

        #endregion

        #region HeaderBorderThicknessConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter HeaderBorderThicknessConverter { get; } = new UITableValueConverterGroup(new BorderThicknessConverterZUI(), new DoubleToThicknessConverter { TargetType = typeof(Thickness) }, new SubtractThicknessConverter(), new HeaderBorderThicknessConverter());

        #endregion

        #region RowHeightConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter RowHeightConverter { get; } = new UITableValueConverterGroup(new RowHeightConverterZUI(), new DoubleToGridLengthConverter { TargetType = typeof(GridLength) });

        #endregion

        #region MinRowHeightConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IMultiValueConverter MinRowHeightConverter { get; } = new UITableValueConverterGroup(new MinRowHeightConverterZUI(), new DoubleToGridLengthConverter { TargetType = typeof(GridLength) });

        #endregion

        #region LeftLabelTemplateSelector

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static DataTemplateSelector LeftLabelTemplateSelector { get; } = new UITableValueDataTemplateSelector();

        #endregion

        #region SortCommandProvider

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static IValueConverter SortCommandProvider { get; } = new UITableValueConverterGroup(new DataGridColumnHeaderToColumnConverter(), new UITableColumnToSortCommandConverter());

        #endregion

        #region ReleaseResourcesDelay

        /// <inheritdoc cref="IUITable.ReleaseResourcesDelay" />
        public TimeSpan ReleaseResourcesDelay
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Not applicable for a WPF setter.")]
            get
            {
                return _ReleaseResourcesDelay;
            }
            set
            {
                // The timer is only rescheduled when the value really changes. A period of zero
                // makes the rescheduled timer fire once after the new delay, not repeatedly.
                if (value != _ReleaseResourcesDelay)
                {
                    _ReleaseResourcesDelay = value;

                    if (_UnloadTimer != null)
                    {
                        _UnloadTimer.Change(_ReleaseResourcesDelay, TimeSpan.Zero);
                    }
                }
            }
        }

        #endregion

        #region IsAlternativeNodeSelectionColor

        protected virtual bool IsAlternativeNodeSelectionColor
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Not applicable for a WPF getter.")]
            get
            {
                return false;
            }
        }

        #endregion

        #region SelectedItemsList

        /// <summary>
        /// Holds the list type implemented by the underlying SelectedItems
        /// </summary>
        private IList SelectedItemsList
        {
            get
            {
                return (IList)SelectedItems;
            }
        }

        #endregion

        #region HighlightedItemsList

        /// <summary>
        /// Holds the list type implemented by the underlying HighlightedItems
        /// </summary>
        private IList HighlightedItemsList
        {
            get
            {
                return (IList)HighlightedItems;
            }
        }

        #endregion

        #region SeparatedItemsList

        /// <summary>
        /// Holds the list type implemented by the underlying SeparatedItems
        /// </summary>
        private IList SeparatedItemsList
        {
            get
            {
                return (IList)SeparatedItems;
            }
        }

        #endregion

        #region AdditionalHoveredItemsList

        /// <summary>
        /// Holds the list type implemented by the underlying AdditionalHoveredItems
        /// </summary>
        private IList AdditionalHoveredItemsList
        {
            get
            {
                return (IList)AdditionalHoveredItems;
            }
        }

        #endregion

        #region SettingsDocument

        /// <summary>
        /// Holds the document used for reading and writing the column configuration.
        /// </summary>
        private XmlDocument SettingsDocument
        {
            get
            {
                // The document is created lazily and reused for both reading and writing. With
                // XmlResolver set to null, no external resources referenced by the XML are
                // resolved.
                return _SettingsDocument ?? (_SettingsDocument = new XmlDocument { XmlResolver = null });
            }
        }

        #endregion

        #region ReadXmlString(string)

        /// <summary>
        /// Reads a column configuration from the specified XmlDocument.
        /// </summary>
        /// <param name="value">The XmlDocument containing the column configuration.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "OK, because printing the informations with name should be enough")]
        private void ReadXmlString(string value)
        {
            // Loading is skipped for an empty value or before the grid exists, so the current
            // layout stays as it is.
            if (String.IsNullOrEmpty(value) || _DataGrid == null)
            {
                return;
            }

            // Settings stay locked while the loaded values are applied column by column. The
            // finally block below releases the lock and re-applies sorting, even when loading
            // throws part way through.
            _IsSettingsLocked = true;
            try
            {
                SettingsDocument.LoadXml(value);

                XmlNode settingsNode = SettingsDocument.FirstChild;

                // Each column is stored as four child elements (DisplayIndex, Width, Visibility
                // and SortDirection), so the count divided by four is the number of columns. For
                // example, 5 columns give 20 nodes. Integer division means 21 nodes also yield 5,
                // so only a column-count mismatch is rejected here, not a stray extra node.
                int columnCount = (settingsNode.ChildNodes.Count / 4);    // each column has 4 settings
                if (columnCount != _DataGrid.Columns.Count)
                {
                    throw new InvalidOperationException(string.Format("The loaded UITable settings contain {0} column settings but {1} column settings where expected.", columnCount, _DataGrid.Columns.Count));
                }

                for (int i = 0; i < _DataGrid.Columns.Count; i++)
                {
                    XmlNode columnDisplayIndex = settingsNode.SelectSingleNode(String.Concat("Column_", i.ToString(), "_DisplayIndex"));
                    if (columnDisplayIndex != null && !String.IsNullOrEmpty(columnDisplayIndex.InnerXml))
                    {
                        // The loop index i is the column's position in the Columns collection.
                        // DisplayIndex is restored separately, so a reordered layout is rebuilt on
                        // the same column objects.
                        _DataGrid.Columns[i].DisplayIndex = (int)SerializationHelpers.FromBase64String(columnDisplayIndex.InnerXml, typeof(int));
                    }

                    XmlNode columnWidth = settingsNode.SelectSingleNode(String.Concat("Column_", i.ToString(), "_Width"));
                    if (columnWidth != null && !String.IsNullOrEmpty(columnWidth.InnerXml))
                    {
                        using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(columnWidth.InnerXml)))
                        {
                            // The width is stored as XAML text rather than Base64, so it is parsed
                            // back with XamlReader. It must stay paired with the XamlWriter call
                            // in WriteXmlString.
                            _DataGrid.Columns[i].Width = (DataGridLength)XamlReader.Load(stream);
                        }
                    }

                    XmlNode columnVisibility = settingsNode.SelectSingleNode(String.Concat("Column_", i.ToString(), "_Visibility"));
                    if (columnVisibility != null && !String.IsNullOrEmpty(columnVisibility.InnerXml))
                    {
                        _DataGrid.Columns[i].Visibility = (Visibility)SerializationHelpers.FromBase64String(columnVisibility.InnerXml, typeof(Visibility));
                    }

                    XmlNode columnSortDirection = settingsNode.SelectSingleNode(String.Concat("Column_", i.ToString(), "_SortDirection"));
                    if (columnSortDirection != null)
                    {
                        // This setting behaves differently from the other three. A present but
                        // empty node clears the sort direction to null instead of leaving the
                        // current value, because an unsorted column is written with no content.
                        Columns[i].SortDirection = string.IsNullOrEmpty(columnSortDirection.InnerXml) ? null : (ListSortDirection?)SerializationHelpers.FromBase64String(columnSortDirection.InnerXml, typeof(ListSortDirection?));
                    }

                    // hack: ensure that all the default settings that where loaded are respected by the bindings
                    Columns[i].InvalidateProperty(UITableColumn.SortDirectionProperty);
                }
            }
            finally
            {
                _IsSettingsLocked = false;
                // Sorting is re-evaluated once, after every column has its final sort direction,
                // rather than once per column while the lock is held.
                UpdateSorting(null);
            }
        }

        #endregion

        #region WriteXmlString()

        /// <summary>
        /// Serializes the current column configuration to an XML string.
        /// </summary>
        /// <returns>An XML string containing the column configuration.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "OK, because printing the informations with name should be enough")]
        private string WriteXmlString()
        {
            if (_DataGrid == null)
            {
                // Without a grid there is nothing to save. The empty string is also ignored by
                // ReadXmlString.
                return string.Empty;
            }

            // The shared document may still hold a previously loaded or written configuration, so
            // it is emptied before the new tree is built.
            SettingsDocument.RemoveAll();
            XmlElement settingsNode = SettingsDocument.CreateElement("TableSettings");
            SettingsDocument.AppendChild(settingsNode);

            // Element names carry the column's index in the Columns collection. ReadXmlString
            // looks the nodes up by the same names, so the two methods must keep the same naming
            // and the same four settings.
            for (int i = 0; i < _DataGrid.Columns.Count; i++)
            {
                XmlElement columnDisplayIndex = SettingsDocument.CreateElement(String.Concat("Column_", i.ToString(), "_DisplayIndex"));
                columnDisplayIndex.InnerXml = SerializationHelpers.ToBase64String(_DataGrid.Columns[i].DisplayIndex);
                settingsNode.AppendChild(columnDisplayIndex);

                XmlElement columnWidth = SettingsDocument.CreateElement(String.Concat("Column_", i.ToString(), "_Width"));
                columnWidth.InnerXml = XamlWriter.Save(_DataGrid.Columns[i].Width);
                settingsNode.AppendChild(columnWidth);

                XmlElement columnVisibility = SettingsDocument.CreateElement(String.Concat("Column_", i.ToString(), "_Visibility"));
                columnVisibility.InnerXml = SerializationHelpers.ToBase64String(_DataGrid.Columns[i].Visibility);
                settingsNode.AppendChild(columnVisibility);

                XmlElement columnSortDirection = SettingsDocument.CreateElement(string.Concat("Column_", i.ToString(), "_SortDirection"));
                columnSortDirection.InnerXml = SerializationHelpers.ToBase64String(Columns[i].SortDirection);
                settingsNode.AppendChild(columnSortDirection);
            }

            // With no columns, the result is just an empty TableSettings element.
            return SettingsDocument.InnerXml;
        }

        #endregion

        #region HeadersVisibilityConverter

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Category("UI")]
        [Description("Gets the converter that converts a System.Windows.Controls.DataGridHeadersVisibility to a System.Windows.Visibility")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string", Justification = "For compatibility reasons in bindings.")]
        public static IValueConverter HeadersVisibilityConverter { get; } = new UITableValueConverterGroup(new DataGridHeadersVisibilityConverter(), new UnnecessaryHeaderHidingConverter());

        #endregion

        #region UnloadResources

        /// <summary>
        /// This is a timer callback, which runs off the UI thread. Invoke marshals the unload onto
        /// the dispatcher at Send priority and blocks until it has finished.
        /// </summary>
        private void UnloadResources(object timer)
        {
            // The null-conditional skips the unload when no dispatcher is available.
            Dispatcher?.Invoke(() => { Unload(false); }, DispatcherPriority.Send);
        }

        #endregion

        #region Inner classes

        /// <summary>
        /// Base implementation for the drag and drop behavior.
        /// </summary>
        internal abstract class UITableDragDropProvider : IUIDragDropProvider
        {
            #region Constructors

            /// <summary>
            /// The protected constructor is used by concrete instances to set up the reference to the UITable.
            /// </summary>
            /// <param name="element">The UITable class to attach the subscriptions to.</param>
            protected UITableDragDropProvider(UITable element)
            {
                if (element == null)
                {
                    throw new ArgumentNullException("element");
                }

                _Element = element;
            }

            #endregion

            #region IUIDragDropProvider Members

            /// <summary>
            /// Gets the custom data format this drag drop provider supports.
            /// </summary>
            /// <value>The machine unique name of the data format.</value>
            public string DataFormat => "UITable.DataGridRows";

            /// <summary>
            /// Gets a reference to a control element. This is used for displaying a vehicle that is animated instead of the cursor.
            /// </summary>
            /// <value>A reference to a control element, for example a border element.</value>
            public UIElement Element
            {
                get
                {
                    return _Element;
                }
            }

            /// <summary>
            /// Gets the allowed effects for a drag operation. This list should not get modified during a drag operation.
            /// </summary>
            /// <value>The allowed drag and drop effects.</value>
            public DragDropEffects SupportedEffects
            {
                get
                {
                    return DragDropEffects.Move;
                }
            }

            #endregion

            #region Fields

            /// <summary>
            /// The UITable element this class references to.
            /// </summary>
            protected readonly UITable _Element;

            #endregion
        }
        #endregion


        internal sealed class UITableDragSourceProvider : UITableDragDropProvider, IUIDragSourceProvider
        {
            #region Fields

            private readonly IUIExtendedVisualTreeHelper _VisualTreeHelper;

            #endregion

            #region IUIDragSourceProvider Members

            /// <summary>
            /// Fires when the drag is started.
            /// Subscribe to this event to get a notification when the drag action can be displayed in the UI.
            /// </summary>
            public event EventHandler DragStarted;

            /// <summary>
            /// Fires when the drag is finished.
            /// </summary>
            public event EventHandler<DragAction> DragFinished;

            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="UITableDragSourceProvider"/> class.
            /// Attaches all required event handler to the <see href="Element" />.
            /// </summary>
            /// <param name="element">The UITable class to attach the subscriptions to.</param>
            public UITableDragSourceProvider(UITable element) : this(element, new UIExtendedVisualTreeHelperWrapper()) { }

            /// <summary>
            /// Initializes a new instance of the <see cref="UITableDragSourceProvider"/> class. Used for tests only.
            /// Attaches all required event handler to the <see href="Element" />.
            /// </summary>
            /// <param name="element">The UITable class to attach the subscriptions to.</param>
            /// <param name="visualTreeHelper">The <see cref="IUIExtendedVisualTreeHelper"/> to use.</param>
            internal UITableDragSourceProvider(UITable element, IUIExtendedVisualTreeHelper visualTreeHelper) : base(element)
            {
                _VisualTreeHelper = visualTreeHelper;
            }
            #endregion

            #region IUIDragSourceProvider Members

            /// <summary>
            /// Instructs the subscriber to create a data object for the drag operation. This method should return null, if no drag operation can take place
            /// on the drag point.
            /// </summary>
            /// <param name="startPoint">The drag start point in device coordinates.</param>
            /// <param name="e">The origin event args for the drag operation.</param>
            /// <param name="visualFeedbackElement">The visual feedback is given while dragging. It could for example animate an arrow that is positioned
            /// at the mouse cursor.</param>
            /// <returns>An <see cref="IDataObject"/> if the drag action can take place, otherwise null.</returns>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Operators are null-save")]
            public IDataObject BeginDrag(Point startPoint, InputEventArgs e, out UIElement visualFeedbackElement)
            {
                visualFeedbackElement = null;
                // Dragging is refused while a cell is being edited (a null edit state counts as
                // not editing) or when drag and drop is switched off for the table.
                if ((e == null) || _Element.IsInEditMode.GetValueOrDefault() || !_Element.IsDragAndDropAllowed)
                {
                    return null;
                }

                // A press on the row expander button, or on anything inside it, must toggle the
                // row rather than start a drag.
                ToggleButton expander = e.OriginalSource as ToggleButton ?? _VisualTreeHelper.FindAncestor<ToggleButton>(e.OriginalSource as UIElement);
                if ((expander != null) && expander.Name.Equals(ExpanderControlName, StringComparison.InvariantCulture))
                {
                    return null;
                }

                // Only presses inside a row can start a drag. Headers and empty grid space return
                // null.
                DataGridRow row = _VisualTreeHelper.FindAncestor<DataGridRow>(e.OriginalSource as UIElement);
                if (row == null)
                {
                    return null;
                }

                UITableDragInfo dragData = CollectDataToDrag();
                // A dragged parent carries its descendants with it, so selected descendants are
                // dropped from the list to avoid moving them twice. This step also computes the
                // common-ancestor information used by CanMove.
                RemoveChildrenIfParentIsDragged(dragData);
                // If every selected item is unavailable for drag and drop, nothing is dragged.
                if (dragData.DraggedItems.Count > 0)
                {
                    // The items are ordered by their hierarchical id, so they are inserted and
                    // removed in table order rather than in selection order.
                    dragData.OrderItemsById();
                    OnDragStarted();
                    return new DataObject(DataFormat, dragData);
                }

                return null;
            }

            /// <summary>
            /// Instructs the subscriber to do some cleanup operations after the drag and drop operation finished.
            /// </summary>
            /// <param name="effect">The actually applied drag and drop move effect.</param>
            /// <param name="draggedData">The data object which was fed with data during the <see cref="IUIDragSourceProvider.BeginDrag"/>
            /// method call.</param>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Operators are null-save")]
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Operators are null-save")]
            public bool EndDrag(DragDropEffects effect, IDataObject draggedData)
            {
                // If the data was not produced by this provider's format, nothing is removed from
                // the source.
                if ((draggedData == null) || !draggedData.GetDataPresent(DataFormat))
                {
                    OnDragFinished(DragAction.Cancel);
                    return false;
                }

                // Source items are only removed when the drop reported a move. Any other effect
                // leaves the source unchanged and counts as a cancel.
                if (effect.HasFlag(DragDropEffects.Move))
                {
                    UITableDragInfo dragData = draggedData.GetData(DataFormat) as UITableDragInfo;
                    RemoveDraggedItemsFromSource(dragData?.DraggedItems);
                    OnDragFinished(DragAction.Drop);
                    return true;
                }

                OnDragFinished(DragAction.Cancel);
                return false;
            }

            #endregion

            #region Methods

            private UITableDragInfo CollectDataToDrag()
            {
                List<UITableItemDragInfo> dragItems = new List<UITableItemDragInfo>();

                // When the table has no multi-selection collection, the single selected item is
                // used. A null SelectedItem is skipped in the loop.
                IEnumerable selectedItems = _Element.SelectedItems ?? new List<object> { _Element.SelectedItem };
                foreach (object item in selectedItems)
                {
                    ItemData itemData;
                    // Items without an ItemData entry, or marked as not available for drag and
                    // drop, are silently left out of the drag.
                    if (item != null && _Element._ItemToItemDataDictionary.TryGetValue(item, out itemData) && itemData.IsDragAndDropAvailable)
                    {
                        dragItems.Add(new UITableItemDragInfo(itemData));
                    }
                }

                return new UITableDragInfo(dragItems, false);
            }

            /// <summary>
            /// Removes each item from dragData.DraggedItems if it has a parent item in dragData.DraggedItems
            /// </summary>
            /// <param name="dragData">The dragged data</param>
            private static void RemoveChildrenIfParentIsDragged(UITableDragInfo dragData)
            {
                // sameAncestor is tri-state: null means no item has been checked yet, true means
                // all items checked so far share one ancestor, and false means they differ.
                bool? sameAncestor = null;
                ItemData ancestor = null;

                // The loop iterates over a copy, because items are removed from DraggedItems while
                // it runs.
                foreach (UITableItemDragInfo item in dragData.DraggedItems.ToList())
                {
                    // Root-level items (level 0) have no parent that could also be dragged, so
                    // they only take part in the ancestor check.
                    if (item.Data.HierarchyLevel == 0)
                    {
                        sameAncestor = HasSameAncestor(sameAncestor, item, ref ancestor);
                    }
                    else if (dragData.DraggedItems.Any(c => c != item && item.Data.IsChildOf(c.Data)))
                    {
                        dragData.DraggedItems.Remove(item);
                    }
                    else
                    {
                        sameAncestor = HasSameAncestor(sameAncestor, item, ref ancestor);
                    }
                }

                // An empty list leaves sameAncestor null, which counts as no common ancestor.
                dragData.ItemsHaveCommonAncestor = sameAncestor.HasValue && sameAncestor.Value;
                if (dragData.ItemsHaveCommonAncestor)
                {
                    // For root-level items the common ancestor is null, which CanMove treats as
                    // the table's own ItemsSource.
                    dragData.CommonAncestor = ancestor;
                }
            }

            private static bool? HasSameAncestor(bool? sameAncestor, UITableItemDragInfo item, ref ItemData ancestor)
            {
                // Once a mismatch sets the value to false, it stays false for all later items.
                if (!sameAncestor.HasValue)
                {
                    // First item, we found an ancestor where all dragged items should share
                    ancestor = item.Data.Ancestor;
                    sameAncestor = true;
                }
                else if (sameAncestor.GetValueOrDefault())
                {
                    // For all subsequent items, determine if they share the same ancestor
                    sameAncestor = ancestor == item.Data.Ancestor;
                }

                return sameAncestor;
            }

            /// <summary>
            /// Items with a parent are removed through that parent. Root items are removed from
            /// ItemsSource only when it is an IList; otherwise the root collection is left
            /// untouched.
            /// </summary>
            private void RemoveDraggedItemsFromSource(IList<UITableItemDragInfo> draggedItems)
            {
                foreach (UITableItemDragInfo info in draggedItems)
                {
                    object item = info.Item;
                    ItemData parent = info.Data.Ancestor;
                    if (parent != null)
                    {
                        parent.RemoveItem(info.Item);
                    }
                    else
                    {
                        IList list = _Element.ItemsSource as IList;
                        list?.Remove(item);
                    }
                }
            }

            private void OnDragStarted()
            {
                DragStarted?.Invoke(this, EventArgs.Empty);
            }

            private void OnDragFinished(DragAction action)
            {
                DragFinished?.Invoke(this, action);
            }

            #endregion

            #region Inner class ItemIndexComparer

            /// <summary>
            /// Compares lists of integers in ascending order. The first entry within the common length which is not the same determines the result.
            /// If all entries within the common length are equal, the comparer returns 0.
            /// </summary>
            internal class ItemIndexComparer : System.Collections.Generic.IComparer<IList<int>>
            {
                #region Fields

                /// <summary>
                /// The comparer object to use for integer comparison.
                /// </summary>
                private readonly System.Collections.Comparer _Comparer = new System.Collections.Comparer(System.Globalization.CultureInfo.InvariantCulture);

                #endregion

                #region IComparer<IEnumerable<int>> Members

                /// <summary>
                /// Compares lists of integers and returns a value indicating whether one is less than, equal to, or greater than the other.
                /// </summary>
                /// <param name="x">First object to compare.</param>
                /// <param name="y">Second object to compare.</param>
                /// <returns>
                /// Less than zero if <paramref name="x" /> is less than <paramref name="y" />, zero if
                /// <paramref name="x" /> equals <paramref name="y" />, greater than
                /// zero if <paramref name="x" /> is greater than <paramref name="y" />.
                /// </returns>
                [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
                    Justification = "Null-safe operations")]
                [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1",
                    Justification = "Null-safe operations")]
                public int Compare(IList<int> x, IList<int> y)
                {
                    // A null list sorts before any non-null list.
                    if (x == null && y == null)
                    {
                        return 0;
                    }

                    if (x == null)
                    {
                        return -1;
                    }

                    if (y == null)
                    {
                        return 1;
                    }

                    // Only the common prefix of the two lists is compared. For example, [1,2] and
                    // [1,2,5] compare as equal.
                    int maxCount = x.Count >= y.Count ? y.Count : x.Count;
                    int intX = -1, intY = -1;
                    if (maxCount > 0)
                    {
                        // The loop body is empty; the work happens in the increment step. Each
                        // step loads the next pair of entries, and the loop stops after the first
                        // pair that differs. For example, [1,2] against [1,3] ends with 2 against
                        // 3 and gives -1. Two empty lists keep the initial -1 and -1, so they
                        // compare as 0.
                        for (int i = 0; intX == intY && i < maxCount; intX = x[i], intY = y[i], i++)
                        {
                        }
                    }

                    return _Comparer.Compare(intX, intY);
                }

                #endregion
            }

            #endregion
        }
        internal sealed partial class UITableDragTargetProvider : UITableDragDropProvider, IUIDragTargetProvider
        {
            #region Constants

            /// <summary>
            /// A collapsed row has to be hovered for this many milliseconds during a drag before it
            /// expands.
            /// </summary>
            private const double _MOUSE_HOVER_TIME_EXPAND_ON_DRAG = 750;

            #endregion

            #region Fields

            private DataGridRow _CurrentRow;

            private AdornerLayer _AdornerLayer;

            private AdornerPosition _AdornerPosition;

            private UIFrameworkElementAdorner _Adorner;

            private readonly IUIExtendedVisualTreeHelper _VisualTreeHelper;

            #endregion

            #region IUIDragTargetProvider Members

            /// <summary>
            /// Fires when dragging is finished. Should be used to let the user know that a drop has taken place.
            /// </summary>
            public event EventHandler<DragAction> DropFinished;

            /// <summary>
            /// Fires when the visual scene is entered by the drag action.
            /// </summary>
            public event EventHandler DragEntered;

            /// <summary>
            /// Fires when the visual scene is left by the drag action but the drag has not been cancelled.
            /// </summary>
            public event EventHandler DragLeft;

            /// <summary>
            /// Fires while the drag action moves over the visual scene.
            /// </summary>
            public event EventHandler<Point> DraggingOver;
            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="UITableDragTargetProvider"/> class.
            /// Attaches all required event handler to the <see href="Element" />.
            /// </summary>
            /// <param name="element">The UITable class to attach the subscriptions to.</param>
            public UITableDragTargetProvider(UITable element) : this(element, new UIExtendedVisualTreeHelperWrapper()) { }

            /// <summary>
            /// Initializes a new instance of the <see cref="UITableDragTargetProvider"/> class. Used for tests only.
            /// Attaches all required event handler to the <see href="Element" />.
            /// </summary>
            /// <param name="element">The UITable class to attach the subscriptions to.</param>
            /// <param name="visualTreeHelper">The <see cref="IUIExtendedVisualTreeHelper"/> to use.</param>
            internal UITableDragTargetProvider(UITable element, IUIExtendedVisualTreeHelper visualTreeHelper) : base(element)
            {
                _VisualTreeHelper = visualTreeHelper;
            }
            #endregion

            /// <summary>
            /// Holds timings for the mouse hover over a non-expanding data row while doing a drag and drop operation
            /// </summary>
            private readonly Stopwatch _HoverTimer = new Stopwatch();

            #region IUIDragTargetProvider implementation

            /// <summary>
            /// Determines the drag and drop effect that is possible at the specified drop point.
            /// </summary>
            /// <param name="dropPoint">The drop point to inspect in device coordinates.</param>
            /// <param name="args">The origin drag and drop event args.</param>
            /// <returns>
            /// <see cref="DragDropEffects.Move" /> if the dragged data can be dropped, <see cref="DragDropEffects.None" /> otherwise.
            /// </returns>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1",
                Justification = "Arguments will not be null")]
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2",
                Justification = "DataObject is never null as it is checked before")]
            public DragDropEffects CanDrop(Point dropPoint, DragDropEffects availableEffects, DragEventArgs args, ref UIElement visualFeedbackElement)
            {
                if ((args == null) || (args.Data == null) || !args.Data.GetDataPresent(DataFormat) || !_Element.IsDragAndDropAllowed || (_Element.ItemsSource == null))
                {
                    // With no usable drag data, the row is passed as null, so any visible
                    // insertion marker is removed.
                    UpdateVisualTableEffect(args, null);
                    return DragDropEffects.None;
                }

                DataGridRow row = _VisualTreeHelper.FindAncestor<DataGridRow>(args.OriginalSource as UIElement);
                UpdateVisualTableEffect(args, row);

                // Only moves are supported, matching SupportedEffects.
                if (!availableEffects.HasFlag(DragDropEffects.Move))
                {
                    return DragDropEffects.None;
                }

                UITableDragInfo dragData = args.Data.GetData(DataFormat) as UITableDragInfo;
                if (dragData == null || dragData.DraggedItems.Count == 0)
                {
                    return DragDropEffects.None;
                }

                // Moving onto a different row, or off all rows, restarts the hover timing, so time
                // spent on one row never counts towards another.
                if (_CurrentRow == null || !_CurrentRow.Equals(row))
                {
                    _CurrentRow = row;
                    _HoverTimer.Reset();
                }

                if (_CurrentRow == null)
                {
                    _HoverTimer.Stop();
                }
                else
                {
                    ItemData dropTargetItem = GetCurrentDropTargetItemData();
                    bool dropTargetIsNotDragAndDropAvailable = dropTargetItem == null || !dropTargetItem.IsDragAndDropAvailable;
                    // Center means the items would be dropped as children of the target, which is
                    // not allowed when the target has no Children collection.
                    bool addingItemsToChildLessItemIsNotAllowed = dropTargetItem != null && dropTargetItem.Children == null && _AdornerPosition == AdornerPosition.Center;
                    if (dropTargetIsNotDragAndDropAvailable || addingItemsToChildLessItemIsNotAllowed)
                    {
                        return DragDropEffects.None;
                    }

                    // The stopwatch only runs while the pointer stays on the same collapsed row.
                    // CanDrop is called repeatedly during the drag, so the elapsed time
                    // accumulates across those calls.
                    if (!dropTargetItem.IsExpanded)
                    {
                        _HoverTimer.Start();
                        if (_HoverTimer.Elapsed.TotalMilliseconds > _MOUSE_HOVER_TIME_EXPAND_ON_DRAG)
                        {
                            // Expanding the row reveals its children as further drop targets while
                            // the drag continues.
                            dropTargetItem.IsExpanded = true;
                            _HoverTimer.Stop();
                        }
                    }

                    // A drop is refused on a row that is itself being dragged, or on any row below
                    // a dragged item in the hierarchy, so that an item cannot be moved into its
                    // own subtree.
                    if (dragData.DraggedItems.Any(i => i.Data == dropTargetItem || dropTargetItem.IsChildOf(i.Data)))
                    {
                        return DragDropEffects.None;
                    }
                }

                // Dropping over empty table space (no current row) is allowed; GetDropTargetObject
                // appends such items to the end of the root list.
                return DragDropEffects.Move;
            }

            /// <summary>
            /// Gets a value indicating whether the information at the specified drop point suggests the use of a drag
            /// move instead of a drag copy operation.
            /// There are two possibilities for copy:
            /// (a) Add items to end of hierarchy (( (for example, put a node after another node in a list))).
            /// (b) Add items after the last item with the same parent item
            /// The first case should be always possible, The second needs to check if there was already an item added
            /// </summary>
            /// <param name="args">The origin drag and drop event args.</param>
            /// <returns>
            /// <c>true</c> if the drag operation should not copy but move the data, <c>false</c> otherwise.
            /// </returns>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1",
                Justification = "Only called by DataGridDragListenerBehavior, that is null-safe")]
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
                Justification = "Only called by DataGridDragListenerBehavior, that is null-safe")]
            public bool CanMove(DragEventArgs args)
            {
                UITableDragInfo dragData = args.Data.GetData(DataFormat) as UITableDragInfo;
                ItemData dropTargetItem = GetCurrentDropTargetItemData();

                // A move is only possible when all dragged items share one parent. Otherwise the
                // drop falls back to inserting.
                if (dragData == null || !dragData.ItemsHaveCommonAncestor)
                {
                    return false;
                }

                if (dropTargetItem != null)
                {
                    // Above or below a sibling that has a Children collection, the items are
                    // inserted rather than moved.
                    bool addingItemsToChildLessItemIsNotAllowed = dropTargetItem.Ancestor == dragData.CommonAncestor && (_AdornerPosition == AdornerPosition.Bottom || _AdornerPosition == AdornerPosition.Top) && dropTargetItem.Children != null;
                    if (addingItemsToChildLessItemIsNotAllowed)
                    {
                        return false;
                    }
                }

                // Add items after the last item with the same parent item
                if (dragData.ItemsHaveCommonAncestor && dropTargetItem?.Ancestor == dragData.CommonAncestor && dragData.CommonAncestor == null)
                {
                    Type itemsSourceType = _Element.ItemsSource?.GetType();
                    return TypeHelpers.IsAssignableFromGenericType(typeof(ObservableCollection<>), itemsSourceType);
                }

                // A move also applies when dropping on the shared parent itself (as a child, or
                // below it), or on a sibling at the center or bottom position. Dropping above a
                // sibling is always handled as an insert.
                bool dropTargetIsTheCommonParent = dropTargetItem != null && dropTargetItem == dragData.CommonAncestor && (_AdornerPosition == AdornerPosition.Bottom || _AdornerPosition == AdornerPosition.Center);
                bool dropTargetHasCommonParent = dropTargetItem != null && dropTargetItem.Ancestor == dragData.CommonAncestor && _AdornerPosition != AdornerPosition.Top;
                return dropTargetHasCommonParent || dropTargetIsTheCommonParent;
            }

            /// <summary>
            /// Checks the drop position for the current hover position. If the the drop position is acceptable the position must be returned.
            /// If the drop position is not acceptable from [self.listeningElement] this method should return null.
            /// </summary>
            /// <param name="dropPoint">The drop point to inspect in device coordinates.</param>
            /// <param name="effect">The previously calculated desired drop effect, determined in the method
            /// <see cref="IUIDragTargetProvider.CanDrop" />. Before calling the
            /// <see cref="IUIDragTargetProvider.Drop" /> method, the user can hold a specific key combination to change
            /// the effect.</param>
            /// <param name="args">The origin drag and drop event args.</param>
            /// <returns>The object describing the boundaries of the current drop target location.</returns>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Operators are null-save")]
            public object GetDropTargetObject(Point dropPoint, DragDropEffects effect, DragEventArgs args)
            {
                UITableDragInfo dragData = args.Data.GetData(DataFormat) as UITableDragInfo;
                DataGridRow row = ExtendedVisualTreeHelper.FindAncestor<DataGridRow>(args.OriginalSource as UIElement);
                ItemData dropTargetItem = null;
                int insertionIndex = 0;

                // Over a row, the index is computed relative to that row's position. Over empty
                // space, the index is the end of the root list, and the target item stays null.
                if (row != null && _Element._ItemToItemDataDictionary.TryGetValue(row.Item, out dropTargetItem))
                {
                    insertionIndex = GetDropTargetIndex(dropTargetItem, dragData?.DraggedItems.FirstOrDefault()?.Data?.Table, CanMove(args));
                }
                else if (_Element.ItemsSource is IList rootList)
                {
                    insertionIndex = rootList.Count;
                }

                DropTargetInfo targetInfo = new DropTargetInfo(dropTargetItem, insertionIndex);
                return targetInfo;
            }

            /// <summary>
            /// Instructs the subscriber to drop the requested item at the specified position. This method is typically called during a
            /// MouseUp event.
            /// Subscribers should execute all target specific clean-up operations. Things like storing the target object position to an element
            /// or calling the given ICommand object should be executed at this time.
            /// </summary>
            /// <param name="dropPoint">The drop point to inspect in device coordinates.</param>
            /// <param name="effect">The previously calculated desired drop effect, determined in the method
            /// <see cref="IUIDragTargetProvider.CanDrop" />. Before calling the
            /// <see cref="IUIDragTargetProvider.Drop" /> method, the user can hold a specific key combination to change
            /// the effect.</param>
            /// <param name="args">The origin drag and drop event args.</param>
            /// <param name="targetObject">The target position for the drop action. This is determined by calling the
            /// method <see cref="IUIDragTargetProvider.GetDropTargetObject" />.</param>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Operators are null-save")]
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "Operators are null-save")]
            public void Drop(Point dropPoint, DragDropEffects effect, DragEventArgs args, object targetObject)
            {
                DropTargetInfo dropTargetInfo = targetObject as DropTargetInfo;
                DragAction action = DragAction.Cancel;
                if (effect.HasFlag(DragDropEffects.Move) && dropTargetInfo != null)
                {
                    UITableDragInfo dragData = args.Data.GetData(DataFormat) as UITableDragInfo;

                    // Move and insert use the same target index. GetDropTargetIndex already
                    // adjusts it for the move-or-insert decision that CanMove returns here.
                    if (CanMove(args))
                    {
                        MoveDraggedItems(dropTargetInfo, dragData);
                    }
                    else
                    {
                        InsertDraggedItems(dropTargetInfo, dragData?.DraggedItems);
                    }

                    action = DragAction.Drop;
                }

                OnDropFinished(action);
                DetachAdorner();
                // The current row is cleared so that the next drag starts its hover timing from
                // scratch.
                _CurrentRow = null;
            }

            /// <summary>
            /// Give feedback to the subscriber that the drop point has entered the drop scene of this behavior.
            /// </summary>
            /// <param name="enterPoint">The point the user just entered the drop suface of [self.listeningElement] with.</param>
            /// <param name="args">The drag point in device coordinates.</param>
            public void EnterDrag(Point enterPoint, DragEventArgs args)
            {
                OnDragEntered();
            }

            /// <summary>
            /// Give feedback to the subscriber that the drop point has left the drop scene of this behavior.
            /// </summary>
            /// <param name="leavePoint">The point the user just left the drop suface of [self.listeningElement] with.</param>
            /// <param name="args">The drag point in device coordinates.</param>
            public void LeaveDrag(Point leavePoint, DragEventArgs args)
            {
                OnDragLeft();
            }

            /// <summary>
            /// Gives feedback to the subscriber that the drag action moves over the drop scene of this behavior.
            /// </summary>
            /// <param name="dragPoint">The drag point</param>
            public void DragOver(Point dragPoint)
            {
                OnDragOver(dragPoint);
            }

            /// <summary>
            /// Instructs the provider to remove an attached adorner layer. Without removing, the adorner will hover when no grid is
            /// on the scene.
            /// </summary>
            public void ClearAdornerLayer()
            {
                DetachAdorner();
                // The layer is cleared so that the next drag looks it up again from the row it is
                // over.
                _AdornerLayer = null;
            }

            #endregion

            #region Methods

            /// <summary>
            /// Provides an instance of a row the mouse is currently hovering over.
            /// </summary>
            /// <returns>An <see cref="ItemData"/> containing the data.</returns>
            private ItemData GetCurrentDropTargetItemData()
            {
                if (_CurrentRow == null)
                {
                    return null;
                }

                // The item is resolved from the row container every time, because recycled rows
                // can show a different item than before.
                var item = _Element._DataGrid?.ItemContainerGenerator.ItemFromContainer(_CurrentRow);
                if (item == null)
                {
                    return null;
                }

                ItemData targetItem;
                if (!_Element._ItemToItemDataDictionary.TryGetValue(item, out targetItem))
                {
                    return null;
                }

                return targetItem;
            }

            /// <summary>
            /// Determines the exact insert position inside the parent's children collection.
            /// </summary>
            /// <param name="dropTargetItem">An <see cref="ItemData"/> containing the data of the target item (the item the mouse currently is hovering)</param>
            /// <param name="dragSource">The <see cref="UITable"/> the item dragging started in.</param>
            /// <param name="canMove">Indicates whether the item is only moved or inserted as a new child</param>
            /// <returns>The Insert position inside the parent's children collection</returns>
            private int GetDropTargetIndex(ItemData dropTargetItem, UITable dragSource, bool canMove)
            {
                // The last entry of the id is the target's position among its siblings. For
                // example, id [2,4] gives 4.
                int insertionIndex = dropTargetItem.Id.Indexes.Last();
                Func<int, bool> isItemSelected = null;
                if (dropTargetItem.Ancestor != null)
                {
                    isItemSelected = (index) =>
                    {
                        return dropTargetItem.Ancestor.Children[index].IsSelected;
                    };
                }
                else
                {
                    IEnumerable rootItems = _Element.ItemsSource;
                    IList rootList = rootItems as IList;
                    if (rootList != null)
                    {
                        isItemSelected = (index) =>
                        {
                            return _Element._ItemToItemDataDictionary[rootList[index]].IsSelected;
                        };
                    }
                }

                // For an insert within the same table, the selected siblings at or before the
                // target are removed from the source afterwards (in EndDrag), so the index is
                // shifted down once for each of them. For example, with a target at 5 that is not
                // selected and siblings 1 and 3 selected, the index becomes 3. A selected target
                // starts the count at 4.
                if (_Element == dragSource && !canMove)
                {
                    int outPosition = dropTargetItem.IsSelected ? insertionIndex - 1 : insertionIndex;
                    for (int itemPosition = outPosition; itemPosition >= 0; itemPosition--)
                    {
                        // For a root-level target whose ItemsSource is not an IList there is no
                        // lookup, and the index is left unshifted.
                        if (isItemSelected != null && isItemSelected(itemPosition))
                        {
                            insertionIndex--;
                        }
                    }
                }

                return insertionIndex;
            }

            /// <summary>
            /// Updates the visuals of the UITable while dragging based on the position of the mouse cursor.
            /// </summary>
            /// <param name="e">The event args containing the <see cref="M:System.Windows.DragEventArgs.GetPosition" /> cursor position.</param>
            /// <param name="row">The <see cref="T:System.Windows.Controls.DataGridRow" /> the mouse cursor is currently over.</param>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Call already checks for null values")]
            private void UpdateVisualTableEffect(DragEventArgs e, DataGridRow row)
            {
                if (row == null)
                {
                    DetachAdorner();
                    if (e != null)
                    {
                        // Handled stops the event from reaching the bindings while the pointer is
                        // not over a valid drop row.
                        e.Handled = true; // Prevent calling the bindings
                    }

                    return;
                }

                Point ptMouse = e.GetPosition(row);
                double currentRowHeight = row.ActualHeight;
                // The row is split into bands. For example, a row 20 high gives Top below 5,
                // Bottom above 15 and Center in between.
                double lowerResizeBound = currentRowHeight / 4.0; // Lower resize position or move position between
                double upperResizeBound = currentRowHeight * 0.75; // Upper resize position or move position between

                object newItem = _Element._DataGrid?.ItemContainerGenerator.ItemFromContainer(row);
                if (newItem == null)
                {
                    DetachAdorner();
                    e.Handled = true; // Prevent calling the bindings
                    return;
                }

                ItemData itemData;
                if (!_Element._ItemToItemDataDictionary.TryGetValue(newItem, out itemData) || !itemData.IsDragAndDropAvailable)
                {
                    DetachAdorner();
                    e.Handled = true; // Prevent calling the bindings
                    return;
                }

                // NaN is the default offset. The first row gets 0 and the last row gets -1, unless
                // the marker is at the opposite edge, which is reset further down.
                double adornerYOffset = double.NaN;
                if (_Element._SortedDataGridItems.Cast<object>().First() == newItem)
                {
                    adornerYOffset = 0;
                }
                else if (_Element._SortedDataGridItems.Cast<object>().Last() == newItem)
                {
                    adornerYOffset = -1;
                }

                if (_AdornerLayer == null)
                {
                    _AdornerLayer = AdornerLayer.GetAdornerLayer(row);
                }

                // The marker is rebuilt on every call, so it always follows the current row and
                // position.
                if (_Adorner != null)
                {
                    DetachAdorner();
                }

                if (ptMouse.Y < lowerResizeBound)
                {
                    _AdornerPosition = AdornerPosition.Top;
                    if (_Element._SortedDataGridItems.Cast<object>().Last() == newItem)
                    {
                        adornerYOffset = double.NaN;
                    }
                }
                else if (ptMouse.Y > upperResizeBound)
                {
                    _AdornerPosition = AdornerPosition.Bottom;
                    if (_Element._SortedDataGridItems.Cast<object>().First() == newItem)
                    {
                        adornerYOffset = double.NaN;
                    }
                }
                else
                {
                    _AdornerPosition = AdornerPosition.Center;
                }

                // Below an expanded row with children, the marker is indented to the child level.
                // Everywhere else it uses the row's own level. For example, id [2,0] gives level 2
                // or level 1.
                int hierarchyLevel = itemData.Any() && itemData.IsExpanded && _AdornerPosition == AdornerPosition.Bottom ? itemData.Id.Indexes.Count : (itemData.Id.Indexes.Count - 1);

                AttachAdorner(row, adornerYOffset, hierarchyLevel);
            }
            #endregion
        }

    }
}
