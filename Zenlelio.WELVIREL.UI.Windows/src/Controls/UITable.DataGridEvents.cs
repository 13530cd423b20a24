/*
 * Connects the inner WPF DataGrid's events to the table's own state. It builds the column-hiding
 * context menu, tracks edit mode and the current edit cell, and adjusts keyboard and mouse
 * behaviour. Column width, visibility and sort changes are serialized into the Settings property.
 * The header menu is rebuilt by PrepareHeaderContextMenu and torn down by its Closed handler. Its
 * two lookup maps link each column to its menu item in both directions. A reentry flag keeps
 * settings writes from nesting.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using Zenlelio.WELVIREL.UI.Windows.Helpers;

    public partial class UITable : global::System.Windows.Controls.Control, IDisposable
    {
        /// <summary>
        /// Rebuilds the header context menu and both column/item maps from scratch on each call,
        /// and attaches the menu to the given header. ColumnHeaderAreaContextMenuOnClosed discards
        /// them again, so nothing from a previous opening is reused.
        /// </summary>
        private void PrepareHeaderContextMenu(DataGridColumnHeader target)
        {
            // Column to item and item to column maps. OnColumnHeaderContextMenuItemCheckedChanged
            // uses the second to find which column an item controls.
            this._ColumnContextMenuItemMap = new Dictionary<DataGridColumn, MenuItem>();
            this._ContextMenuItemColumnMap = new Dictionary<MenuItem, DataGridColumn>();

            this._ColumnHeaderAreaContextMenu = new UIContextMenu();
            this._ColumnHeaderAreaContextMenu.Closed += new RoutedEventHandler(ColumnHeaderAreaContextMenuOnClosed);

            foreach (var column in this._DataGrid.Columns)
            {
                // The item's header is the first usable text found on the column header: a plain
                // string, then the Text of known text controls, then a string tooltip. Icon
                // headers get a fresh UIIconControl copying the icon settings, because a WPF
                // element can have only one parent and the original stays in the column header.
                // Any other header falls back to ToString.
                var item = new UIMenuItem
                {
                    Header = (column.Header as string) ??
                        (column.Header as TextBlock)?.Text ??
                        (column.Header as UIBaseText)?.Text ??
                        (column.Header as TextBox)?.Text ??
                        (column.Header as TextBox)?.Text ??
                        (column.Header as FrameworkElement)?.ToolTip as string ??
                        ((column.Header as UIIconControl) != null ? (object)new UIIconControl()
                        {
                            Icon = (column.Header as UIIconControl).Icon,
                            IconSize = (column.Header as UIIconControl).IconSize,
                            IconWidth = (column.Header as UIIconControl).IconWidth,
                            IconHeight = (column.Header as UIIconControl).IconHeight,
                            IconAppearance = (column.Header as UIIconControl).IconAppearance,
                            IconAppearanceDefault = (column.Header as UIIconControl).IconAppearanceDefault
                        } : null) ?? column.Header?.ToString(),
                    ToolTip = (column.Header as TextBlock)?.ToolTip ?? (column.Header as TextBox)?.ToolTip,
                    IsCheckable = true,
                    IsChecked = column.Visibility == Visibility.Visible,
                    Tag = column.DisplayIndex
                };
                // Columns with no header produce no menu entry and no map entries, so they cannot
                // be hidden from this menu.
                if (item.Header == null)
                    continue;
                this._ColumnHeaderAreaContextMenu.Items.Add(item);
                if (this._ColumnContextMenuItemMap.ContainsValue(item))
                    continue;

                this._ColumnContextMenuItemMap.Add(column, item);
                this._ContextMenuItemColumnMap.Add(item, column);
                // Remembers fixed pixel widths before any hiding. Showing the column again
                // restores this width after hiding had switched it to a star width.
                if (column.Width.IsAbsolute && 
                    !this._ColumnAbsoluteWidths.ContainsKey(column))
                {
                    this._ColumnAbsoluteWidths.Add(column, column.Width);
                }
            }
            // Handlers are wired here, over the table's own column wrappers, because CanUserHide
            // lives on the wrapper while the map is keyed by the inner DataGrid column.
            foreach (var column in this.Columns)
            {
                if (this._ColumnContextMenuItemMap.ContainsKey(column.InternalColumn))
                {
                    var item = this._ColumnContextMenuItemMap[column.InternalColumn];
                    if (item == null)
                        continue;

                    if (!column.CanUserHide)
                    {
                        // A column the user may not hide gets a greyed-out item with no handler,
                        // so its check state can never change its visibility.
                        item.IsEnabled = false;
                    }
                    else
                    {
                        item.Checked += new RoutedEventHandler(OnColumnHeaderContextMenuItemCheckedChanged);
                        item.Unchecked += new RoutedEventHandler(OnColumnHeaderContextMenuItemCheckedChanged);
                    }
                }
            }

            // When only one column is visible, its checked entry is disabled so the user cannot
            // hide the last column and leave the grid empty.
            var visibles = this._DataGrid.Columns.Where(item => item.Visibility == Visibility.Visible);
            if (visibles.Count() == 1)
            {
                var isVisibleItem = this._ColumnHeaderAreaContextMenu.Items.Cast<MenuItem>().FirstOrDefault(item => item.IsChecked);
                if (isVisibleItem != null && isVisibleItem.IsEnabled)
                {
                    isVisibleItem.IsEnabled = false;
                }
            }

            // Sorting by Tag ascending orders entries by DisplayIndex. For example, columns shown
            // in order 2, 0, 1 appear in that visual order in the menu.
            this._ColumnHeaderAreaContextMenu.Items.SortDescriptions.Add(new SortDescription("Tag", ListSortDirection.Ascending));

            target.ContextMenu = this._ColumnHeaderAreaContextMenu;
        }

        /// <summary>
        /// Shows or hides the column linked to the toggled item. It also swaps a hidden column's
        /// width to a star width and back, keeping a saved absolute width in between.
        /// </summary>
        private void OnColumnHeaderContextMenuItemCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem item)) return;
            var column = this._ContextMenuItemColumnMap[item];
            column.Visibility = item.IsChecked ? Visibility.Visible : Visibility.Collapsed;
            if (!item.IsChecked)
            {
                if (!column.Width.IsAbsolute)
                {
                    // A non-absolute width (star or auto) needs no restore, so any stale saved
                    // width is dropped.
                    this._ColumnAbsoluteWidths.Remove(column);
                }
                else if (this._ColumnAbsoluteWidths.ContainsKey(column))
                {
                    // The width actually rendered is saved. For example, a 120 px column hidden
                    // here is later restored to 120 px.
                    this._ColumnAbsoluteWidths[column] = column.ActualWidth;
                }
                else
                {
                    this._ColumnAbsoluteWidths.Add(column, column.ActualWidth);
                }
                if (column.Width.IsAbsolute)
                {
                    // A collapsed column is set to 1* so its fixed width no longer takes part in
                    // layout while it is hidden.
                    column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
                return;
            }
            // On re-check, only columns with a saved width are restored. Others keep whatever
            // width they currently have.
            if (this._ColumnAbsoluteWidths.ContainsKey(column))
            {
                column.Width = this._ColumnAbsoluteWidths[column];
            }
        }

        /// <summary>
        /// Runs when the menu closes. It detaches every item handler, drops both maps and empties
        /// and releases the menu, undoing everything PrepareHeaderContextMenu set up.
        /// </summary>
        private void ColumnHeaderAreaContextMenuOnClosed(object sender, RoutedEventArgs routedEventArgs)
        {
            if (this._ColumnContextMenuItemMap?.Values != null)
            {
                foreach (var item in this._ColumnContextMenuItemMap.Values)
                {
                    item.Checked -= new RoutedEventHandler(OnColumnHeaderContextMenuItemCheckedChanged);
                    item.Unchecked -= new RoutedEventHandler(OnColumnHeaderContextMenuItemCheckedChanged);
                }
            }
            this._ColumnContextMenuItemMap?.Clear();
            this._ColumnContextMenuItemMap = null;
            this._ContextMenuItemColumnMap?.Clear();
            this._ContextMenuItemColumnMap = null;

            if (this._ColumnHeaderAreaContextMenu != null)
            {
                this._ColumnHeaderAreaContextMenu.Items.Clear();
                // The menu detaches its own Closed handler so the discarded menu keeps no
                // reference back to this table through the event.
                this._ColumnHeaderAreaContextMenu.Closed -= new RoutedEventHandler(ColumnHeaderAreaContextMenuOnClosed);
                this._ColumnHeaderAreaContextMenu = null;
            }
        }

        /// <summary>
        /// Records which column header the press started on, for OnColumnReordering to inspect.
        /// Nothing is recorded while IsInEditMode is true; null and false both let the press
        /// through.
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsInEditMode != null)
            {
                if (this.IsInEditMode == true)
                    return;
            }
            if (e.Source is DataGridColumnHeadersPresenter)
            {
                this._CurrentColumnHeader = (e.OriginalSource as UIElement).FindAncestor<DataGridColumnHeader>();
            }
        }

        /// <summary>
        /// Separators are redrawn for the new horizontal offset only when scrolled to the very top
        /// and at least one column is frozen.
        /// </summary>
        private void OnDataGridScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalOffset < 1 && this._DataGrid.FrozenColumnCount > 0)
                this.UpdateSeparators(e.HorizontalOffset);
        }

        /// <summary>
        /// The internal flag is true only while IsInEditMode is assigned here and is reset straight
        /// after. The property's own change logic can therefore see that the grid itself, not
        /// outside code, started the edit.
        /// </summary>
        private void OnDataGridBeginningEdit(object sender, DataGridBeginningEditEventArgs args)
        {
            this._InternalSetIsInEditMode = true;
            this.IsInEditMode = true;
            this._InternalSetIsInEditMode = false;
        }

        /// <summary>
        /// Same flag pattern as OnDataGridBeginningEdit, this time clearing edit mode when a cell
        /// edit ends.
        /// </summary>
        private void OnDataGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs dataGridCellEditEndingEventArgs)
        {
            this._InternalSetIsInEditMode = true;
            this.IsInEditMode = false;
            this._InternalSetIsInEditMode = false;
        }

        /// <summary>
        /// Cancels edits that a left mouse press or typed text would start, so those inputs alone
        /// cannot open a cell editor. Edits on cells the row data marks read-only are cancelled as
        /// well.
        /// </summary>
        private void OnDataGridPreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs args)
        {
            if (args.EditingEventArgs != null)
            {
                if (args.EditingEventArgs.RoutedEvent == UIElement.MouseLeftButtonDownEvent || args.EditingEventArgs.RoutedEvent == System.Windows.Input.TextCompositionManager.TextInputEvent)
                {
                    this._DataGrid.CancelEdit();
                }
            }
            // cancel cell beginning for edit if cell is readonly
            if ((args.Column as IUITableInternalColumn)?.Parent is UITableColumn column)
            {
                // The read-only check needs the column's position in the table's Columns, not in
                // the DataGrid, because the row data indexes cells that way.
                var itemData = this._ItemToItemDataDictionary[args.Row.Item];
                var index = this.Columns.IndexOf(column);
                if (itemData.GetIsCellReadOnly(index))
                    this._DataGrid.CancelEdit();
            }
        }

        /// <summary>
        /// Adjusts keyboard handling before the DataGrid sees it: Enter behaviour, Ctrl+A, blocked
        /// navigation keys and Left/Right expanding or collapsing hierarchical rows.
        /// </summary>
        private void OnDataGridPreviewKeyDown(object sender, KeyEventArgs args)
        {
            // When IsNextSelectedOnReturn is off, Enter moves the current cell to the row above
            // without setting Handled. The DataGrid's own Enter handling then runs from that
            // earlier row, one row up from where the user pressed it.
            if (!this.IsNextSelectedOnReturn)
            {
                if (args.Key == Key.Return || args.Key == Key.Enter)
                {
                    var index = this._DataGrid.Items.IndexOf(this._DataGrid.CurrentItem);
                    
                    // The first row has no row above. The current cell is saved and set to an
                    // item-less cell in the same column, then restored once the dispatcher is
                    // idle, after the DataGrid has processed the key.
                    if (index == 0)
                    {
                        this._CurrentCell = this._DataGrid.CurrentCell;
                        this._DataGrid.CurrentCell = new DataGridCellInfo(null, this.Columns[(int)CurrentEditCell.ColumnIndex].InternalColumn);
                        this.Dispatcher?.InvokeAsync(() => {
                            this._DataGrid.CurrentCell = this._CurrentCell;
                        }, DispatcherPriority.ContextIdle);
                    }
                    else if (index > 0)
                    {
                        this._DataGrid.CurrentCell = new DataGridCellInfo(this._DataGrid.Items[index - 1], this.Columns[(int)CurrentEditCell.ColumnIndex].InternalColumn);
                    }
                    return;
                }
            }
            // Everything below is skipped while a cell is being edited, so arrow keys and Ctrl+A
            // reach the editor instead.
            if (this.IsInEditMode != null)
            {
                if (this.IsInEditMode == true)
                    return;
            }
            // supports CTRL+A
            if (args.Key == Key.A && (args.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0)
            {
                this.SelectAll();
                args.Handled = true;
                return;
            }
            // don't respond to navigation keys while Alt and Windows are pressed
            if (args.KeyboardDevice.Modifiers != ModifierKeys.None && (Keyboard.Modifiers & ModifierKeys.Alt) != 0 && (Keyboard.Modifiers & ModifierKeys.Windows) != 0)
            {
                if (args.Key == Key.Up || args.Key == Key.Down || args.Key == Key.PageUp || args.Key == Key.PageDown
                    || args.Key == Key.Home || args.Key == Key.End)
                {
                    args.Handled = true;
                    return;
                }
            }
            if (args.Key == Key.Left || args.Key == Key.Right)
            {
                // Nothing is done when the current item has no entry in the dictionary, for
                // example when no row is current.
                if (this._DataGrid.CurrentItem == null || !this._ItemToItemDataDictionary.ContainsKey(this._DataGrid.CurrentItem))
                    return;
                UITable.ItemData currentItemData = this._ItemToItemDataDictionary[this._DataGrid.CurrentItem];
                // Without cell selection, Left and Right only expand or collapse the current row.
                // They are always marked handled, so they never move between cells even on a row
                // that cannot expand.
                if (!this.IsCellSelectionEnabled)
                {
                    if (currentItemData.IsExpandable)
                    {
                        if (args.Key == Key.Right && !currentItemData.IsExpanded)
                        {
                            currentItemData.IsExpanded = true;
                        }
                        else if (args.Key == Key.Left && currentItemData.IsExpanded)
                        {
                            currentItemData.IsExpanded = false;
                        }
                    }
                    args.Handled = true;
                    return;
                }
                else if (this._DataGrid.CurrentCell.Column is IUITableInternalHierarchicalColumn && currentItemData.IsExpandable)
                {
                    if (args.Key == Key.Right && !currentItemData.IsExpanded)
                    {
                        currentItemData.IsExpanded = true;
                        args.Handled = true;
                        return;
                    }
                    if (args.Key == Key.Left && currentItemData.IsExpanded)
                    {
                        currentItemData.IsExpanded = false;
                        args.Handled = true;
                        return;
                    }
                }
            }
            else if (args.Key == Key.Up || args.Key == Key.Down)
            {
                // Marks that the next selection change comes from Up/Down keys. The flag is left
                // set here for other handlers to read.
                this._IsKeyboardNavigation = true;
            }
        }

        /// <summary>
        /// Stores which mouse button was released, but only when the pointer is over a row of this
        /// table. The nearest UITable ancestor check excludes rows of a table nested inside a cell.
        /// </summary>
        private void OnDataGridPreviewMouseUp(object sender, MouseButtonEventArgs args)
        {
            if (this.IsInEditMode != null)
            {
                if (this.IsInEditMode == true)
                    return;
            }
            if (args.MouseDevice.DirectlyOver != null)
            {
                var left = (Mouse.DirectlyOver as DataGridRow) ??
                    (Mouse.DirectlyOver as UIElement).FindAncestor<DataGridRow>();
                if (left != null && Equals(left.FindAncestor<UITable>(), this))
                {
                    this._DataGridMouseUp = args.ChangedButton;
                }
            }
        }

        /// <summary>
        /// Starts editing the current cell on double-click, except on column headers, on the
        /// expander toggle and on read-only cells.
        /// </summary>
        private void OnDataGridMouseDoubleClick(object sender, MouseButtonEventArgs args)
        {
            var toggle = args.OriginalSource as ToggleButton ??
                (args.OriginalSource as UIElement).FindAncestor<ToggleButton>();
            var header = args.OriginalSource as DataGridColumnHeader ??
                (args.OriginalSource as UIElement).FindAncestor<DataGridColumnHeader>();
            if (header == null &&
                !(toggle != null && toggle.Name.Equals(ExpanderControlName, StringComparison.InvariantCulture)))
            {
                if (this._DataGrid.CurrentCell.Item == null)
                    return;

                //-disable beginning while editing if cell is readonly
                if (this._DataGrid.CurrentCell.Column is IUITableInternalColumn internalColumn &&
                    this._ItemToItemDataDictionary.ContainsKey(this._DataGrid.CurrentCell.Item))
                {
                    var itemData = this._ItemToItemDataDictionary[this._DataGrid.CurrentCell.Item];
                    // Nulls are filtered before the index is taken. If the column's parent is not
                    // in the list, IndexOf gives -1 and the read-only check receives that value.
                    var index = this.Columns
                        .Where(c => c != null)
                        .Select(c => (IUITableColumn) c)
                        .ToList()
                        .IndexOf(internalColumn.Parent);
                    if (itemData.GetIsCellReadOnly(index))
                        return;
                }
                this._DataGrid.BeginEdit(args);
            }
        }

        /// <summary>
        /// Keeps CurrentEditCell in step with the DataGrid's current cell. It is replaced only when
        /// the item or column no longer matches, so an unchanged cell keeps the same
        /// CurrentEditCell object.
        /// </summary>
        private void OnDataGridCurrentCellChanged(object sender, EventArgs eventArgs)
        {
            if (this.CurrentEditCell == null || this.CurrentEditCell.Item != this._DataGrid.CurrentCell.Item ||
                this.CurrentEditCell.ColumnIndex >= this.Columns.Count ||
                this.Columns[(int)this.CurrentEditCell.ColumnIndex].InternalColumn != this._DataGrid.CurrentCell.Column)
            {
                // Linear search for the table column wrapping the current DataGrid column. With
                // three columns and a match at the last one, columnIndex ends at 2. With no match
                // it ends at 3, and CurrentEditCell becomes null.
                uint columnIndex = 0;
                while (columnIndex < this.Columns.Count)
                {
                    if (this.Columns[(int)columnIndex].InternalColumn == this._DataGrid.CurrentCell.Column)
                        break;
                    columnIndex++;
                }
                this.CurrentEditCell = this._DataGrid.CurrentCell.Item != null && columnIndex < this.Columns.Count ? 
                    new CurrentEditCellData(this._DataGrid.CurrentCell.Item, columnIndex) : null;
            }
        }

        /// <summary>
        /// Disposes and forgets every width, visibility and sort notifier created by
        /// SubscribeColumnNotifiers. It should run before subscribing again so a column is never
        /// watched twice.
        /// </summary>
        private void UnsubscribeColumnNotifiers()
        {
            if (this._WidthNotifiers != null && this._WidthNotifiers.Count > 0)
            {
                foreach (var item in this._WidthNotifiers)
                {
                    item.Dispose();
                }
                this._WidthNotifiers.Clear();
            }
            if (this._VisibilityNotifiers != null && this._VisibilityNotifiers.Count > 0)
            {
                foreach (var item in this._VisibilityNotifiers)
                {
                    item.Dispose();
                }
                this._VisibilityNotifiers.Clear();
            }
            if (this._SortNotifiers != null && this._SortNotifiers.Count > 0)
            {
                foreach (var item in this._SortNotifiers)
                {
                    item.Dispose();
                }
                this._SortNotifiers.Clear();
            }
        }

        /// <summary>
        /// Creates three notifiers per column, for actual width, visibility and sort direction, and
        /// stores them for later disposal. Each change re-serializes the table settings, so user
        /// layout changes are written to Settings.
        /// </summary>
        private void SubscribeColumnNotifiers(IList<DataGridColumn> columns)
        {
            if (columns == null)
                return;
            foreach (var item in columns)
            {
                // ActualWidth changes on every resize, so separators are repositioned and settings
                // rewritten each time the rendered width moves.
                var widthNotifier = new DependencyPropertyChangedNotifier<DataGridColumn, double>(item, DataGridColumn.ActualWidthProperty);
                widthNotifier.ValueChanged += (s, args) => 
                {
                    this.UpdateSeparators(0);
                    if (!this._IsSettingsLocked)
                    {
                        this._IsSettingsLocked = true;
                        base.SetValue(UITable.SettingsProperty, this.WriteXmlString());
                        this._IsSettingsLocked = false;
                    }
                };
                this._WidthNotifiers?.Add(widthNotifier);
                var visibilityNotifier = new DependencyPropertyChangedNotifier<DataGridColumn, Visibility>(item, DataGridColumn.VisibilityProperty);
                visibilityNotifier.ValueChanged += (s, args) => 
                {
                    this.UpdateSeparators(0);
                    if (!this._IsSettingsLocked)
                    {
                        this._IsSettingsLocked = true;
                        base.SetValue(UITable.SettingsProperty, this.WriteXmlString());
                        this._IsSettingsLocked = false;
                        DataGridColumn column = (s as DependencyPropertyChangedNotifier<DataGridColumn, Visibility>)?.Source;
                        if (column?.IsFrozen == true &&
                            column.DisplayIndex > 0)
                        {
                            // When a frozen column after the first changes visibility, the column
                            // just before it briefly gets Hidden and then its old value back. This
                            // sends a visibility change through that column too. If it was already
                            // Hidden, neither assignment changes anything.
                            DataGridColumn prevColumn = this._DataGrid.Columns.First(col => col.DisplayIndex == column.DisplayIndex - 1);
                            Visibility tmpValue = prevColumn.Visibility;
                            prevColumn.Visibility = Visibility.Hidden;
                            prevColumn.Visibility = tmpValue;
                        }
                    }
                };
                this._VisibilityNotifiers?.Add(visibilityNotifier);
                // Every column must be an IUITableInternalColumn whose Parent is a UITableColumn.
                // Otherwise these casts throw before any sort notifier is made.
                var sortNotifier = new DependencyPropertyChangedNotifier<UITableColumn, ListSortDirection?>((UITableColumn)((IUITableInternalColumn)item).Parent, UITableColumn.SortDirectionProperty);
                sortNotifier.ValueChanged += (s, args) => 
                {
                    if (!this._IsSettingsLocked)
                    {
                        this._IsSettingsLocked = true;
                        base.SetValue(UITable.SettingsProperty, this.WriteXmlString());
                        this._IsSettingsLocked = false;
                    }
                };
                this._SortNotifiers?.Add(sortNotifier);
            }
        }

        /// <summary>
        /// A column moved by the user changes the order of the frozen/unfrozen boundary, so
        /// separators are redrawn and the new order saved to Settings under the same lock.
        /// </summary>
        private void OnDataGridColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            this.UpdateSeparators(0);
            if (!this._IsSettingsLocked)
            {
                this._IsSettingsLocked = true;
                base.SetValue(UITable.SettingsProperty, this.WriteXmlString());
                this._IsSettingsLocked = false;
            }
        }

        /// <summary>
        /// With exactly one frozen column, dragging the header at display index 0 is refused, so
        /// the frozen first column cannot be moved.
        /// </summary>
        private void OnColumnReordering(object sender, DataGridColumnReorderingEventArgs e)
        {
            e.Cancel = (this.FrozenColumnCount == 1 && this._CurrentColumnHeader?.Column.DisplayIndex == 0);
        }

        /// <summary>
        /// Calls non-public DataGrid and column-collection methods through reflection to force the
        /// grid to rebuild its scroll helpers and recompute column widths and realization. Each
        /// method is invoked only if the lookup found it; when one is not found, that step is
        /// silently skipped.
        /// </summary>
        private void EnsureDataGridInternalConsistency()
        {
            if (this._DataGrid == null) return;

            Type dataGridType = typeof(DataGrid);
            MethodInfo ensureInternalScrollControlsMethod = dataGridType.GetMethod("EnsureInternalScrollControls", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo cleanUpInternalScrollControlsMethod = dataGridType.GetMethod("CleanUpInternalScrollControls", BindingFlags.Instance | BindingFlags.NonPublic);

            Type columnType = this._DataGrid.Columns.GetType();
            MethodInfo invalidateAverageColumnWidthMethod = columnType.GetMethod("InvalidateAverageColumnWidth", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            MethodInfo invalidateHasVisibleStarColumnsMethod = columnType.GetMethod("InvalidateHasVisibleStarColumns", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            MethodInfo invalidateColumnWidthsComputationMethod = columnType.GetMethod("InvalidateColumnWidthsComputation", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            MethodInfo invalidateColumnRealizationMethod = columnType.GetMethod("InvalidateColumnRealization", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);

            // Cleanup runs before the ensure call so the scroll helpers are created anew rather
            // than kept.
            cleanUpInternalScrollControlsMethod?.Invoke(this._DataGrid, new object[] { });
            ensureInternalScrollControlsMethod?.Invoke(this._DataGrid, new object[] { });

            invalidateAverageColumnWidthMethod?.Invoke(this._DataGrid.Columns, new object[] { });
            invalidateHasVisibleStarColumnsMethod?.Invoke(this._DataGrid.Columns, new object[] { });
            invalidateColumnWidthsComputationMethod?.Invoke(this._DataGrid.Columns, new object[] { });
            invalidateColumnRealizationMethod?.Invoke(this._DataGrid.Columns, new object[] { true });
        }

        /// <summary>
        /// Rebuilds result as a map from column index to binding info, leaving out columns with no
        /// binding. It returns true when the ordered key/value pairs differ from before. For
        /// example, {0:a} becoming {0:a, 2:b} gives true.
        /// </summary>
        private static bool GetPropertyBindingInfos(List<IUITableColumn> columns, Func<IUITableColumn, BindingBase> propGetter, Dictionary<int, IBindingInfo> result)
        {
            // The old contents are copied before Clear so the comparison after the loop has
            // something to compare with.
            var previous = (result.OrderBy(pair => pair.Key)).ToList();
            result.Clear();
            for (var index = 0; index < columns.Count; index++)
            {
                IBindingInfo bindingInfo = null;
                GetPropertyBindingInfo(propGetter(columns[index]), ref bindingInfo);
                if (bindingInfo != null)
                {
                    result[index] = bindingInfo;
                }
            }
            return (!(result.OrderBy(pair => pair.Key)).ToList().SequenceEqual(previous));
        }

        /// <summary>
        /// Replaces result with the binding info of the given binding, or null when there is no
        /// binding, and returns a flag derived from the old and new values.
        /// </summary>
        private static bool GetPropertyBindingInfo(BindingBase bindingBase, ref IBindingInfo result)
        {
            IBindingInfo bindingInfo = (bindingBase != null ? bindingBase.GetBindingInfo() : null);
            bool changed = ((result == null && bindingInfo != null) || (result != null && bindingInfo == null) || ((result != null && bindingInfo != null) && result.Equals(bindingInfo)));
            result = bindingInfo;
            return changed;
        }

        /// <summary>
        /// Converts IBindingList notifications into a Reset on the collection-changed path.
        /// Additions, moves, deletions and resets all trigger a full refresh, while item changes
        /// and property-descriptor changes are ignored here.
        /// </summary>
        private void OnItemsSourceListChanged(object sender, ListChangedEventArgs args)
        {
            switch (args.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemMoved:
                case ListChangedType.ItemDeleted:
                case ListChangedType.Reset:
                    this.OnItemsSourceCollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    break;
            }
        }
    }
}
