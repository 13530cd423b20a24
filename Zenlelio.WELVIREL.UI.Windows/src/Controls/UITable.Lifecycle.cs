/*
 * Manages the life of a UITable: it connects the DataGrid found in the control template, handles
 * load and unload with a delayed release of data, and reacts to changes of columns, ItemsSource
 * and HighlightedItems. OnApplyTemplate detaches any earlier grid, finds the new one, binds it
 * one-way to this control's properties and subscribes its events. The flags _IsLoaded and
 * _IsTemplateApplied are shared by OnLoaded, OnUnloaded and OnApplyTemplate, and they decide when
 * UpdateDeferredInitializedValues runs. OnUnloaded starts a one-shot timer whose callback calls
 * Unload on the dispatcher; Unload saves the selection as weak references before clearing data. A
 * later OnLoaded either cancels that timer or restores the saved selection, and Dispose forces
 * Unload at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Threading;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Data;
using System.Linq;
using System.Globalization;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using System.Threading;
using System.Text;
using System.Windows.Automation.Peers;
using System.Xml.Serialization;
using System.Windows.Shell;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UITable : Control, IDisposable
    {

        /// <summary>
        ///     Execute after control has been loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A pending timer means the control is loaded again before ReleaseResourcesDelay has
            // passed. Disposing and nulling it makes Unload return early, because Unload does
            // nothing when _UnloadTimer is null and isForce is false, so the data kept in memory
            // is reused.
            if (_UnloadTimer != null)
            {
                _UnloadTimer.Dispose();
                _UnloadTimer = null;
            }
            else if (_IsFirstTimeLoaded && !_IsLoaded && DataContext != null)
            {
                // This branch runs on a reload after Unload has already run, since the timer is
                // then null and _IsLoaded is false. Setting DataContext to null and back raises
                // two DataContext changes, so every binding that depends on it is evaluated again.
                var value = DataContext;
                DataContext = null;
                DataContext = value;
            }

            // From here on, every later load that finds no pending timer takes the rebind branch
            // above.
            _IsFirstTimeLoaded = true;

            // Unload sets these weak references only when SelectedItem was not null, so the saved
            // list is only looked at inside this check. Items that were garbage collected in the
            // meantime are skipped rather than restored.
            if (_UnloadedSelectedItem != null)
            {
                if (_UnloadedSelectedItem.IsAlive)
                {
                    // Example: Unload saved SelectedItem A and the list [A, B]. A is assigned
                    // again and added to SelectedItemsList if missing, and B is added by the loop
                    // below.
                    SelectedItem = _UnloadedSelectedItem.Target;

                    if (SelectedItem != null && SelectedItemsList != null && !SelectedItemsList.Contains(SelectedItem))
                    {
                        SelectedItemsList.Add(SelectedItem);
                    }
                }

                // Both saved references are dropped after use, so a later load without an unload
                // in between restores nothing.
                _UnloadedSelectedItem = null;

                if (_UnloadedSelectedItems != null)
                {
                    if (SelectedItemsList != null)
                    {
                        _UnloadedSelectedItems.ForEach(wr =>
                        {
                            if (wr.IsAlive)
                            {
                                var item = wr.Target;

                                if (!SelectedItemsList.Contains(item))
                                {
                                    SelectedItemsList.Add(item);
                                }
                            }
                        });
                    }

                    _UnloadedSelectedItems.Clear();
                    _UnloadedSelectedItems = null;
                }

                // If the saved primary item was collected but others survived, the first entry of
                // SelectedItemsList becomes SelectedItem. Example: A collected and B alive gives
                // SelectedItem = B.
                if (SelectedItem == null && SelectedItemsList != null && SelectedItemsList.Count > 0)
                {
                    SelectedItem = SelectedItemsList[0];
                }
            }

            // The null check on _OldSelectedItemsReference keeps repeated loads from subscribing
            // twice. The weak reference records which collection got the handler so OnUnloaded can
            // detach it without keeping that collection alive.
            var oldSelectedItemsReference = SelectedItems as INotifyCollectionChanged;

            if (_OldSelectedItemsReference == null && oldSelectedItemsReference != null)
            {
                _OldSelectedItemsReference = new WeakReference<INotifyCollectionChanged>(oldSelectedItemsReference);
                oldSelectedItemsReference.CollectionChanged += OnSelectedItemsCollectionChanged;
            }

            // Everything below runs once per load/unload cycle, since only OnUnloaded and Unload
            // set _IsLoaded back to false.
            if (_IsLoaded)
            {
                return;
            }

            _IsLoaded = true;

            // Before a template has been applied _DataGrid is null and null is passed on.
            SubscribeColumnNotifiers(_DataGrid?.Columns);

            // Deferred values need both the template and the loaded state; whichever of OnLoaded
            // or OnApplyTemplate comes second triggers them. A template kept from before an
            // unload counts as applied again.
            if (_IsTemplateApplied || _DataGrid != null)
            {
                _IsTemplateApplied = true;
                UpdateDeferredInitializedValues();
            }
        }

        /// <summary>
        ///     Execute after control has been unloaded.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            INotifyCollectionChanged oldSelectedItemsReference = null;

            if (_OldSelectedItemsReference?.TryGetTarget(out oldSelectedItemsReference) ?? false)
            {
                // Detaches the handler added in OnLoaded from the SelectedItems collection,
                // provided it is still alive. Clearing the reference lets the next OnLoaded
                // subscribe again.
                oldSelectedItemsReference.CollectionChanged -= OnSelectedItemsCollectionChanged;
                _OldSelectedItemsReference = null;
            }

            (_UnloadTimer = new Timer(timer => Dispatcher?.Invoke(
                    DispatcherPriority.Send,
                    () => Unload())))
                .Change(ReleaseResourcesDelay, System.TimeSpan.Zero);

            // The timer created just above fires once after ReleaseResourcesDelay, because its
            // period is zero. Its callback runs on a thread-pool thread, so Unload is sent to the
            // UI dispatcher at Send priority. Resetting both flags makes the next OnLoaded run its
            // full path and trigger the deferred values again.
            _IsLoaded = false;
            _IsTemplateApplied = false;
        }

        /// <summary>
        ///     Disposes all data and removes event handler etc. from controls etc.
        /// </summary>
        public void Dispose()
        {
            // Invoke runs the body on the dispatcher thread and returns after it has finished; if
            // Dispatcher is null nothing happens. Removing the Loaded and Unloaded handlers first
            // keeps a later load from starting a new cycle, and isForce makes Unload release data
            // even when no timer is pending.
            Dispatcher?.Invoke(DispatcherPriority.Send,
                () =>
                {
                    Loaded -= OnLoaded;
                    Unloaded -= OnUnloaded;
                    Unload(true);
                });
        }

        /// <summary>
        ///     Called when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Reset so that the deferred initialization at the end of this method runs for the new
            // template.
            _IsTemplateApplied = false;

            // Clear bindings and event handler, and old _DataGrid instance, when a new template is applied

            if (_DataGrid != null)
            {
                // Removes the one-way bindings from the discarded grid, so it no longer follows
                // this control's properties.
                BindingOperations.ClearBinding(_DataGrid, DataGrid.HeadersVisibilityProperty);
                BindingOperations.ClearBinding(_DataGrid, DataGrid.AreRowDetailsFrozenProperty);
                BindingOperations.ClearBinding(_DataGrid, DataGrid.CanUserReorderColumnsProperty);
                BindingOperations.ClearBinding(_DataGrid, DataGrid.CanUserResizeColumnsProperty);
                BindingOperations.ClearBinding(_DataGrid, DataGrid.CanUserResizeRowsProperty);
                BindingOperations.ClearBinding(_DataGrid, DataGrid.ColumnHeaderStyleProperty);
                BindingOperations.ClearBinding(_DataGrid, DataGrid.FrozenColumnCountProperty);
                BindingOperations.ClearBinding(_DataGrid, DataGrid.AlternatingRowBackgroundProperty);
                BindingOperations.ClearBinding(_DataGrid, DataGrid.RowDetailsVisibilityModeProperty);

                // These removals match the subscriptions made further down, so a replaced grid
                // stops calling into this control.
                _DataGrid.BeginningEdit -= OnDataGridBeginningEdit;
                _DataGrid.CellEditEnding -= OnDataGridCellEditEnding;
                _DataGrid.PreparingCellForEdit -= OnDataGridPreparingCellForEdit;
                _DataGrid.PreviewKeyDown -= OnDataGridPreviewKeyDown;
                _DataGrid.PreviewMouseUp -= OnDataGridPreviewMouseUp;
                _DataGrid.MouseDoubleClick -= OnDataGridMouseDoubleClick;
                _DataGrid.Columns.CollectionChanged -= OnDataGridColumnsCollectionChanged;
                _DataGrid.SelectionChanged -= OnDataGridSelectionChanged;
                _DataGrid.ColumnDisplayIndexChanged -= OnDataGridColumnDisplayIndexChanged;
                _DataGrid.ColumnReordering -= OnColumnReordering;
                _DataGrid.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                _DataGrid.CurrentCellChanged -= OnDataGridCurrentCellChanged;

                // Unsubscribe of DataGrid ScrollChanged event should not be necessary but crashes without it!
                if (_ScrollViewer != null)
                {
                    _ScrollViewer.ScrollChanged -= OnDataGridScrollChanged;
                    _ScrollViewer = null;
                }

                // Drops the input bindings that were earlier moved onto the old grid.
                _DataGrid.InputBindings.Clear();

                // Edit state refers to cells of the old grid, so it is reset. IsInEditMode is
                // assigned again below from _IsInEditModeInitialization.
                IsInEditMode = null;
                CurrentEditCell = null;

                _DataGrid = null;
            }

            // In design mode only the cleanup of the old grid and the base call take place.
            base.OnApplyTemplate();

            if (_IsInDesignMode)
            {
                return;
            }

            // This is the only chance to trigger this method when all content is present and construct internal UITableColumn's
            ApplyTemplate();

            // Add initialized auto generated columns AFTER ApplyTemplate() call
            if (_AutoGeneratedColumnsInitialization != null)
            {
                _AutoGeneratedColumnsInitialization.ForEach(column =>
                {
                    if (!AutoGeneratedColumnsNamesSkipCollection.Contains(column.AutoGeneratedColumnName) &&
                        !Columns.Any(c => Equals(c.Header, column.Header)))
                    {
                        Columns.Add(column);
                    }
                });
                _AutoGeneratedColumnsInitialization.Clear();
                _AutoGeneratedColumnsInitialization = null;
            }
            // The template must contain a DataGrid under DataGridName; if it does not, or the part
            // has another type, the exception from UIExceptions is thrown.
            _DataGrid = GetTemplateChild(DataGridName) as DataGrid;

            if (_DataGrid == null)
            {
                throw UIExceptions.ThrowUITemplateKeyException(DataGridName, typeof(DataGrid));
            }

            // Initialize columns and rows
            OnColumnsCollectionChanged(Columns,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

            AutomationProperties.SetAutomationId(_DataGrid, AUTOMATIONID_DATAGRID);

            // The grid's DataContext is _DataGridItems, and the ItemsSource binding below has no
            // Source or Path, so the grid shows _DataGridItems itself and not ItemsSource
            // directly.
            _DataGrid.DataContext = _DataGridItems;
            // The inner grid draws no grid lines of its own, whatever UITable's
            // GridLinesVisibility is.
            _DataGrid.GridLinesVisibility = DataGridGridLinesVisibility.None;
            BindingOperations.SetBinding(_DataGrid, ItemsControl.ItemsSourceProperty, new Binding { Mode = BindingMode.OneWay });
            // HeadersVisibility needs a converter because UITable uses its own type for this
            // property. All these bindings are one-way, so changes made on the grid are never
            // written back to UITable.
            BindingOperations.SetBinding(_DataGrid, DataGrid.HeadersVisibilityProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath(HeadersVisibilityProperty),
                    Mode = BindingMode.OneWay,
                    Converter = new UITableHeadersVisibilityToDataGridHeaderVisibilityConverter()
                });
            // The remaining bindings copy each UITable property to the DataGrid property of the
            // same name without conversion.
            BindingOperations.SetBinding(_DataGrid, DataGrid.AreRowDetailsFrozenProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath(AreRowDetailsFrozenProperty),
                    Mode = BindingMode.OneWay
                });
            BindingOperations.SetBinding(_DataGrid, DataGrid.CanUserReorderColumnsProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath(CanUserReorderColumnsProperty),
                    Mode = BindingMode.OneWay
                });
            BindingOperations.SetBinding(_DataGrid, DataGrid.CanUserResizeColumnsProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath(CanUserResizeColumnsProperty),
                    Mode = BindingMode.OneWay
                });
            BindingOperations.SetBinding(_DataGrid, DataGrid.CanUserResizeRowsProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath(CanUserResizeRowsProperty),
                    Mode = BindingMode.OneWay
                });
            BindingOperations.SetBinding(_DataGrid, DataGrid.ColumnHeaderStyleProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath(ColumnHeaderStyleProperty),
                    Mode = BindingMode.OneWay
                });
            BindingOperations.SetBinding(_DataGrid, DataGrid.FrozenColumnCountProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath(FrozenColumnCountProperty),
                    Mode = BindingMode.OneWay
                });
            BindingOperations.SetBinding(_DataGrid, DataGrid.RowDetailsVisibilityModeProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath(RowDetailsVisibilityModeProperty),
                    Mode = BindingMode.OneWay
                });
            // The grid's ItemsSource binding uses this same default view of _DataGridItems, so its
            // currency events follow the grid's current item. If the view is not a
            // ListCollectionView the field is null and the handlers are not attached.
            _SortedDataGridItems = CollectionViewSource.GetDefaultView(_DataGridItems) as ListCollectionView;

            if (_SortedDataGridItems != null)
            {
                _SortedDataGridItems.CurrentChanging += OnSortedDataGridItemsChanging;
                _SortedDataGridItems.CurrentChanged += OnSortedDataGridItemsChanged;
            }

            // Subscribe/Handle events
            _DataGrid.BeginningEdit += OnDataGridBeginningEdit;
            _DataGrid.CellEditEnding += OnDataGridCellEditEnding;
            _DataGrid.PreparingCellForEdit += OnDataGridPreparingCellForEdit;
            _DataGrid.PreviewKeyDown += OnDataGridPreviewKeyDown;
            _DataGrid.PreviewMouseUp += OnDataGridPreviewMouseUp;
            _DataGrid.MouseDoubleClick += OnDataGridMouseDoubleClick;
            _DataGrid.Columns.CollectionChanged += OnDataGridColumnsCollectionChanged;
            _DataGrid.SelectionChanged += OnDataGridSelectionChanged;
            _DataGrid.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            _DataGrid.CurrentCellChanged += OnDataGridCurrentCellChanged;
            _DataGrid.ColumnDisplayIndexChanged += OnDataGridColumnDisplayIndexChanged;
            _DataGrid.ColumnReordering += OnColumnReordering;
            // When the grid has loaded, an empty Settings is filled with the current layout,
            // serialized by WriteXmlString. _IsSettingsLocked is true only while that write
            // happens. A non-empty Settings is applied to the grid by ReadXmlString instead.
            _DataGrid.Loaded += (s, e) =>
            {
                UpdateSeparators();
                if (string.IsNullOrEmpty(Settings))
                {
                    _IsSettingsLocked = true;
                    SetValue(SettingsProperty, WriteXmlString());
                    _IsSettingsLocked = false;
                }
                else
                {
                    ReadXmlString(Settings);
                }
            };
            // The scroll viewer is found by searching the grid's visual children for a
            // UIScrollViewer; when none is found, no scroll handling is attached.
            _ScrollViewer = GetVisualChild(_DataGrid, typeof(UIScrollViewer)) as UIScrollViewer;

            if (_ScrollViewer != null)
            {
                _ScrollViewer.ScrollChanged += OnDataGridScrollChanged;
            }

            // Add UITable's local InputBindings to the local DataGrid InputBindings
            for (var index = InputBindings.Count - 1; index >= 0; --index)
            {
                var inputBinding = InputBindings[index];
                _DataGrid.InputBindings.Add(inputBinding);
                InputBindings.Remove(inputBinding);
            }

            // Initialize current edit cell
            if (CurrentEditCell != null)
            {
                // A CurrentEditCell set before the template existed is replayed here with null as
                // the old value, so the new grid is brought to that state.
                OnCurrentEditCellChanged(null, CurrentEditCell);
            }

            // A value set before the template existed wins; without one, edit mode is off.
            IsInEditMode = _IsInEditModeInitialization ?? false;

            // Trigger deferred initialized property changed handling NOT until _DataGrid is initialized,
            // because the current values of property IsSearchVisible is need to popup/close the SearchBox
            if (_IsTemplateApplied)
            {
                return;
            }

            // Deferred values are applied here only if the control is already loaded; otherwise
            // OnLoaded applies them because _IsTemplateApplied is now true.
            _IsTemplateApplied = true;

            if (_IsLoaded)
            {
                UpdateDeferredInitializedValues();
            }

            if (ContextMenu != null)
            {
                ContextMenu.UseLayoutRounding = true;
            }

            UpdateSorting();
        }

        /// <summary>
        ///     Scroll to the selected items.
        /// </summary>
        public void BringIntoViewSelectedItems()
        {
            // Nothing happens while a selection update holds one of the locks or before a template
            // has supplied the grid.
            if (_IsItemSelectionLocked || _IsItemsSelectionLocked || _DataGrid == null)
            {
                return;
            }

            // SelectedItemsList is used when it is not null; otherwise the single SelectedItem is
            // used, and an empty sequence when that is null too.
            var selectedItems = (SelectedItemsList?.Cast<object>() ?? (SelectedItem == null
                ? Enumerable.Empty<object>()
                : new[] { SelectedItem }));

            // Turned into an array once so that Any and the query below do not enumerate the
            // source twice.
            var selectedItemsArray = selectedItems as object[] ?? selectedItems.ToArray();

            if (selectedItemsArray.Any())
            {
                // Only items mapped in _ItemToItemDataDictionary are used, sorted by their Id.
                // Example: selected items with Ids 7 and 3 both get their ancestors expanded, and
                // the grid scrolls to the item with Id 3.
                var sortedItemDataList = selectedItemsArray
                    .Where(i => _ItemToItemDataDictionary.ContainsKey(i))
                    .Select(i => _ItemToItemDataDictionary[i])
                    .OrderBy(i => i.Id)
                    .ToList();

                if (sortedItemDataList.Count > 0)
                {
                    // Ancestors are expanded before scrolling, so a nested item has a row the grid
                    // can scroll to.
                    sortedItemDataList.ForEach(ExpandAncestor);

                    _DataGrid.ScrollIntoView(sortedItemDataList[0].Item);
                }
            }
        }

        /// <summary>
        ///     Scroll to a specific item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>true - if the parameter item can be found otherwise false.</returns>
        public bool BringIntoView(object item)
        {
            // Returns false, and does not scroll, for null or for an item that has no entry in
            // _ItemToItemDataDictionary.
            var result = false;

            if (item != null && _ItemToItemDataDictionary.ContainsKey(item))
            {
                ExpandAncestor(_ItemToItemDataDictionary[item]);
                _DataGrid.ScrollIntoView(item);
                result = true;
            }

            return result;
        }

        /// <summary>
        ///     Clear data and remove event handler.
        /// </summary>
        protected virtual void Unload(bool isForce = false)
        {
            // Do nothing if Unload is called before ReleaseResourcesDelay is over since control Unload
            if (_UnloadTimer == null && !isForce)
            {
                // This early return happens when OnLoaded has already cancelled the timer or when
                // Unload has already run. Dispose passes isForce true so that it always gets past
                // this check.
                return;
            }

            _IsLoaded = false;

            if (_UnloadTimer != null)
            {
                _UnloadTimer.Dispose();
                _UnloadTimer = null;
            }
            // We need to store it if user scrolled out of datagrid binding
            if (SelectedItem != null)
            {
                // Weak references let the selected items be garbage collected while the control is
                // unloaded; OnLoaded restores those that are still alive. The list is saved only
                // when SelectedItem is set, and null entries are dropped: A with [A, null, B]
                // saves A and B.
                _UnloadedSelectedItem = new WeakReference(SelectedItem);

                if (SelectedItemsList != null && SelectedItemsList.Count > 0)
                {
                    _UnloadedSelectedItems = SelectedItemsList
                        .Cast<object>()
                        .Where(i => i != null)
                        .Select(i => new WeakReference(i))
                        .ToList();
                }
            }

            // The selection is saved above before ClearAll runs, so the saved values are the ones
            // the user had.
            ClearAll();

            UnsubscribeColumnNotifiers();
        }

        /// <summary>
        ///     Create a custom Zenlelio.WELVIREL.UI.Windows.Controls.UITableAutomationPeer object for this UITable object.
        /// </summary>
        /// <returns>The custom Zenlelio.WELVIREL.UI.Windows.Controls.UITableAutomationPeer to expose as an Automation peer.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new UITableAutomationPeer(this);
        }

        private void CalculateRowHeight()
        {
            if (_DataGrid == null)
            {
                return;
            }

            // RowHeightMode is mapped to a height by the converter. A null or NaN result falls
            // back to 28.0.
            var convertedRowHeight = EUIRowHeightToDoubleConverter.Instance.Convert(RowHeightMode, typeof(double), null, CultureInfo.InvariantCulture) as double?;
            var defaultRowHeight = !convertedRowHeight.HasValue || double.IsNaN(convertedRowHeight.Value) ? 28.0 : convertedRowHeight.Value;

            // use the greatest template column row height as the row height
            if (Columns.All(column => column is UITableTemplateColumn))
            {
                // All returns true for an empty Columns too, and an empty list gives an auto (NaN)
                // row height. A NaN RowHeight on any template column also gives NaN. Otherwise the
                // largest finite height above Double.Epsilon is used: heights 30 and 45 give 45.
                var list = Columns.Cast<UITableTemplateColumn>().ToList();

                if (list.Count == 0)
                {
                    _DataGrid.RowHeight = double.NaN;
                }
                else if (list.Any(column => double.IsNaN(column.RowHeight)))
                {
                    _DataGrid.RowHeight = double.NaN;
                }
                else
                {
                    _DataGrid.RowHeight = list
                        .Where(column => !double.IsInfinity(column.RowHeight) && column.RowHeight > Double.Epsilon)
                        .Max(column => column.RowHeight);
                }

                // SetVariable4 is set to true when only template columns are present and to false
                // in the mixed case below.
                UISettings.SetVariable4(_DataGrid, true);
            }
            else // the template shape columns must be the only present column at all! not in the loop!!
            {
                // With mixed columns every row uses the default height. A template column whose
                // RowHeight was set explicitly must equal it: with a default of 28, an explicit 28
                // passes and 40 throws WrongColumnsCombinationException. Template columns without
                // an explicit height pass.
                if (Columns.Any(column => column is UITableTemplateColumn d && (d.IsRowHeightSet && !(DoubleFloatHelpers.Compare(d.RowHeight, defaultRowHeight) == 0))))
                {
                    throw new WrongColumnsCombinationException();
                }
                _DataGrid.RowHeight = defaultRowHeight; //but all others are fixed heights! 
                UISettings.SetVariable4(_DataGrid, false);
            }

            if (RowHeightMode != EUIRowHeightMode.Auto && RowHeightMode != EUIRowHeightMode.S && RowHeightMode != EUIRowHeightMode.M)
            {
                if (Columns.Count > 0 && Columns.Any(c => c is UITableCheckBoxColumn || c is UITableComboBoxColumn || c is UITableNumericColumn)) //means each col except UITableTextColumn and UITableTemplateColumn --> is not supported
                {
                    throw new NotSupportedException($"The size {RowHeightMode} is only supported for text and template columns.");
                }
            }
        }
        #region  ON_COLUMNS_COLLECTION_CHANGED

        /// <summary>
        ///     Execute if DataGrid columns collection change.
        /// </summary>
        protected virtual void OnDataGridColumnsCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Runs on every change to the grid's columns, so a column combination that
            // CalculateRowHeight rejects throws here.
            CalculateRowHeight();

            if (Columns.Any(column => column is IUITableHierarchicalColumn))
            {
                foreach (var column in Columns)
                {
                    // Only columns whose CanUserSort still has its default value source are
                    // changed. A value set locally, by a style or by a binding is kept, so an
                    // explicit true stays.
                    if (DependencyPropertyHelper.GetValueSource(column, UITableColumn.CanUserSortProperty).BaseValueSource == BaseValueSource.Default)
                    {
                        // Sorting is disabled by default when a hierarchical column is present
                        column.CanUserSort = false;
                    }
                }
            }
            else
            {
                // Grid lines visibility EUITableGridLinesVisibility.None is only supported for hierarchical lists
                if ((_GridLinesVisibilityDeferredInitialize ?? GridLinesVisibility) == EUITableGridLinesVisibility.None)
                {
                    // A value waiting for deferred initialization takes precedence over the
                    // current property, so None is rejected even before it has been applied.
                    throw new NotSupportedException($"EUITableGridLinesVisibility.{EUITableGridLinesVisibility.None} is only supported for hierarchical lists.");
                }
            }

            // Each call is given one column property and its path field, and a true result marks
            // the columns as changed. The calls are separate statements so that every one runs
            // even after an earlier one has returned true.
            var columns = Columns.Where(c => c != null).Cast<IUITableColumn>().ToList();
            var columnChanged =
                GetPropertyBindingInfos(columns, c => c.IsCellReadOnly, _IsCellReadOnlyPropertyPaths);

            if (GetPropertyBindingInfos(columns, c => c.LeftLabel, _LeftLabelPropertyPaths)) columnChanged = true;
            if (GetPropertyBindingInfos(columns, c => c.LeftLabelOffset, _LeftLabelOffsetPropertyPaths)) columnChanged = true;
            if (GetPropertyBindingInfos(columns, c => c.RowColor, _RowColorPropertyPaths)) columnChanged = true;

            // Only the first hierarchical column supplies the hierarchy paths, which are passed by
            // ref.
            var hierarchicalColumn =
                Columns.Where(c => c is IUITableHierarchicalColumn).Select(c => (IUITableHierarchicalColumn)c)
                    .FirstOrDefault();

            if (hierarchicalColumn != null)
            {
                if (GetPropertyBindingInfo(hierarchicalColumn.HierarchicalItemsSource, ref _HierarchicalPropertyPath))
                    columnChanged = true;

                if (GetPropertyBindingInfo(hierarchicalColumn.IsExpanded, ref _IsExpandedPropertyPath))
                    columnChanged = true;

                if (GetPropertyBindingInfo(hierarchicalColumn.ExpandMode, ref _ExpandModePropertyPath))
                    columnChanged = true;

                if (GetPropertyBindingInfo(hierarchicalColumn.ExpanderVisibility, ref _ExpanderVisibilityPropertyPath))
                    columnChanged = true;
            }

            if (columnChanged)
            {
                // When any path changed, ItemsSource is processed again as a Reset so that the
                // rows use the new paths.
                OnItemsSourceCollectionChanged(ItemsSource, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            // Notifiers are removed and then subscribed to the grid's current columns, so a
            // removed column is no longer watched and a column is not subscribed twice.
            UnsubscribeColumnNotifiers();
            SubscribeColumnNotifiers(_DataGrid.Columns);
            UpdateSeparators();
        }

        #endregion

        #region  ON_ITEMSSOURCE_CHANGED

        /// <summary>
        ///     Execute if ItemsSource changed.
        /// </summary>
        protected virtual void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // INotifyCollectionChanged is tested first, so a source that implements both
            // interfaces is handled only as a collection-changed source. Old and new values follow
            // the same rule, so the handler removed always matches the one that was added.
            switch (oldValue)
            {
                case INotifyCollectionChanged _:
                    _ItemsSourceListener.CollectionChanged -= OnItemsSourceCollectionChanged;
                    _ItemsSourceListener.Unregister();
                    break;
                case IBindingList _:
                    _ItemsSourceListener.BindingListChanged -= OnItemsSourceListChanged;
                    _ItemsSourceListener.Unregister();
                    break;
            }

            switch (newValue)
            {
                case INotifyCollectionChanged _:
                    _ItemsSourceListener.Register(newValue);
                    _ItemsSourceListener.CollectionChanged += OnItemsSourceCollectionChanged;
                    break;
                case IBindingList _:
                    _ItemsSourceListener.Register(newValue);
                    _ItemsSourceListener.BindingListChanged += OnItemsSourceListChanged;
                    break;
            }

            UpdateAutoGeneratedColumns(oldValue, IsAutoGenerateColumns);

            // Empty means null or without any element. Example: an old empty list and a null new
            // value do nothing, while an old list [x] and an empty new one run ClearAll and then a
            // Reset.
            var isEmptyOld = oldValue == null || !oldValue.Cast<object>().Any();
            var isEmptyNew = newValue == null || !newValue.Cast<object>().Any();

            if (!(isEmptyOld && isEmptyNew))
            {
                if (!isEmptyOld)
                {
                    ClearAll();
                }

                OnItemsSourceCollectionChanged(ItemsSource,
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        #endregion

        #region  ON_HIGHLIGHTEDITEMS_CHANGED

        /// <summary>
        ///     Execute if property HighlightedItems change.
        /// </summary>
        protected virtual void OnHighlightedItemsChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Only sources that send change notifications get a listener. Any source, including
            // null, is then read once through the Reset call below.
            if (oldValue is INotifyCollectionChanged)
            {
                _HighlightedItemsListener.CollectionChanged -= OnHighlightedItemsCollectionChanged;
                _HighlightedItemsListener.Unregister();
            }

            if (newValue is INotifyCollectionChanged)
            {
                _HighlightedItemsListener.Register(newValue);
                _HighlightedItemsListener.CollectionChanged += OnHighlightedItemsCollectionChanged;
            }

            OnHighlightedItemsCollectionChanged(newValue,
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion
    }
}
