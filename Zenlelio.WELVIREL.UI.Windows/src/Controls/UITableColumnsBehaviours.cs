/*
 * Keeps a UITable's column widths in step either with a list of DataGridLength values or with
 * another UITable. Setting ColumnsWidths or SourceTable builds a SynchronizationManager and stores
 * it in one shared private slot, whose change callback disposes the previous manager, so the two
 * properties replace each other. The list manager syncs in both directions and uses _LockUpdate to
 * avoid copying its own writes back. The source-table manager copies source widths onto the target
 * only.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using Zenlelio.WELVIREL.UI.Windows.Helpers;

    /// <summary>
    /// The UITableColumnsBehaviours class.
    /// </summary>
    public static class UITableColumnsBehaviours
    {
        #region Fields

        private static readonly DependencyProperty SynchronizationManagerProperty = DependencyProperty.RegisterAttached("SynchronizationManager", typeof(SynchronizationManager), typeof(UITableColumnsBehaviours), new PropertyMetadata(null, (o, args) =>
        {
            // to release all object properties and events
            (args.OldValue as SynchronizationManager)?.Dispose();
        }));

        /// <summary>
        /// Only a value implementing IList&lt;DataGridLength&gt; on a UITable creates a manager.
        /// Any other value, including null, stores null and so disposes the current manager.
        /// </summary>
        public static readonly DependencyProperty ColumnsWidthsProperty = DependencyProperty.RegisterAttached("ColumnsWidths", typeof(IEnumerable<DataGridLength>), typeof(UITableColumnsBehaviours),
            new PropertyMetadata(null, (d, e) => SetSynchronizationManager(d, e.NewValue is IList<DataGridLength> widths && d is UITable table ? new SynchronizationManager(table, widths) : null)));

        /// <summary>
        /// Widths flow one way, from the given source table onto the table that carries this
        /// property.
        /// </summary>
        public static readonly DependencyProperty SourceTableProperty = DependencyProperty.RegisterAttached("SourceTable", typeof(UITable), typeof(UITableColumnsBehaviours),
            new PropertyMetadata(null, (d, e) => SetSynchronizationManager(d, e.NewValue is UITable sourceTable && d is UITable targetTable ? new SynchronizationManager(sourceTable, targetTable) : null)));

        #endregion

        #region Methods

        private static SynchronizationManager GetSynchronizationManager(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return element.GetValue(SynchronizationManagerProperty) as SynchronizationManager;
        }

        private static void SetSynchronizationManager(DependencyObject element, SynchronizationManager value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(SynchronizationManagerProperty, value);
        }

        public static IEnumerable<DataGridLength> GetColumnsWidths(DependencyObject element)
        {
            return (IEnumerable<DataGridLength>)element.GetValue(ColumnsWidthsProperty);
        }

        public static void SetColumnsWidths(DependencyObject element, IEnumerable<DataGridLength> value)
        {
            element.SetValue(ColumnsWidthsProperty, value);
        }

        public static UITable GetSourceTable(DependencyObject element)
        {
            return (UITable)element.GetValue(SourceTableProperty);
        }

        public static void SetSourceTable(DependencyObject element, UITable value)
        {
            element.SetValue(SourceTableProperty, value);
        }

        #endregion

        #region Type SynchronizationManager

        private class SynchronizationManager : IDisposable
        {
            /// <summary>
            /// Each manager creates its own listener service, and both of its handlers are made
            /// from it.
            /// </summary>
            private readonly IUIWeakEventListenerServiceExt _ListenerService = new UIWeakEventListenerService();
            private readonly IUIWeakCollectionAndPropertiesEventsHandler<IList<DataGridLength>> _ItemsEventHandler;
            private readonly IUIWeakCollectionAndPropertiesEventsHandler<IList<UITableColumn>> _TableColumnsEventHandler;
            /// <summary>
            /// True while SetTableWidths writes a column width, so SetItemWidths does not copy that
            /// change back into the widths list.
            /// </summary>
            private bool _LockUpdate;

            public SynchronizationManager(UITable table, IList<DataGridLength> widths)
            {
                // When the widths list raises a change, the whole list is pushed onto the table's
                // current columns.
                _ItemsEventHandler = _ListenerService.CreateWeakCollectionAndPropertiesEventsHandler<IList<DataGridLength>, DataGridLength>(null,
                    (target, args) => SetTableWidths(table.Columns, target), null, null);

                // Copies all column widths back into the list from both the collection callback
                // and the per-item callback. The last callback names the columns themselves as the
                // items to watch and Width as their only watched property.
                _TableColumnsEventHandler = _ListenerService.CreateWeakCollectionAndPropertiesEventsHandler<IList<UITableColumn>, UITableColumn>(null, (target, args) =>
                        SetItemWidths(target, widths),
                    (target, item, args) => SetItemWidths(target, widths),
                    (IList<UITableColumn> target, out IEnumerable<UITableColumn> items, out IEnumerable<string> propertyNames) =>
                    {
                        items = target;
                        propertyNames = new[] { nameof(UITableColumn.Width) };
                    });

                // The first push from list to table happens before either Target is assigned, so
                // it cannot start the handlers.
                SetTableWidths(table.Columns, widths);

                _TableColumnsEventHandler.Target = table.Columns;
                _ItemsEventHandler.Target = widths;
            }

            public SynchronizationManager(UITable sourceTable, UITable targetTable)
            {
                _TableColumnsEventHandler = _ListenerService.CreateWeakCollectionAndPropertiesEventsHandler<IList<UITableColumn>, UITableColumn>(null, (target, args) =>
                        SetTableWidths(target, targetTable.Columns),
                    (target, item, args) => SetTableWidths(target, targetTable.Columns),
                    (IList<UITableColumn> target, out IEnumerable<UITableColumn> items, out IEnumerable<string> propertyNames) =>
                    {
                        items = target;
                        propertyNames = new[] { nameof(UITableColumn.Width) };
                    });

                // Initial copy runs before the handler is attached to the source columns.
                SetTableWidths(sourceTable.Columns, targetTable.Columns);

                _TableColumnsEventHandler.Target = sourceTable.Columns;
            }

            public void Dispose()
            {
                // _ItemsEventHandler is null for the table-to-table manager, which is why the
                // null-conditional call is needed here.
                _ItemsEventHandler?.Dispose();
                _TableColumnsEventHandler?.Dispose();
            }

            private void SetTableWidths(IList<UITableColumn> tableColumns, IList<DataGridLength> widths)
            {
                if (tableColumns != null && widths != null)
                {
                    // Pairs entries by index up to the shorter count. With 3 columns and 2 widths
                    // only the first two columns change.
                    for (var i = 0; i < tableColumns.Count && i < widths.Count; ++i)
                    {
                        _LockUpdate = true;
                        // Equal values are skipped so unchanged columns are not written.
                        if (widths[i] != tableColumns[i].Width)
                        {
                            tableColumns[i].Width = widths[i];
                        }
                        _LockUpdate = false;
                    }
                }
            }

            /// <summary>
            /// Needs no lock because only the source columns are watched, so writes to the target
            /// do not trigger another copy.
            /// </summary>
            private static void SetTableWidths(IList<UITableColumn> source, IList<UITableColumn> target)
            {
                if (source != null && target != null)
                {
                    for (var i = 0; i < source.Count && i < target.Count; ++i)
                    {
                        if (target[i].Width != source[i].Width)
                        {
                            target[i].Width = source[i].Width;
                        }
                    }
                }
            }

            private void SetItemWidths(IList<UITableColumn> tableColumns, IList<DataGridLength> widths)
            {
                // Returns without writing while _LockUpdate is set, which is during a
                // list-to-table push.
                if (tableColumns != null && widths != null && !_LockUpdate)
                {
                    for (var i = 0; i < tableColumns.Count && i < widths.Count; ++i)
                    {
                        if (tableColumns[i].Width != widths[i])
                        {
                            // Writes through the list's indexer, replacing only the entries that
                            // differ.
                            widths[i] = tableColumns[i].Width;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
