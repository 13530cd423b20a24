/*
 * Registers the table control's dependency properties with defaults, layout flags, change
 * callbacks and coercion callbacks, creates converter and provider instances shared by all tables,
 * and then, in the instance constructor, wires up column, load and unload events, listeners,
 * notifiers, the sort command, drag-and-drop providers and the selector. Coercion callbacks read
 * instance fields declared here. Two lock flags make HoveredItem and IsSelectedItemsChanging keep
 * their current value while set, and early IsInEditMode and GridLinesVisibility requests are
 * parked in fields until the grid exists or the control is loaded with its template applied.
 * GridLinesVisibility and RowHeightMode each re-check their allowed combination whenever either
 * one changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    ///     Table control
    /// </summary>
    public partial class UITable : System.Windows.Controls.Control, IDisposable
    {
        /// <summary>
        /// Read by the HoveredItem coercion callback: while this is true, any value written to
        /// HoveredItem is coerced back to the current HoveredItem, so the property cannot change.
        /// Because it starts true, a new table rejects outside writes until code clears this flag,
        /// and any code that wants HoveredItem to move must clear it first.
        /// </summary>
        private Boolean _HoveredItemChangingLocked = true;
        /// <summary>
        /// Read by the IsSelectedItemsChanging coercion callback in the same way as the hover lock.
        /// While true, writes keep the current value. Because it starts true, the property stays at
        /// its default false until this flag is cleared.
        /// </summary>
        private Boolean _IsSelectedItemsChangingLocked = true;
        /// <summary>
        /// Readonly, so the same collection instance lives as long as the table. Only its contents
        /// can change, and anything holding a reference to it never has to be re-pointed.
        /// </summary>
        private readonly ObservableCollection<Object> _DataGridItems = new ObservableCollection<Object> ();
        /// <summary>
        /// Keyed by the item object itself, so lookups use the item's Equals and GetHashCode. Two
        /// distinct items that compare equal share one entry, and a null item cannot be used as a
        /// key in a Dictionary.
        /// </summary>
        private readonly Dictionary<Object, ItemData> _ItemToItemDataDictionary = new Dictionary<Object, ItemData> ();
        /// <summary>
        /// A SortedDictionary keeps its entries ordered by ItemId using the default comparer.
        /// Enumerating it yields ItemData in ItemId order regardless of insertion order, and
        /// lookups and inserts are logarithmic rather than hashed.
        /// </summary>
        private readonly SortedDictionary<ItemId, ItemData> _ItemIdToItemDataDictionary = new SortedDictionary<ItemId, ItemData> ();
        /// <summary>
        /// Each of these four maps holds one IBindingInfo per Int32 key. Assigning through the
        /// indexer replaces an existing entry, while Add with a key that is already present throws.
        /// </summary>
        private readonly Dictionary<Int32, IBindingInfo> _LeftLabelPropertyPaths = new Dictionary<Int32, IBindingInfo> ();
        private readonly Dictionary<Int32, IBindingInfo> _LeftLabelOffsetPropertyPaths = new Dictionary<Int32, IBindingInfo> ();
        private readonly Dictionary<Int32, IBindingInfo> _IsCellReadOnlyPropertyPaths = new Dictionary<Int32, IBindingInfo> ();
        private readonly Dictionary<Int32, IBindingInfo> _RowColorPropertyPaths = new Dictionary<Int32, IBindingInfo> ();
        /// <summary>
        /// Receives the requested IsInEditMode value when it is set before _DataGrid exists. The
        /// coercion callback stores `value as Boolean?` here, which is null for a null request and
        /// the flag itself for true or false. The effective property value meanwhile stays null.
        /// </summary>
        private Boolean? _IsInEditModeInitialization = false;
        /// <summary>
        /// Starts from the static default. The static constructor finishes before any instance
        /// field initializer runs, so this is already one hour, that is new TimeSpan(1, 0, 0), or
        /// 3600 seconds, when a table is created.
        /// </summary>
        private TimeSpan _ReleaseResourcesDelay = _DefaultReleaseResourcesDelay;
        /// <summary>
        /// A HashSet ignores a second Add of an ItemData it already contains, so an item queued
        /// twice is held once, with membership decided by ItemData's equality.
        /// </summary>
        private readonly HashSet<ItemData> _ItemsToUpdate = new HashSet<ItemData> ();

        /// <summary>
        /// Runs once per application domain, before the first UITable is created or any static
        /// member is touched. DependencyProperty.Register throws if the same name is registered
        /// twice for one owner type, and running once keeps each registration unique.
        /// </summary>
        static UITable ()
        {
            // A ComponentResourceKey pairs the owner type with a string id, so resource
            // dictionaries can define templates under these keys and code can look them up without
            // a plain string clash with other controls.
            DefaultEUIColorsLeftLabelTemplateKey = new ComponentResourceKey ( typeof ( UITable ), "DefaultEUIColorsLeftLabelTemplate" );
            DefaultEUITableRowColorsLeftLabelTemplateKey = new ComponentResourceKey ( typeof ( UITable ), "DefaultEUITableRowColorsLeftLabelTemplate" );
            // Default for _ReleaseResourcesDelay: 1 hour, 0 minutes and 0 seconds.
            _DefaultReleaseResourcesDelay = new TimeSpan ( 1, 0, 0 );
            // Default null and AffectsRender. The change callback forwards both the old and the
            // new list. The coercion callback throws for any non-null value that is not an IList,
            // so an array or List<T> is accepted, while a HashSet<T> or a lazy LINQ query throws
            // ArgumentException at assignment.
            AdditionalHoveredItemsProperty = DependencyProperty.Register ( "AdditionalHoveredItems",
                                                                           typeof ( IEnumerable ),
                                                                           typeof ( UITable ),
                                                                           new FrameworkPropertyMetadata ( null,
                                                                                                           FrameworkPropertyMetadataOptions.AffectsRender,
                                                                                                           ( o,
                                                                                                             args ) => ( ( UITable ) o ).OnAdditionalHoveredItemsChanged ( ( IEnumerable ) args.OldValue, ( IEnumerable ) args.NewValue ),
                                                                                                           ( o,
                                                                                                             value ) => {
                                                                                                                 // Null passes through so the property can be
                                                                                                                 // cleared. Only non-null values are type-checked.
                                                                                                                 if ( value != null && !( value is IList ) )
                                                                                                                 {
                                                                                                                     throw new ArgumentException ( "AdditionalHoveredItems should be of type IList." );
                                                                                                                 }

                                                                                                                 // Accepted values are returned unchanged, so
                                                                                                                 // coercion never substitutes a different list.
                                                                                                                 return value;
                                                                                                             } ) );
            // Default 0, and a change requests a new measure pass.
            AlternationCountProperty = DependencyProperty.Register ( "AlternationCount",
                                                                      typeof ( Int32 ),
                                                                      typeof ( UITable ),
                                                                      new FrameworkPropertyMetadata ( 0, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
            AreRowDetailsFrozenProperty = DependencyProperty.Register ( "AreRowDetailsFrozen",
                                                                        typeof ( Boolean ),
                                                                        typeof ( UITable ),
                                                                        new FrameworkPropertyMetadata ( false, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
            // Plain PropertyMetadata with no callbacks or layout flags, so assigning a customizer
            // triggers nothing here. Its value is only seen when other code reads it.
            AutoGeneratedColumnsCustomizerProperty = DependencyProperty.Register ( "AutoGeneratedColumnsCustomizer",
                                                                                   typeof ( UITableAutoGeneratedColumnsCustomizer ),
                                                                                   typeof ( UITable ),
                                                                                   new PropertyMetadata ( null ) );
            // The change handler is a static method that receives the instance and the event
            // arguments, unlike most properties here, which cast and forward to an instance
            // method. The default false means selected items are not brought into view unless
            // enabled.
            AutomaticallyBringIntoViewSelectedItemsProperty = DependencyProperty.Register ( "AutomaticallyBringIntoViewSelectedItems",
                                                                                            typeof ( Boolean ),
                                                                                            typeof ( UITable ),
                                                                                            new FrameworkPropertyMetadata ( false,
                                                                                                                            FrameworkPropertyMetadataOptions.AffectsArrange,
                                                                                                                            OnAutomaticallyBringIntoViewSelectedItemsChanged ) );
            // The change lambda passes only the new mode, so OnBorderModeChanged cannot see the
            // previous one. Both measure and render are invalidated.
            BorderModeProperty = DependencyProperty.Register ( "BorderMode",
                                                               typeof ( EUIBorderMode ),
                                                               typeof ( UITable ),
                                                               new FrameworkPropertyMetadata ( EUIBorderMode.Default,
                                                                                               FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
                                                                                               ( d,
                                                                                                 e ) => ( ( UITable ) d ).OnBorderModeChanged ( ( EUIBorderMode ) e.NewValue ) ) );
            // Column reordering, column resizing and row resizing all default to true, so users
            // can do them unless turned off.
            CanUserReorderColumnsProperty = DependencyProperty.Register ( "CanUserReorderColumns",
                                                                          typeof ( Boolean ),
                                                                          typeof ( UITable ),
                                                                          new FrameworkPropertyMetadata ( true, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
            CanUserResizeColumnsProperty = DependencyProperty.Register ( "CanUserResizeColumns",
                                                                         typeof ( Boolean ),
                                                                         typeof ( UITable ),
                                                                         new FrameworkPropertyMetadata ( true, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
            CanUserResizeRowsProperty = DependencyProperty.Register ( "CanUserResizeRows",
                                                                      typeof ( Boolean ),
                                                                      typeof ( UITable ),
                                                                      new FrameworkPropertyMetadata ( true, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
            // Default null. A change invalidates measure because header styles can alter header
            // size.
            ColumnHeaderStyleProperty = DependencyProperty.Register ( "ColumnHeaderStyle",
                                                                      typeof ( Style ),
                                                                      typeof ( UITable ),
                                                                      new FrameworkPropertyMetadata ( null, FrameworkPropertyMetadataOptions.AffectsMeasure ) );
            // Two-way by default, so a binding pushes edits back to its source without an explicit
            // Mode. The property type already restricts values to CurrentEditCellData, so the `as`
            // casts yield null only when the value itself is null.
            CurrentEditCellProperty = DependencyProperty.Register ( "CurrentEditCell",
                                                                    typeof ( CurrentEditCellData ),
                                                                    typeof ( UITable ),
                                                                    new FrameworkPropertyMetadata ( null,
                                                                                                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                                    ( o,
                                                                                                      args ) => ( ( UITable ) o ).OnCurrentEditCellChanged ( args.OldValue as CurrentEditCellData,
                                                                                                                                                             args.NewValue as CurrentEditCellData ) ) );
            // Typed as Object, so any content can be supplied. Changing it requests a new arrange
            // pass.
            EmptyLabelProperty = DependencyProperty.Register ( "EmptyLabel",
                                                               typeof ( Object ),
                                                               typeof ( UITable ),
                                                               new FrameworkPropertyMetadata ( null, FrameworkPropertyMetadataOptions.AffectsArrange ) );
            // Default 0, meaning no columns frozen. A change requests a new measure pass.
            FrozenColumnCountProperty = DependencyProperty.Register ( "FrozenColumnCount",
                                                                      typeof ( Int32 ),
                                                                      typeof ( UITable ),
                                                                      new FrameworkPropertyMetadata ( 0,
                                                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure ) );
            // The default is All. The change callback enforces two rules: None needs a
            // hierarchical column whenever columns exist, and it needs RowHeightMode XS or S. The
            // coercion callback holds the value at the default until the control is loaded and its
            // template applied, so before then the change callback does not run and no rule is
            // checked.
            GridLinesVisibilityProperty = DependencyProperty.Register ( "GridLinesVisibility",
                                                                        typeof ( EUITableGridLinesVisibility ),
                                                                        typeof ( UITable ),
                                                                        new PropertyMetadata ( EUITableGridLinesVisibility.All,
                                                                                               ( o,
                                                                                                 a ) => {
                                                                                                   UITable table = ( UITable ) o;
                                                                                                   // Only None with at least one column is checked.
                                                                                                   // With an empty Columns collection, None passes this
                                                                                                   // rule, so adding non-hierarchical columns
                                                                                                   // afterwards is not re-checked here.
                                                                                                   if ( ( EUITableGridLinesVisibility ) a.NewValue == EUITableGridLinesVisibility.None && table.Columns.Count > 0 )
                                                                                                   {
                                                                                                       // One hierarchical column anywhere is enough. For
                                                                                                       // example, three text columns with no hierarchical
                                                                                                       // column throw, while the same three plus one
                                                                                                       // IUITableHierarchicalColumn pass.
                                                                                                       if ( !table.Columns.Any ( column => column is IUITableHierarchicalColumn ) )
                                                                                                       {
                                                                                                           throw new NotSupportedException ( "EUITableGridLinesVisibility.None is only supported for hierarchical lists." );
                                                                                                       }
                                                                                                   }

                                                                                                   // Reads the current GridLinesVisibility, which
                                                                                                   // inside the change callback is already the new
                                                                                                   // value. RowHeightMode defaults to Auto, which is
                                                                                                   // neither XS nor S, so None is rejected until
                                                                                                   // RowHeightMode has been set to XS or S. The same
                                                                                                   // pair is checked again when RowHeightMode changes.
                                                                                                   if ( table.RowHeightMode != EUIRowHeightMode.XS && table.RowHeightMode != EUIRowHeightMode.S && table.GridLinesVisibility == EUITableGridLinesVisibility.None )
                                                                                                   {
                                                                                                       throw new NotSupportedException ( "EUITableGridLinesVisibility.None is only supported for EUIRowHeightMode.XS and EUIRowHeightMode.S." );
                                                                                                   }
                                                                                               },
                                                                                               ( o,
                                                                                                 value ) => {
                                                                                                     // Requests made before the control is ready are
                                                                                                     // parked rather than applied, which keeps the
                                                                                                     // validation above from running against a table that
                                                                                                     // is not yet set up.
                                                                                                     UITable                               table         = ( UITable ) o;
                                                                                                     // Taken from the registered metadata rather than
                                                                                                     // written as a literal, so it always matches the
                                                                                                     // default declared above, currently All.
                                                                                                     EUITableGridLinesVisibility           defaultValue  = ( EUITableGridLinesVisibility ) GridLinesVisibilityProperty.GetMetadata ( typeof ( UITable ) ).DefaultValue;
                                                                                                     // Both flags must be true. If either is false, the
                                                                                                     // request is deferred.
                                                                                                     if ( !table._IsLoaded || !table._IsTemplateApplied )
                                                                                                     {
                                                                                                         // Each early assignment overwrites the parked value,
                                                                                                         // so only the last request made before loading is
                                                                                                         // kept. The effective value returned meanwhile is
                                                                                                         // the default.
                                                                                                         table._GridLinesVisibilityDeferredInitialize = ( EUITableGridLinesVisibility ) value;
                                                                                                         return defaultValue;
                                                                                                     }

                                                                                                     return value;
                                                                                                 } ) );
            // The default is None, so headers are hidden unless requested. Coercion is delegated
            // to CoerceHeadersVisibility, and the change handler receives only the new value.
            HeadersVisibilityProperty = DependencyProperty.Register ( "HeadersVisibility",
                                                                      typeof ( UITableHeadersVisibility ),
                                                                      typeof ( UITable ),
                                                                      new FrameworkPropertyMetadata ( UITableHeadersVisibility.None,
                                                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                                                                      ( d,
                                                                                                        e ) => ( ( UITable ) d ).OnHeadersVisibilityChanged ( ( UITableHeadersVisibility ) e.NewValue ),
                                                                                                      ( d,
                                                                                                        value ) => ( ( UITable ) d ).CoerceHeadersVisibility ( ( UITableHeadersVisibility ) value ) ) );
            // Same null-or-IList rule as the other item collections. A non-list value throws
            // ArgumentException when assigned, before any change callback runs.
            HighlightedItemsProperty = DependencyProperty.Register ( "HighlightedItems",
                                                                     typeof ( IEnumerable ),
                                                                     typeof ( UITable ),
                                                                     new FrameworkPropertyMetadata ( null,
                                                                                                     FrameworkPropertyMetadataOptions.AffectsRender,
                                                                                                     ( o,
                                                                                                       args ) => ( ( UITable ) o ).OnHighlightedItemsChanged ( ( IEnumerable ) args.OldValue, ( IEnumerable ) args.NewValue ),
                                                                                                     ( o,
                                                                                                       value ) => {
                                                                                                           if ( value != null && !( value is IList ) )
                                                                                                           {
                                                                                                               throw new ArgumentException ( "HighlightedItems should be of type IList." );
                                                                                                           }

                                                                                                           return value;
                                                                                                       } ) );
            // No change callback, so a new hover value only becomes visible to readers of the
            // property. While _HoveredItemChangingLocked is true, coercion returns the current
            // value, so a set from a binding or from code leaves HoveredItem as it was.
            HoveredItemProperty = DependencyProperty.Register ( "HoveredItem",
                                                                typeof ( Object ),
                                                                typeof ( UITable ),
                                                                new FrameworkPropertyMetadata ( null,
                                                                                                FrameworkPropertyMetadataOptions.None,
                                                                                                null,
                                                                                                ( o,
                                                                                                  value ) => {
                                                                                                    UITable table = ( UITable ) o;
                                                                                                    // The locked branch returns HoveredItem read from
                                                                                                    // the same instance, so the coerced value equals the
                                                                                                    // current effective value and no change is raised.
                                                                                                    return table._HoveredItemChangingLocked ? ( ( UITable ) o ).HoveredItem : value;
                                                                                                } ) );
            // Forwards both the old and new flags. AffectsMeasure invalidates layout because
            // generating or removing columns changes the table's size.
            IsAutoGenerateColumnsProperty = DependencyProperty.Register ( "IsAutoGenerateColumns",
                                                                          typeof ( Boolean ),
                                                                          typeof ( UITable ),
                                                                          new FrameworkPropertyMetadata ( false,
                                                                                                          FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                                                                          ( o,
                                                                                                            args ) => ( ( UITable ) o ).OnIsAutoGenerateColumnsChanged ( ( Boolean ) args.OldValue,
                                                                                                                                                                         ( Boolean ) args.NewValue ) ) );
            // Cell selection, drag-and-drop permission and the dragging state are plain flags
            // defaulting to false, with no callbacks.
            IsCellSelectionEnabledProperty = DependencyProperty.Register ( "IsCellSelectionEnabled",
                                                                              typeof ( Boolean ),
                                                                              typeof ( UITable ),
                                                                              new PropertyMetadata ( false ) );
            IsDragAndDropAllowedProperty = DependencyProperty.Register ( "IsDragAndDropAllowed",
                                                                         typeof ( Boolean ),
                                                                         typeof ( UITable ),
                                                                         new PropertyMetadata ( false ) );
            IsDraggingProperty = DependencyProperty.Register ( "IsDragging",
                                                               typeof ( Boolean ),
                                                               typeof ( UITable ),
                                                               new PropertyMetadata ( false ) );
            // Nullable flag defaulting to null, which stands for a state that is neither editing
            // nor explicitly not editing. It is two-way by default. Coercion parks requests until
            // _DataGrid exists and turns true into false when the current cell cannot be edited.
            // The change callback forwards both old and new values.
            IsInEditModeProperty = DependencyProperty.Register ( "IsInEditMode",
                                                                 typeof ( Boolean? ),
                                                                 typeof ( UITable ),
                                                                 new FrameworkPropertyMetadata ( null,
                                                                                                 FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                                 ( o,
                                                                                                   args ) => {
                                                                                                       // The property type is Boolean?, so the `as
                                                                                                       // Boolean?` casts give null for null and the stored
                                                                                                       // flag otherwise.
                                                                                                       UITable table   = ( UITable ) o;
                                                                                                       table.OnIsInEditModeChanged ( args.OldValue as Boolean?, args.NewValue as Boolean? );
                                                                                                       return;
                                                                                                   },
                                                                                                 ( o,
                                                                                                   value ) => {
                                                                                                     UITable table   = ( UITable ) o;
                                                                                                     // Before _DataGrid is assigned there is no current
                                                                                                     // cell to check, so the request is saved and the
                                                                                                     // effective value is held at null.
                                                                                                     if ( table._DataGrid == null )
                                                                                                     {
                                                                                                         table._IsInEditModeInitialization = value as Boolean?;
                                                                                                         // Returning null keeps IsInEditMode at its unset
                                                                                                         // state. If the stored value equals the current
                                                                                                         // null, no change callback fires.
                                                                                                         return null;
                                                                                                     }

                                                                                                     // Only a request for true is checked. False and null
                                                                                                     // pass through unchanged.
                                                                                                     if ( value is Boolean && ( Boolean ) value )
                                                                                                     {
                                                                                                         // A current cell without a column, meaning no
                                                                                                         // current cell, or one in a read-only column cannot
                                                                                                         // enter edit mode. For example, setting true while
                                                                                                         // the focus is in a read-only column yields false.
                                                                                                         if ( table._DataGrid.CurrentCell.Column == null || table._DataGrid.CurrentCell.Column.IsReadOnly )
                                                                                                         {
                                                                                                             return false;
                                                                                                         }
                                                                                                     }

                                                                                                     return value;
                                                                                                 } ) );
            // Attached and inheriting. A value set on a row or other container flows down to every
            // descendant element that has no local value, so templates inside the row can bind to
            // it. The hovered and selected flags below work the same way, and all three default to
            // false.
            IsItemHighlightedProperty = DependencyProperty.RegisterAttached ( "IsItemHighlighted",
                                                                              typeof ( Boolean ),
                                                                              typeof ( UITable ),
                                                                              new FrameworkPropertyMetadata ( false, FrameworkPropertyMetadataOptions.Inherits ) );
            IsItemHoveredProperty = DependencyProperty.RegisterAttached ( "IsItemHovered",
                                                                          typeof ( Boolean ),
                                                                          typeof ( UITable ),
                                                                          new FrameworkPropertyMetadata ( false, FrameworkPropertyMetadataOptions.Inherits ) );
            IsItemSelectedProperty = DependencyProperty.RegisterAttached ( "IsItemSelected",
                                                                           typeof ( Boolean ),
                                                                           typeof ( UITable ),
                                                                           new FrameworkPropertyMetadata ( false, FrameworkPropertyMetadataOptions.Inherits ) );
            // Plain flag defaulting to false, with no callback here. Any reaction to Return is
            // handled elsewhere.
            IsNextSelectedOnReturnProperty = DependencyProperty.Register ( "IsNextSelectedOnReturn",
                                                                           typeof ( Boolean ),
                                                                           typeof ( UITable ),
                                                                           new PropertyMetadata ( false ) );
            // No change callback. While _IsSelectedItemsChangingLocked is true, coercion keeps the
            // current value, so outside writes have no effect. It defaults to false.
            IsSelectedItemsChangingProperty = DependencyProperty.Register ( "IsSelectedItemsChanging",
                                                                            typeof ( Boolean ),
                                                                            typeof ( UITable ),
                                                                            new FrameworkPropertyMetadata ( false,
                                                                                                            FrameworkPropertyMetadataOptions.None,
                                                                                                            null,
                                                                                                            ( o,
                                                                                                              value ) => {
                                                                                                                  UITable table = ( UITable ) o;
                                                                                                                  // Returns the current effective value in the locked
                                                                                                                  // case, so the property system sees no change.
                                                                                                                  return table._IsSelectedItemsChangingLocked ? ( ( UITable ) o ).IsSelectedItemsChanging : value;
                                                                                                              } ) );
            // The static handler receives only the instance and ignores the event arguments, so it
            // cannot tell the old value from the new one and must read IsStandalone itself.
            IsStandaloneProperty = DependencyProperty.Register ( "IsStandalone",
                                                                 typeof ( Boolean ),
                                                                 typeof ( UITable ),
                                                                 new PropertyMetadata ( false, ( d,
                                                                                                 e ) => OnIsStandaloneChanged ( d ) ) );
            // Unlike SelectedItems and the other item lists, there is no IList check here, so any
            // IEnumerable, including a lazy sequence, is accepted. Both the old and new sources
            // are forwarded.
            ItemsSourceProperty = DependencyProperty.Register ( "ItemsSource",
                                                                typeof ( IEnumerable ),
                                                                typeof ( UITable ),
                                                                new FrameworkPropertyMetadata ( null,
                                                                                                FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                                                                ( o,
                                                                                                  args ) => ( ( UITable ) o ).OnItemsSourceChanged ( ( IEnumerable ) args.OldValue, ( IEnumerable ) args.NewValue ) ) );
            // Default EUISelectionType.Default. A change invalidates both measure and render.
            ModeProperty = DependencyProperty.Register ( "Mode",
                                                         typeof ( EUISelectionType ),
                                                         typeof ( UITable ),
                                                         new FrameworkPropertyMetadata ( EUISelectionType.Default,
                                                                                         FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender ) );
            // Reuses the DataGrid enumeration, with row details collapsed by default.
            RowDetailsVisibilityModeProperty = DependencyProperty.Register ( "RowDetailsVisibilityMode",
                                                                             typeof ( DataGridRowDetailsVisibilityMode ),
                                                                             typeof ( UITable ),
                                                                             new FrameworkPropertyMetadata ( DataGridRowDetailsVisibilityMode.Collapsed,
                                                                                                             FrameworkPropertyMetadataOptions.AffectsMeasure ) );
            // Two-way by default, so a bound view model receives the selection without an explicit
            // Mode. Both old and new items are forwarded to OnSelectedItemChanged.
            SelectedItemProperty = DependencyProperty.Register ( "SelectedItem",
                                                                 typeof ( Object ),
                                                                 typeof ( UITable ),
                                                                 new FrameworkPropertyMetadata ( null,
                                                                                                 FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
                                                                                                 | FrameworkPropertyMetadataOptions.AffectsRender,
                                                                                                 ( o,
                                                                                                   args ) => ( ( UITable ) o ).OnSelectedItemChanged ( args.OldValue, args.NewValue ) ) );
            // Same null-or-IList rule as the other item collections. Passing a non-list, such as a
            // query result, throws before OnSelectedItemsChanged is called.
            SelectedItemsProperty = DependencyProperty.Register ( "SelectedItems",
                                                                   typeof ( IEnumerable ),
                                                                   typeof ( UITable ),
                                                                   new FrameworkPropertyMetadata ( null,
                                                                                                   FrameworkPropertyMetadataOptions.AffectsRender,
                                                                                                   ( o,
                                                                                                     args ) => ( ( UITable ) o ).OnSelectedItemsChanged ( ( IEnumerable ) args.OldValue, ( IEnumerable ) args.NewValue ),
                                                                                                   ( o,
                                                                                                     value ) => {
                                                                                                         if ( value != null && !( value is IList ) )
                                                                                                         {
                                                                                                             throw new ArgumentException ( "SelectedItems should be of type IList." );
                                                                                                         }

                                                                                                         return value;
                                                                                                     } ) );
            // Plain metadata with no callbacks. The filter is only consulted where other code
            // reads it.
            SelectionFilterProperty = DependencyProperty.Register ( "SelectionFilter",
                                                                    typeof ( UITableSelectionFilter ),
                                                                    typeof ( UITable ),
                                                                    new PropertyMetadata ( null ) );
            // Defaults to Single. Only a switch to Single triggers work here; switching to any
            // other mode does nothing in this callback.
            SelectionModeProperty = DependencyProperty.Register ( "SelectionMode",
                                                                  typeof ( DataGridSelectionMode ),
                                                                  typeof ( UITable ),
                                                                  new FrameworkPropertyMetadata ( DataGridSelectionMode.Single,
                                                                                                  FrameworkPropertyMetadataOptions.AffectsRender,
                                                                                                  ( o,
                                                                                                    args ) => {
                                                                                                      UITable table = ( UITable ) o;
                                                                                                      if ( ( DataGridSelectionMode ) args.NewValue == DataGridSelectionMode.Single )
                                                                                                      {
                                                                                                          // Replays the current SelectedItem as if newly
                                                                                                          // selected from nothing, so the selection state is
                                                                                                          // rebuilt around that single item.
                                                                                                          table.OnSelectedItemChanged ( null, table.SelectedItem );
                                                                                                      }
                                                                                                  } ) );
            // Same null-or-IList rule as the other item collections, with both old and new values
            // forwarded.
            SeparatedItemsProperty = DependencyProperty.Register ( "SeparatedItems",
                                                                   typeof ( IEnumerable ),
                                                                   typeof ( UITable ),
                                                                   new FrameworkPropertyMetadata ( null,
                                                                                                   FrameworkPropertyMetadataOptions.AffectsRender,
                                                                                                   ( o,
                                                                                                     args ) => ( ( UITable ) o ).OnSeparatedItemsChanged ( ( IEnumerable ) args.OldValue, ( IEnumerable ) args.NewValue ),
                                                                                                   ( o,
                                                                                                     value ) => {
                                                                                                         if ( value != null && !( value is IList ) )
                                                                                                         {
                                                                                                             throw new ArgumentException ( "SeparatedItems should be of type IList." );
                                                                                                         }

                                                                                                         return value;
                                                                                                     } ) );
            // Two-way by default, so settings written by the table reach a bound source. Setting
            // null does nothing, and neither does any value assigned while _IsSettingsLocked is
            // true. Only a non-null string with the lock cleared is parsed by ReadXmlString.
            SettingsProperty = DependencyProperty.Register ( "Settings",
                                                             typeof ( String ),
                                                             typeof ( UITable ),
                                                             new FrameworkPropertyMetadata ( null,
                                                                                             FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                             ( o,
                                                                                               args ) => {
                                                                                                 UITable table = ( UITable ) o;
                                                                                                 // Both conditions must hold. A null therefore never
                                                                                                 // clears previously applied settings through this
                                                                                                 // path.
                                                                                                 if ( args.NewValue != null && !table._IsSettingsLocked )
                                                                                                 {
                                                                                                     table.ReadXmlString ( ( String ) args.NewValue );
                                                                                                 }
                                                                                             } ) );
            // The default is Auto, and a change re-measures the parent. The change callback
            // rejects some sizes for certain column types, re-checks the combination with
            // GridLinesVisibility, and only then recalculates the row height, so a rejected mode
            // never reaches CalculateRowHeight.
            RowHeightModeProperty = DependencyProperty.Register ( "RowHeightMode",
                                                                  typeof ( EUIRowHeightMode ),
                                                                  typeof ( UITable ),
                                                                  new FrameworkPropertyMetadata ( EUIRowHeightMode.Auto,
                                                                                                  FrameworkPropertyMetadataOptions.AffectsParentMeasure,
                                                                                                  ( o,
                                                                                                    args ) => {
                                                                                                      UITable table           = ( UITable ) o;
                                                                                                      EUIRowHeightMode mode   = ( EUIRowHeightMode ) args.NewValue;
                                                                                                      switch ( mode )
                                                                                                      {
                                                                                                          // Auto and S skip the column-type check entirely and
                                                                                                          // are accepted with any columns.
                                                                                                          case EUIRowHeightMode.Auto:
                                                                                                          case EUIRowHeightMode.S:
                                                                                                              {
                                                                                                                  break;
                                                                                                              }

                                                                                                          default:
                                                                                                              {
                                                                                                                  // M is also exempt, so only the remaining sizes,
                                                                                                                  // such as XS, are restricted, and only when columns
                                                                                                                  // already exist. With no columns, any size passes
                                                                                                                  // here.
                                                                                                                  if ( mode != EUIRowHeightMode.M && table.Columns.Count > 0 )
                                                                                                                  {
                                                                                                                      // Check box, combo box and numeric columns block the
                                                                                                                      // restricted sizes. For example, XS with one
                                                                                                                      // UITableCheckBoxColumn throws, while XS with only
                                                                                                                      // text columns passes.
                                                                                                                      if ( table.Columns.Any ( c => c is UITableCheckBoxColumn || c is UITableComboBoxColumn || c is UITableNumericColumn ) )
                                                                                                                      {
                                                                                                                          // The enumeration name is formatted into the
                                                                                                                          // message, so XS produces "The size XS is only
                                                                                                                          // supported for text and template columns."
                                                                                                                          throw new NotSupportedException ( string.Format ( "The size {0} is only supported for text and template columns.", mode ) );
                                                                                                                      }
                                                                                                                  }

                                                                                                                  break;
                                                                                                              }
                                                                                                      }

                                                                                                      // The counterpart of the check in the
                                                                                                      // GridLinesVisibility callback. While grid lines are
                                                                                                      // None, changing to M or Auto throws, while XS and S
                                                                                                      // are allowed.
                                                                                                      if ( mode != EUIRowHeightMode.XS && mode != EUIRowHeightMode.S && table.GridLinesVisibility == EUITableGridLinesVisibility.None )
                                                                                                      {
                                                                                                          throw new NotSupportedException ( "EUITableGridLinesVisibility.None is only supported for EUIRowHeightMode.XS and EUIRowHeightMode.S." );
                                                                                                      }

                                                                                                      // Reached only when neither check above threw.
                                                                                                      table.CalculateRowHeight ( );
                                                                                                  } ) );
            // These converters, selectors and providers are assigned once in the static
            // constructor, so one instance of each serves every UITable and every template that
            // references them.
            DataGridRowMouseOverConverter                    = new DataGridRowMouseOver ();
            DataGridRowToTreeItemConverter                   = new DataGridRowToTreeItem ();
            DataGridCellToToggleButtonVisibilityConverter    = new DataGridCellToToggleButtonVisibility ();
            ItemExpanderIndentConverter                      = new ItemExpanderIndentConverterInt ();
            SelectionColorConverter                          = new SelectionColorConverterInt ();
            IsFirstOrLastHeaderItemPaddingConverter          = new IsFirstOrLastHeaderItemPaddingConverterInt ();
            IsFirstOrLastCellItemMarginConverter             = new IsFirstOrLastCellItemMarginConverterInt ();
            IsFirstOrLastCellItemPaddingConverter            = new IsFirstOrLastCellItemPaddingConverterInt ();
            IsFirstOrLastHeaderItemMarginConverter           = new IsFirstOrLastHeaderItemMarginConverterInt ();
            IsFirstOrLastCellContentPresenterMarginConverter = new IsFirstOrLastCellContentPresenterMarginConverterInt ();
            FrozenColumnSeparatorIsVisibleConverter          = new FrozenColumnSeparatorIsVisible ();
            LeftLabelIndentCalculator                        = new LeftLabelIndentCalculatorInt ();
            BorderThicknessConverterZui                      = new BorderThicknessConverterZuiInt ();
            HeaderBorderThicknessConverter                   = new HeaderBorderThicknessConverterInt ();
            RowHeightConverter                               = new RowHeightConverterInt ();
            MinRowHeightConverter                            = new MinRowHeightConverterInt ();
            // The template selector and the sort command provider are created here alongside the
            // converters, so they too are single instances shared by every table.
            LeftLabelTemplateSelector                        = new LeftLabelTemplateSelectorInt ();
            SortCommandProvider                              = new SortCommandProviderInt ();
            HeadersVisibilityConverter                       = new HeadersVisibilityToVisibilityConverter ();
            // Points the default style lookup at UITable, so WPF uses the theme style keyed by
            // this type instead of the one inherited from Control.
            DefaultStyleKeyProperty.OverrideMetadata ( typeof ( UITable ), new FrameworkPropertyMetadata ( typeof ( UITable ) ) );
        }

        #region Properties
        /// <summary>
        ///     Defines columns.
        /// </summary>
        [Category ( "UI" )]
        [Description ( "Defines columns." )]
        public ObservableCollection<UITableColumn> Columns { get; } = new ObservableCollection<UITableColumn> ();

        /// <summary>
        ///     Defines columns.
        /// </summary>
        [Category ( "UI" )]
        [Description ( "Defines columns." )]
        public Collection<string> AutoGeneratedColumnsNamesSkipCollection { get; } = new Collection<string> ();
        #endregion

        #region Construction
        /// <summary>
        ///     Default constructor.
        /// </summary>
        public UITable ()
            : base ()
        {
            // Columns is created by its property initializer before the constructor body runs, so
            // it is never null here, and the handler sees every column added afterwards.
            Columns.CollectionChanged               += OnColumnsCollectionChanged;
            // Loaded and Unloaded can each fire more than once as the control enters and leaves
            // the visual tree, so their handlers run on every transition, not just the first.
            Loaded                                  += OnLoaded;
            Unloaded                                += OnUnloaded;
            // A single service instance creates all the listeners below.
            UIWeakEventListenerService service      = new UIWeakEventListenerService ();
            // The only listener created as a property listener. The others are enumerable
            // listeners.
            _LastDataGridItems                      = service.CreateWeakPropertyEventListeners ();
            // Six separate enumerable listeners are created: ItemsSource, the selected,
            // highlighted, separated and additional hovered items each get their own, plus the
            // data column items. Keeping them separate lets one collection be swapped without
            // affecting the others.
            _ItemsSourceListener                    = service.CreateWeakEnumerableEventListener ();
            _SelectedItemsListener                  = service.CreateWeakEnumerableEventListener ();
            _HighlightedItemsListener               = service.CreateWeakEnumerableEventListener ();
            _SeparatedItemsListener                 = service.CreateWeakEnumerableEventListener ();
            _AdditionalHoveredItemsListener         = service.CreateWeakEnumerableEventListener ();
            _DataColumnItemsListener                = service.CreateWeakEnumerableEventListener ();
            // Read once at construction and cached, so a later change to the design-mode flag is
            // not picked up.
            _IsInDesignMode                         = DesignerProperties.GetIsInDesignMode ( this );
            // The three notifier collections start empty. They are typed by what they watch:
            // Double for column width, Visibility for column visibility, and a nullable
            // ListSortDirection for a UITableColumn's sort state.
            _WidthNotifiers                         = new ObservableCollection<DependencyPropertyChangedNotifier<DataGridColumn, Double>> ();
            _VisibilityNotifiers                    = new ObservableCollection<DependencyPropertyChangedNotifier<DataGridColumn, Visibility>> ();
            _SortNotifiers                          = new ObservableCollection<DependencyPropertyChangedNotifier<UITableColumn, ListSortDirection?>> ();
            // The command passes its parameter, a UITableColumn, to OnSortColumn.
            _SortCommand                            = new RelayCommand<UITableColumn> ( OnSortColumn );
            // The drag source is given this table, its start and finish handlers are attached, and
            // only then is it registered through SetDragDropSource, so no drag event fires before
            // the handlers exist.
            UITableDragSourceProvider dragSource    = new UITableDragSourceProvider ( this );
            dragSource.DragStarted                  += OnDragSourceDragStarted;
            dragSource.DragFinished                 += OnDragSourceDragFinished;
            UIDragDropBehaviour.SetDragDropSource ( this, dragSource );
            // The drag target follows the same order: all four handlers, for drop, enter, leave
            // and over, are attached before SetDragDropTarget registers it on this table.
            UITableDragTargetProvider dragTarget    = new UITableDragTargetProvider ( this );
            dragTarget.DropFinished                 += OnDropTargetDropFinished;
            dragTarget.DragEntered                  += OnTargetDragEntered;
            dragTarget.DragLeft                     += OnTargetDragLeft;
            dragTarget.DraggingOver                 += OnTargetDraggingOver;
            UIDragDropBehaviour.SetDragDropTarget ( this, dragTarget );
            // Created last, after the listeners, notifiers and drag providers have been set up.
            _TableSelector                          = new UITableSelector ( this );
        }
        #endregion
    }
}
