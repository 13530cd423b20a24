/*
 * A WPF ListBox that lets an owner replace the container overrides (prepare, clear, get,
 * is-own-container) through IUIItemsControl handlers, each given the base implementation as a
 * delegate it may call or skip. With no handler set, items implementing IUIListBoxIconItem get
 * UIListBoxIconItem containers whose Icon, ToolTip and IsEnabled are bound to the item.
 * IsItemItsOwnContainerOverride stores the needed container type in _ContainerType, and the
 * GetContainerForItemOverride call that follows for the same item reads it, so the two depend on
 * that order. Item changes are re-raised through the interface's CollectionChanged event, and the
 * DynamicItemHeightUpdater converter keeps DynamicItemHeight, which an ItemStepSize change resets.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UIListBox : ListBox, IDisposable, IUIItemsControl, IUIControl
    {
        static UIListBox()
        {
            // The following line is required for the association of this Control Style with this Control Type
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIListBox), new FrameworkPropertyMetadata(typeof(UIListBox)));
        }

        public static readonly double DefaultItemHeight = 29;

        /// <summary>
        /// Container type for the item being generated, set in IsItemItsOwnContainerOverride; null
        /// means the default ListBoxItem container.
        /// </summary>
        private Type _ContainerType;
        /// <summary>
        /// Backing delegate for the explicit IUIItemsControl.CollectionChanged event; raised only
        /// from OnItemsChanged.
        /// </summary>
        private event NotifyCollectionChangedEventHandler _CollectionChanged;


        /// <summary>
        /// Private, but registered by name so it can be set through the property system; NaN means
        /// no height has been computed yet, and any change re-measures the control.
        /// </summary>
        private static readonly DependencyProperty DynamicItemHeightProperty = DependencyProperty.Register("DynamicItemHeight", typeof(double), typeof(UIListBox), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty EmptyLabelProperty = DependencyProperty.Register("EmptyLabel", typeof(object), typeof(UIListBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));
        /// <summary>
        /// Its Top and Bottom are subtracted from the computed DynamicItemHeight, so the default
        /// bottom of 1 takes one unit off each result.
        /// </summary>
        public static readonly DependencyProperty InlineMarginProperty = DependencyProperty.Register("InlineMargin", typeof(Thickness), typeof(UIListBox), new PropertyMetadata(new Thickness(0, 0, 0, 1)));
        /// <summary>
        /// Used as a coerce callback: it returns the value unchanged and only resets
        /// DynamicItemHeight to NaN when the step size really changes, e.g. 30 to 40 resets it, 30
        /// to 30 keeps it, and NaN on either side always resets.
        /// </summary>
        public static readonly DependencyProperty ItemStepSizeProperty = DependencyProperty.Register("ItemStepSize", typeof(double), typeof(UIListBox), new FrameworkPropertyMetadata(30d, FrameworkPropertyMetadataOptions.AffectsMeasure, null, (o, value) =>
            {
                // if the steps size is changed we need to reset the calculated item height
                if (o is UIListBox && value is double)
                {
                    var lb = (UIListBox)o;
                    var newStepSize = (double)value;
                    if (double.IsNaN(newStepSize) || double.IsNaN(lb.ItemStepSize) || Math.Abs(newStepSize - lb.ItemStepSize) > double.Epsilon)
                        lb.DynamicItemHeight = double.NaN;
                }
                return value;
            }));
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(Enumerations.EUISelectionType), typeof(UIListBox), new PropertyMetadata(Enumerations.EUISelectionType.Default));

        [Category("UI")]
        [Description("Gets or sets a item step size.")]
        [TypeConverter(typeof(LengthConverter))]
        private double DynamicItemHeight { get => (double)GetValue(DynamicItemHeightProperty); set => SetValue(DynamicItemHeightProperty, value); }

        [Category("UI")]
        [Description("Defines generic string to be shown if Items are empty.")]
        public object EmptyLabel { get => GetValue(EmptyLabelProperty); set => SetValue(EmptyLabelProperty, value); }

        [Category("UI")]
        [Description("Gets or sets the margin for System.Windows.Controls.ListBoxItem elements.")]
        public Thickness InlineMargin { get => (Thickness)GetValue(InlineMarginProperty); set => SetValue(InlineMarginProperty, value); }

        [Category("UI")]
        [Description("Gets or sets a item step size.")]
        [TypeConverter(typeof(LengthConverter))]
        public double ItemStepSize { get => (double)GetValue(ItemStepSizeProperty); set => SetValue(ItemStepSizeProperty, value); }

        [Category("UI")]
        [Description("Gets or sets the visual appearance for special use cases.")]
        public Enumerations.EUISelectionType Mode { get => (Enumerations.EUISelectionType)GetValue(ModeProperty); set => SetValue(ModeProperty, value); }

        /// <summary>
        /// Shared converter instance for multi-bindings in templates; it is hidden from editor
        /// completion because it only works through its side effect on the list box.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter DynamicItemHeightUpdater { get; } = new DynamicItemHeightUpdaterInt();

        IEnumerator IUIControl.LogicalChildrenInt => LogicalChildren;

        /// <summary>
        /// Each handler's first argument wraps the matching base method, so a handler can replace
        /// the default behaviour entirely or call it before or after its own work.
        /// </summary>
        Action<Action<DependencyObject, object>, DependencyObject, object> IUIItemsControl.PrepareContainerForItemOverrideHandler { get; set; }
        Action<Action<DependencyObject, object>, DependencyObject, object> IUIItemsControl.ClearContainerForItemOverrideHandler { get; set; }
        Func<Func<DependencyObject>, DependencyObject> IUIItemsControl.GetContainerForItemOverrideHandler { get; set; }
        Func<Func<object, bool>, object, bool> IUIItemsControl.IsItemItsOwnContainerOverrideHandler { get; set; }
        ItemCollection IUIItemsControl.Items => Items;
        bool IUIItemsControl.HasItems => HasItems;
        ItemContainerGenerator IUIItemsControl.ItemContainerGenerator => ItemContainerGenerator;

        /// <summary>
        /// Explicit accessors that forward subscriptions to the private _CollectionChanged
        /// delegate.
        /// </summary>
        event NotifyCollectionChangedEventHandler IUIItemsControl.CollectionChanged
        {
            add
            {
                _CollectionChanged += value;
            }
            remove
            {
                _CollectionChanged -= value;
            }
        }

        public UIListBox() 
        {
            Unloaded += OnUnloaded;
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Same dispose pattern as the other controls: synchronous dispatcher call, unhook, then
        /// one direct OnUnloaded call with null args.
        /// </summary>
        public void Dispose()
        {
            Dispatcher?.Invoke(() =>
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            });
        }

        /// <summary>
        /// Only the first added item is examined; a change that only removes items leaves
        /// IsFirstOrLastSelected as it was.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is object selectedItem)
            {
                var lastIndex = Items.Count - 1;
                // Index 0 is checked first, so in a one-item list the single item counts as first
                // (true) even though it is also last.
                if (Items.IndexOf(selectedItem) == 0)
                    IsFirstOrLastSelected = true;
                else if (Items.IndexOf(selectedItem) == lastIndex)
                    IsFirstOrLastSelected = false;
                else
                    IsFirstOrLastSelected = null;
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs args)
        {
            base.OnItemsChanged(args);
            // Base runs first so Items already reflects the change when listeners see it; Items,
            // not the list box, is passed as the sender.
            _CollectionChanged?.Invoke(Items, args);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // A set handler replaces the whole default path, including the icon bindings below,
            // unless it calls them itself.
            if (((IUIItemsControl)this).PrepareContainerForItemOverrideHandler != null)
            {
                ((IUIItemsControl)this).PrepareContainerForItemOverrideHandler(new Action<DependencyObject, object>((elem, itm) => { base.PrepareContainerForItemOverride(elem, itm); }), element, item);
                return;
            }

            base.PrepareContainerForItemOverride(element, item);
            // The item != element test skips items that are their own container, which need no
            // bindings to themselves.
            if (item is IUIListBoxIconItem && item != element)
            {
                // Icon uses UIIconBinding instead of a plain Binding; a null fallback on Icon is
                // turned into UIIconBase.NoType by UIListBoxIconItem's coercion.
                BindingOperations.SetBinding(element, UIListBoxIconItem.IconProperty, new UIIconBinding() { Source = item, Path = new PropertyPath(nameof(UIListBoxIconItem.Icon)), FallbackValue = null });
                BindingOperations.SetBinding(element, ToolTipProperty, new Binding() { Source = item, Path = new PropertyPath(nameof(UIListBoxIconItem.ToolTip)), FallbackValue = null });
                BindingOperations.SetBinding(element, IsEnabledProperty, new Binding() { Source = item, Path = new PropertyPath(nameof(UIListBoxIconItem.IsEnabled)), FallbackValue = null });
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            if (((IUIItemsControl)this).ClearContainerForItemOverrideHandler != null)
            {
                ((IUIItemsControl)this).ClearContainerForItemOverrideHandler(new Action<DependencyObject, object>((elem, itm) => { base.ClearContainerForItemOverride(elem, itm); }), element, item);
                return;
            }

            // Clears exactly the three bindings set in PrepareContainerForItemOverride before the
            // base clean-up runs.
            if (item is IUIListBoxIconItem && item != element)
            {
                BindingOperations.ClearBinding(element, UIListBoxIconItem.IconProperty);
                BindingOperations.ClearBinding(element, ToolTipProperty);
                BindingOperations.ClearBinding(element, IsEnabledProperty);
            }
            base.ClearContainerForItemOverride(element, item);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Precedence: the handler, then a plain base container when no type was recorded, else
            // a new instance of the recorded type, which must derive from ListBoxItem or the
            // helper's exception is thrown.
            return ((IUIItemsControl)this).GetContainerForItemOverrideHandler != null
                ? ((IUIItemsControl)this).GetContainerForItemOverrideHandler(new Func<DependencyObject>(() => base.GetContainerForItemOverride()))
                : _ContainerType == null ? base.GetContainerForItemOverride() :
                    (Activator.CreateInstance(_ContainerType) as ListBoxItem ?? throw Helpers.Exceptions.UIExceptions.ThrowUINotSupportedContainerTypeException(_ContainerType));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            if (((IUIItemsControl)this).IsItemItsOwnContainerOverrideHandler != null)
                return ((IUIItemsControl)this).IsItemItsOwnContainerOverrideHandler(new Func<object, bool>((itm) => { return base.IsItemItsOwnContainerOverride(itm); }), item);

            // Every branch assigns _ContainerType, so a value left from an earlier item never
            // leaks into the next container.
            switch (item)
            {
                case ListBoxItem listBoxItem:
                    _ContainerType = null;
                    return true;
                case IUIListBoxIconItem iconItem:
                    _ContainerType = typeof(UIListBoxIconItem);
                    return false;
                default:
                    _ContainerType = null;
                    return false;
            }
        }

        void IUIItemsControl.RemoveChild(FrameworkElement child)
        {
            // A null child or one whose logical parent is another element is ignored.
            if (child?.Parent == this)
            {
                RemoveLogicalChild(child);
                RemoveVisualChild(child);
            }
        }

        /// <summary>
        /// True when the first item was selected, false for the last, null for any other index;
        /// stays null until a selection is made.
        /// </summary>
        public bool? IsFirstOrLastSelected { get; private set; }


        #region helper classes

        /// <summary>
        /// Expects values as [list box, item height, actual height]; it always returns
        /// Binding.DoNothing, so its only effect is updating the list box's DynamicItemHeight.
        /// </summary>
        private sealed class DynamicItemHeightUpdaterInt : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values.Length != 3 || !(values[0] is UIListBox lb) || !(values[1] is double itemHeight) || !(values[2] is double actualHeight))
                    return Binding.DoNothing;
                float dpi;
                // The screen DPI is read through GDI+ for the desktop window; above 96 DPI the
                // actual height is rounded to a whole number before dividing.
                using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                    dpi = g.DpiX;
                var actHeight = dpi > 96 ? Math.Round(actualHeight) : actualHeight;

                if (double.IsNaN(itemHeight))
                    lb.DynamicItemHeight = double.NaN;
                else
                {
                    // Heights below 1 are raised to 1 so the division below cannot blow up on zero
                    // or tiny values.
                    var itmHeight = itemHeight < 1 ? 1 : itemHeight;
                    // Rounds the height up to whole item steps, then removes the vertical inline
                    // margin; e.g. actual 100, item 30, default margin gives ceil(100/30)=4,
                    // 4*30=120, 120-0-1=119.
                    var height = Math.Ceiling(actHeight / itmHeight) * itmHeight - lb.InlineMargin.Top - lb.InlineMargin.Bottom;
                    // The value only grows; a smaller result is ignored until a NaN item height or
                    // an ItemStepSize change resets it.
                    if (double.IsNaN(lb.DynamicItemHeight) || lb.DynamicItemHeight < height)
                        lb.DynamicItemHeight = height;
                }
                return Binding.DoNothing;
            }

            /// <summary>
            /// One-way only; reverse conversion is not supported.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
        }
        #endregion helper classes

        public enum LayerActive
        {
            BgFill,
            BgStroke,
            Txt,
            Icn,
        }

        public enum LayerActivePrimary
        {
            BgFill,
            BgStroke,
            Txt,
            Icn,
        }

        public enum LayerDefault
        {
            BgFill,
            BgStroke,
            Txt,
            Icn,
            EmptyTxt,
            EmptyBg,
        }

        public enum Spacing
        {
            Margin,
            ItemPadding,
            ItemMinHeight,
        }
    }
}
