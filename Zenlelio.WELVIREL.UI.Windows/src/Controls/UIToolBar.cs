/*
 * Implements a toolbar control that shows IUIToolBarItem entries through a UIItemsControl taken
 * from its template, and forwards its own items-control interface members to that inner control.
 * Initialize, run once the template is available, installs four container override handlers and
 * binds the inner control's ItemTemplateSelector. Release undoes both, so the forwarding members
 * act on nothing outside that window. Every IUIToolBarItem other than UIToolBarGroup and
 * UIToolBarSpacing is wrapped in a ContentPresenter. The nested ItemDataTemplateSelector picks
 * each item's template from the toolbar's Mode, an optional user selector and resources keyed by
 * interface name. Static converter properties compute radio group names, item margins and border
 * thicknesses, main group border visibility and icon visibility for bindings.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;

using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UIToolBar : UIItemsSourceControl<IEnumerable<IUIToolBarItem>>, IUIItemsControl, IUIControl
    {
        /// <summary>
        /// Inner items control taken from the template in Initialize and set back to null in
        /// Release. While it is null, every forwarding member below returns null or ignores the
        /// call.
        /// </summary>
        private UIItemsControl _ItemsControl;

        /// <summary>
        /// Written by ItemsControlIsItemItsOwnContainerOverride and read by
        /// ItemsControlGetContainerForItemOverride, so it carries the decision for the item tested
        /// most recently. This relies on the generator calling those two for one item in that
        /// order, with no other item tested in between.
        /// </summary>
        private Type _ContainerType;

        /// <summary>
        /// Default null. RadioButtonGroupName reads it as a fallback group name and, when it is
        /// empty, writes a generated name into it.
        /// </summary>
        internal static readonly DependencyProperty DefaultGroupNameProperty = DependencyProperty.RegisterAttached("DefaultGroupName", typeof(string), typeof(UIToolBar), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Nullable with a null default, so reading it tells an unset element apart from one
        /// explicitly set to false.
        /// </summary>
        public static readonly DependencyProperty IsSpacingProperty = DependencyProperty.RegisterAttached("IsSpacing", typeof(bool?), typeof(UIToolBar), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// AffectsMeasure makes a new panel template trigger a new measure pass of the toolbar.
        /// </summary>
        internal static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(UIToolBar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Registered as attached so GetMode can read it from any UIElement, not only from the
        /// toolbar's own Mode property. The metadata has no Inherits flag, so a value set on the
        /// toolbar does not flow down to its descendants.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.RegisterAttached("Mode", typeof(EUIToolBarMode), typeof(UIToolBar), new FrameworkPropertyMetadata(EUIToolBarMode.Default));

        /// <summary>
        /// Horizontal by default; AffectsMeasure makes any change trigger a new measure pass.
        /// </summary>
        internal static readonly DependencyProperty OrientationProperty = DependencyProperty.RegisterAttached("Orientation", typeof(Orientation), typeof(UIToolBar), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure));

        internal static string GetDefaultGroupName(DependencyObject element)
        {
            return (string)element.GetValue(DefaultGroupNameProperty);
        }

        internal static void SetDefaultGroupName(DependencyObject element, string value)
        {
            element.SetValue(DefaultGroupNameProperty, value);
        }

        internal static bool? GetIsSpacing(DependencyObject element)
        {
            return (bool?)element.GetValue(IsSpacingProperty);
        }

        internal static void SetIsSpacing(DependencyObject element, bool? value)
        {
            element.SetValue(IsSpacingProperty, value);
        }

        internal ItemsPanelTemplate ItemsPanel
        {
            get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); }
            set { SetValue(ItemsPanelProperty, value); }
        }

        /// <summary>
        /// Read live by ItemDataTemplateSelector on each selection, so the mode in effect when a
        /// template is chosen decides which item types are rejected.
        /// </summary>
        public EUIToolBarMode Mode
        {
            get { return (EUIToolBarMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// A null element raises NullReferenceException, not ArgumentNullException, so callers
        /// catching by exception type must expect that type. SetMode behaves the same way.
        /// </summary>
        public static EUIToolBarMode GetMode(UIElement element)
        {
            if(element == null)
                throw new NullReferenceException("The passed parameter element was a null reference.");
            return (EUIToolBarMode)element.GetValue(ModeProperty);
        }

        public static void SetMode(UIElement element, EUIToolBarMode value)
        {
            if(element == null)
                throw new NullReferenceException("The passed parameter element was a null reference.");
            element.SetValue(ModeProperty, value);
        }

        internal Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Built once in the constructor and never replaced. The MultiBinding in Initialize hands
        /// this same instance to the inner control, and OnItemTemplateSelectorChanged updates its
        /// CustomSelector in place.
        /// </summary>
        private ItemDataTemplateSelector DataTemplateSelector { get; }

        #region IUIItemsControl Members

        /// <summary>
        /// Each forwarding member resolves _ItemsControl at call time. A handler added or a value
        /// set before Initialize or after Release is silently dropped, and it is not replayed when
        /// a template is applied later.
        /// </summary>
        event NotifyCollectionChangedEventHandler IUIItemsControl.CollectionChanged
        {
            add
            {
                var itemsControl = _ItemsControl as IUIItemsControl;
                if(itemsControl != null)
                    itemsControl.CollectionChanged += value;
            }
            remove
            {
                var itemsControl = _ItemsControl as IUIItemsControl;
                if(itemsControl != null)
                    itemsControl.CollectionChanged -= value;
            }
        }

        void IUIItemsControl.RemoveChild(FrameworkElement child)
        {
            (_ItemsControl as IUIItemsControl)?.RemoveChild(child);
        }

        System.Collections.IEnumerator IUIControl.LogicalChildrenInt
        {
            get { return (_ItemsControl as IUIControl)?.LogicalChildrenInt; }
        }

        ItemCollection IUIItemsControl.Items
        {
            get { return (_ItemsControl as IUIItemsControl)?.Items; }
        }

        ItemContainerGenerator IUIItemsControl.ItemContainerGenerator
        {
            get { return (_ItemsControl as IUIItemsControl)?.ItemContainerGenerator; }
        }

        /// <summary>
        /// Setting this through the interface after Initialize replaces the handler the toolbar
        /// installed, and the container logic below depends on that handler. Release resets it to
        /// null.
        /// </summary>
        Action<Action<DependencyObject, object>, DependencyObject, object> IUIItemsControl.PrepareContainerForItemOverrideHandler
        {
            get { return (_ItemsControl as IUIItemsControl)?.PrepareContainerForItemOverrideHandler; }
            set
            {
                var itemsControl = _ItemsControl as IUIItemsControl;
                if(itemsControl != null)
                    itemsControl.PrepareContainerForItemOverrideHandler = value;
            }
        }

        Action<Action<DependencyObject, object>, DependencyObject, object> IUIItemsControl.ClearContainerForItemOverrideHandler
        {
            get { return (_ItemsControl as IUIItemsControl)?.ClearContainerForItemOverrideHandler; }
            set
            {
                var itemsControl = _ItemsControl as IUIItemsControl;
                if(itemsControl != null)
                    itemsControl.ClearContainerForItemOverrideHandler = value;
            }
        }

        Func<Func<DependencyObject>, DependencyObject> IUIItemsControl.GetContainerForItemOverrideHandler
        {
            get { return (_ItemsControl as IUIItemsControl)?.GetContainerForItemOverrideHandler; }
            set
            {
                var itemsControl = _ItemsControl as IUIItemsControl;
                if(itemsControl != null)
                    itemsControl.GetContainerForItemOverrideHandler = value;
            }
        }

        Func<Func<object, bool>, object, bool> IUIItemsControl.IsItemItsOwnContainerOverrideHandler
        {
            get { return (_ItemsControl as IUIItemsControl)?.IsItemItsOwnContainerOverrideHandler; }
            set
            {
                var itemsControl = _ItemsControl as IUIItemsControl;
                if(itemsControl != null)
                    itemsControl.IsItemItsOwnContainerOverrideHandler = value;
            }
        }

        #endregion

        #region Construction and initialization

        /// <summary>
        /// Makes the theme style keyed by typeof(UIToolBar) the default style, which is where the
        /// template with the inner items control comes from unless a Style replaces it.
        /// </summary>
        static UIToolBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UIToolBar), new FrameworkPropertyMetadata(typeof(UIToolBar)));
        }

        public UIToolBar()
        {
            // TryFindResource resolves keys from this toolbar's place in the element tree. The
            // lambda reads Mode each time a template is selected, rather than capturing the
            // current value.
            DataTemplateSelector = new ItemDataTemplateSelector(TryFindResource, () => Mode);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs after base.Initialize. If the template has no UIItemsControl part named
        /// ITEMS_CONTROL_NAME, it returns early, so no handlers or binding are installed and the
        /// interface members stay inert.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            _ItemsControl = this.GetTemplateChild<UIItemsControl>(ITEMS_CONTROL_NAME);
            if(_ItemsControl == null)
                return;

            IUIItemsControl itemsControl = _ItemsControl;
            if(itemsControl != null)
            {
                // Each handler receives the inner control's base implementation as a delegate and
                // either handles the item itself or hands the call back to that delegate.
                itemsControl.PrepareContainerForItemOverrideHandler = ItemsControlPrepareContainerForItemOverride;
                itemsControl.ClearContainerForItemOverrideHandler = ItemsControlClearContainerForItemOverride;
                itemsControl.GetContainerForItemOverrideHandler = ItemsControlGetContainerForItemOverride;
                itemsControl.IsItemItsOwnContainerOverrideHandler = ItemsControlIsItemItsOwnContainerOverride;
            }

            // The MultiBinding passes IfElse three values in order: the toolbar's
            // ItemTemplateSelector converted by NullToBool, the same selector unconverted, and the
            // internal DataTemplateSelector. It is re-evaluated whenever the toolbar's
            // ItemTemplateSelector changes.
            BindingOperations.SetBinding(_ItemsControl, ItemsControl.ItemTemplateSelectorProperty, new MultiBinding
                                                                                                              {
                                                                                                                  Converter = IfElse.Instance,
                                                                                                                  Bindings =
                                                                                                                  {
                                                                                                                      new Binding() { Path = new PropertyPath(UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty), Source = this, Converter = NullToBool.Instance },
                                                                                                                      new Binding() { Path = new PropertyPath(UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty), Source = this },
                                                                                                                      new Binding() { Source = DataTemplateSelector }
                                                                                                                  }
                                                                                                              });
        }

        /// <summary>
        /// Undoes Initialize before calling base.Release. It clears the selector binding and the
        /// four handlers while the field still points at the inner control, then drops the
        /// reference. It does nothing of that when the template part was never found.
        /// </summary>
        protected override void Release()
        {
            if(_ItemsControl != null)
            {
                BindingOperations.ClearBinding(_ItemsControl, ItemsControl.ItemTemplateSelectorProperty);
                var itemsControl = _ItemsControl as IUIItemsControl;
                if(itemsControl != null)
                {
                    itemsControl.PrepareContainerForItemOverrideHandler = null;
                    itemsControl.ClearContainerForItemOverrideHandler = null;
                    itemsControl.GetContainerForItemOverrideHandler = null;
                    itemsControl.IsItemItsOwnContainerOverrideHandler = null;
                }

                _ItemsControl = null;
            }

            base.Release();
        }

        protected override void OnItemTemplateSelectorChanged(DataTemplateSelector oldValue, DataTemplateSelector newValue)
        {
            base.OnItemTemplateSelectorChanged(oldValue, newValue);
            // Pushes the user selector into the internal one, which consults it before its own
            // resource lookup. A null newValue switches that step off.
            DataTemplateSelector.CustomSelector = newValue;
        }

        /// <summary>
        /// Handles only a ContentPresenter whose item is both an element and an IUIToolBarItem.
        /// Every other combination, including plain data items in a ContentPresenter, goes to the
        /// base handler.
        /// </summary>
        private void ItemsControlPrepareContainerForItemOverride(Action<DependencyObject, object> baseHandler, DependencyObject element, object item)
        {
            var presenter = element as ContentPresenter;
            if(presenter != null && item is FrameworkElement && item is IUIToolBarItem)
            {
                // Drop-down variants get _ToolBarOverride set before their SelectedIndex and
                // SelectedItem are invalidated, so those properties are re-evaluated with the flag
                // already on. Only the first matching branch runs.
                if(item is UIDropDownButtonBase dropDownButton)
                {
                    dropDownButton._ToolBarOverride = true;
                    dropDownButton.InvalidateProperty(UIDropDownButtonBase.SelectedIndexProperty);
                    dropDownButton.InvalidateProperty(UIDropDownButtonBase.SelectedItemProperty);
                }
                else if(item is UIDropDownToggleButton dropDownToggleButton)
                {
                    dropDownToggleButton._ToolBarOverride = true;
                    dropDownToggleButton.InvalidateProperty(UIDropDownToggleButton.SelectedIndexProperty);
                    dropDownToggleButton.InvalidateProperty(UIDropDownToggleButton.SelectedItemProperty);
                }
                else if(item is UIDropDownRadioButton dropDownRadioButton)
                {
                    dropDownRadioButton._ToolBarOverride = true;
                    dropDownRadioButton.InvalidateProperty(UIDropDownRadioButton.SelectedIndexProperty);
                    dropDownRadioButton.InvalidateProperty(UIDropDownRadioButton.SelectedItemProperty);
                }

                // The element itself becomes the presenter's content. The selector is copied, not
                // bound, from the inner control, so a later change of that selector does not reach
                // presenters already prepared.
                presenter.Content = item;
                presenter.ContentTemplateSelector = _ItemsControl.ItemTemplateSelector;
                return;
            }

            baseHandler(element, item);
        }

        /// <summary>
        /// Uses the same test as the prepare handler, so exactly those containers are reset.
        /// Content and selector go back to null, which detaches the element from the presenter.
        /// </summary>
        private void ItemsControlClearContainerForItemOverride(Action<DependencyObject, object> baseHandler, DependencyObject element, object item)
        {
            var presenter = element as ContentPresenter;
            if(presenter != null && item is FrameworkElement && item is IUIToolBarItem)
            {
                presenter.Content = null;
                presenter.ContentTemplateSelector = null;
                return;
            }

            baseHandler(element, item);
        }

        /// <summary>
        /// Builds a ContentPresenter only when the preceding IsItemItsOwnContainer call marked the
        /// item for one; otherwise the inner control's default container is created.
        /// </summary>
        private DependencyObject ItemsControlGetContainerForItemOverride(Func<DependencyObject> baseHandler)
        {
            if(_ContainerType == typeof(ContentPresenter))
                return new ContentPresenter();

            return baseHandler();
        }

        /// <summary>
        /// Resets _ContainerType first so that a decision about an earlier item cannot carry over.
        /// Example: a UIToolBarSpacing returns true and leaves _ContainerType null, while a data
        /// object implementing IUIToolBarButtonItem returns false and sets it to ContentPresenter.
        /// Items that are not IUIToolBarItem use the base rule.
        /// </summary>
        private bool ItemsControlIsItemItsOwnContainerOverride(Func<object, bool> baseHandler, object item)
        {
            _ContainerType = null;
            if(!(item is IUIToolBarItem))
                return baseHandler(item);

            if(item is UIToolBarGroup || item is UIToolBarSpacing)
                return true;

            _ContainerType = typeof(ContentPresenter);
            return false;
        }

        #endregion

        #region Item type

        /// <summary>
        /// Chooses a template in four steps: reject types forbidden in the current mode, ask
        /// CustomSelector, return null for element items, then look up a resource named after the
        /// first matching interface.
        /// </summary>
        internal class ItemDataTemplateSelector : DataTemplateSelector
        {
            private readonly Func<object, object> _TryFindResource;
            private readonly Func<EUIToolBarMode> _GetModeFunc;
            /// <summary>
            /// Item types forbidden per mode: Default rejects IUIToolBarCoordinateSystemItem and
            /// SubToolBar rejects IUIToolBarMenu. A mode with no entry allows every type.
            /// </summary>
            private readonly Dictionary<EUIToolBarMode, Type[]> _InvalidTemplatedTypes = new Dictionary<EUIToolBarMode, Type[]>
                                                                                         {
                                                                                                { EUIToolBarMode.Default, new[] { typeof(IUIToolBarCoordinateSystemItem) }},
                                                                                                { EUIToolBarMode.SubToolBar, new[] { typeof(IUIToolBarMenu) }}
                                                                                         };

            public ItemDataTemplateSelector(Func<object, object> tryFindResource, Func<EUIToolBarMode> func)
            {
                _TryFindResource = tryFindResource;
                _GetModeFunc = func;
                TemplatedTypes = _TemplatedTypes;
                InvalidTemplatedTypes = _InvalidTemplatedTypes;
            }

            /// <summary>
            /// Null arguments become empty collections, so calling this overload with nulls
            /// templates no interface types and forbids none.
            /// </summary>
            public ItemDataTemplateSelector(Func<object, object> tryFindResource, Func<EUIToolBarMode> func, Type[] templatedTypes, Dictionary<EUIToolBarMode, Type[]> invalidTemplatedTypes)
            {
                _TryFindResource = tryFindResource;
                _GetModeFunc = func;
                TemplatedTypes = templatedTypes ?? Array.Empty<Type>();
                InvalidTemplatedTypes = invalidTemplatedTypes ?? new Dictionary<EUIToolBarMode, Type[]>();
            }

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if(item == null)
                    return null;

                // Runs before CustomSelector, so even a user selector cannot template a forbidden
                // type, and the exception propagates out of template selection. _GetModeFunc is
                // called again for the lookup and for the message, and each call reads the mode
                // live.
                if(InvalidTemplatedTypes.ContainsKey(_GetModeFunc()))
                {
                    var types = InvalidTemplatedTypes[_GetModeFunc()];
                    foreach(var type in types)
                        if(type.IsInstanceOfType(item))
                            throw new NotSupportedException(string.Format("The type {0} is not supported in mode {1}.", type, _GetModeFunc()));
                }

                if(CustomSelector != null)
                {
                    var res = CustomSelector.SelectTemplate(item, container);
                    if(res != null)
                        return res;
                }

                // Element items render themselves inside their ContentPresenter, so once the
                // custom selector declines they get no template.
                if(item is FrameworkElement)
                    return null;

                // Array order decides when an item implements several listed interfaces. The first
                // interface whose simple name resolves to a DataTemplate wins, and names that find
                // no DataTemplate are skipped. Example: an item implementing
                // IUIToolBarDropDownButtonItem and IUIToolBarButtonItem tries the key
                // "IUIToolBarDropDownButtonItem" first.
                foreach(var type in TemplatedTypes)
                {
                    if(type.IsInstanceOfType(item))
                    {
                        if(_TryFindResource(type.Name) is DataTemplate res)
                            return res;
                    }
                }

                // Reached when nothing matched; the WPF base selector returns null.
                return base.SelectTemplate(item, container);
            }

            public DataTemplateSelector CustomSelector { get; set; }

            private Type[] TemplatedTypes { get; }

            /// <summary>
            /// Shared by every instance built with the first constructor. The drop-down, primary,
            /// radio and toggle button interfaces come before IUIToolBarButtonItem, and
            /// IUIToolBarTopLevelGroupItem before IUIToolBarGroupItem, which fixes which template
            /// wins for items implementing both.
            /// </summary>
            private static readonly Type[] _TemplatedTypes = new[]
                                                             {
                                                                    typeof(IUIToolBarDropDownRadioButtonItem),
                                                                    typeof(IUIToolBarDropDownToggleButtonItem),
                                                                    typeof(IUIToolBarDropDownButtonItem),
                                                                    typeof(IUIToolBarDropDownStatusItem),
                                                                    typeof(IUIToolBarPrimarySmallButtonItem),
                                                                    typeof(IUIToolBarPrimaryButtonItem),
                                                                    typeof(IUIToolBarRadioButtonItem),
                                                                    typeof(IUIToolBarToggleButtonItem),
                                                                    typeof(IUIToolBarButtonItem),
                                                                    typeof(IUIToolBarIconItem),
                                                                    typeof(IUIToolBarMenu),
                                                                    typeof(IUIToolBarCoordinateSystemItem),
                                                                    typeof(IUIToolBarSpacingItem),
                                                                    typeof(IUIToolBarSpinItem),
                                                                    typeof(IUIToolBarNumericItem),
                                                                    typeof(IUIToolBarTopLevelGroupItem),
                                                                    typeof(IUIToolBarGroupItem)
                                                             };

            private Dictionary<EUIToolBarMode, Type[]> InvalidTemplatedTypes { get; }

        }

        #endregion

        #region Converter

        /// <summary>
        /// Each property is initialised once for the type and returns the same converter instance
        /// on every read.
        /// </summary>
        public static IMultiValueConverter RadioButtonGroupNameConverter { get; } = new RadioButtonGroupName();

        public static IMultiValueConverter ItemIndexToThicknessConverter { get; } = new ItemIndexToBorderThickness();

        public static IMultiValueConverter ItemIndexToMarginConverter { get; } = new ItemIndexToMargin();

        public static IMultiValueConverter LastItemToThicknessConverter { get; } = new LastItemToThickness();

        public static IValueConverter ItemsToMainGroupBorderVisibilityConverter { get; } = new ItemsToMainGroupBorderVisibility();

        public static IValueConverter IconToVisibility { get; } = new IconToVisibilityInt();

        internal class RadioButtonGroupName : IMultiValueConverter
        {
            #region IMultiValueConverter Memebers

            /// <summary>
            /// Expects values[0] as the requested group name and values[1] as the element that
            /// holds a fallback. An empty name falls back to the element's DefaultGroupName. If
            /// that is empty too, a new GUID string is stored on the element, so later conversions
            /// for the same element return the same name. Fewer than two values, or a
            /// non-DependencyObject element, yields UnsetValue.
            /// </summary>
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if(values == null || values.Length < 2)
                    return DependencyProperty.UnsetValue;

                string groupName = values[0] as string;
                var element = values[1] as DependencyObject;
                if(element == null)
                    return DependencyProperty.UnsetValue;

                if(string.IsNullOrEmpty(groupName))
                {
                    groupName = GetDefaultGroupName(element);
                    if(string.IsNullOrEmpty(groupName))
                    {
                        groupName = Guid.NewGuid().ToString();
                        SetDefaultGroupName(element, groupName);
                    }
                    return groupName;
                }

                return groupName;
            }

            /// <summary>
            /// One-way only; returns null.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                return null;
            }

            #endregion
        }

        /// <summary>
        /// Adds toolbar rules to the shared helper base: which items count as visible, and which
        /// count as group, spacing or icon kinds for ItemToThicknessHelper.
        /// </summary>
        internal abstract class ItemIndexToThicknessBase : Helpers.ItemIndexToThicknessBase<IUIToolBarItem>
        {
            /// <summary>
            /// True for group, spacing and icon items; passed to ItemToThicknessHelper as its type
            /// test.
            /// </summary>
            protected bool IsOfType(IUIToolBarItem item)
            {
                return item is IUIToolBarGroupItem || item is IUIToolBarSpacingItem || item is IUIToolBarIconItem;
            }

            /// <summary>
            /// Hidden items are left out of neighbour calculations, except spacing items, which
            /// count as visible even when hidden.
            /// </summary>
            protected override bool IsVisible(IUIToolBarItem item)
            {
                return !item.IsHidden || item is IUIToolBarSpacingItem;
            }
        }

        internal class ItemIndexToMargin : ItemIndexToThicknessBase
        {
            protected override object ToThickness(object[] values, IUIToolBarItem targetItem, ItemCollection items, Thickness targetThickness, Thickness defaultThickness)
            {
                // No left or right callbacks are passed, unlike ItemIndexToBorderThickness.
                var settings = new ItemToThicknessSettings<IUIToolBarItem>(targetItem, items, targetThickness, defaultThickness, null, null);
                return ItemToThicknessHelper.ToThickness(settings, IsOfType, IsVisible);
            }
        }

        internal class ItemIndexToBorderThickness : ItemIndexToThicknessBase
        {
            protected override object ToThickness(object[] values, IUIToolBarItem targetItem, ItemCollection items, Thickness targetThickness, Thickness defaultThickness)
            {
                var settings = new ItemToThicknessSettings<IUIToolBarItem>(targetItem, items, targetThickness, defaultThickness, UseLeftThickness, UseRightThickness);
                return ItemToThicknessHelper.ToThickness(settings, IsOfType, IsVisible);
            }

            /// <summary>
            /// True when a non-numeric item follows a numeric one. It indexes the previous visible
            /// item, so it relies on the helper calling it only for an item that has a left
            /// neighbour.
            /// </summary>
            private bool UseLeftThickness(IUIToolBarItem item, IList<IUIToolBarItem> visibleItems, int itemIndex)
            {
                return !(item is IUIToolBarNumericItem) && visibleItems[itemIndex - 1] is IUIToolBarNumericItem;
            }

            /// <summary>
            /// Same rule toward the next visible item; it needs a right neighbour at itemIndex + 1.
            /// </summary>
            private bool UseRightThickness(IUIToolBarItem item, IList<IUIToolBarItem> visibleItems, int itemIndex)
            {
                return !(item is IUIToolBarNumericItem) && visibleItems[itemIndex + 1] is IUIToolBarNumericItem;
            }
        }

        internal class LastItemToThickness : ItemIndexToThicknessBase
        {
            /// <summary>
            /// Returns targetThickness only for a visible item followed by another visible item
            /// that is not spacing. Every other case, including an empty list or an item not in it,
            /// returns defaultThickness. Example: visible items [A, B, S, C], with S a spacing,
            /// give A the target, B the default (next is spacing) and C the default (last).
            /// </summary>
            protected override object ToThickness(object[] values, IUIToolBarItem targetItem, ItemCollection items, Thickness targetThickness, Thickness defaultThickness)
            {
                // A null collection throws instead of returning the default.
                if(items == null)
                    throw new ArgumentNullException(nameof(items), "The items value must be a valid instance of ItemCollection");

                if(items.IsEmpty)
                {
                    return defaultThickness;
                }

                int targetIndex = items.IndexOf(targetItem);
                if(targetIndex < 0)
                {
                    return defaultThickness;
                }

                var visibleItems = ItemToThicknessHelper.GetVisibleItems<IUIToolBarItem>(items, IsVisible);
                int targetIndexInVisibleItems = visibleItems.IndexOf(targetItem);
                if(targetIndexInVisibleItems < 0)
                {
                    return defaultThickness;
                }
                if(targetIndexInVisibleItems == visibleItems.Count - 1 || visibleItems[targetIndexInVisibleItems + 1] is IUIToolBarSpacingItem)
                {
                    return defaultThickness;
                }

                return targetThickness;
            }
        }

        internal class ItemsToMainGroupBorderVisibility : IValueConverter
        {
            #region Implementation of IValueConverter

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Any value that is not an IList leaves the target unchanged through
                // Binding.DoNothing.
                if(value == null || value == DependencyProperty.UnsetValue || !(value is System.Collections.IList list))
                    return Binding.DoNothing;

                // Top-level group types of both the toolbar and the ribbon bar count.
                var topLevelGroups = list.Cast<object>().Where(i =>
                                                                       i is IUIToolBarTopLevelGroupItem ||
                                                                       i is UIToolBarTopLevelGroup ||
                                                                       i is IUIRibbonBarTopLevelGroupItem ||
                                                                       i is UIRibbonBarTopLevelGroup).ToList();
                // The list must be all top-level groups or none. Example: three items of which two
                // are top-level groups throw, while an empty list has none and yields Visible.
                if(topLevelGroups.Count > 0 && topLevelGroups.Count != list.Count)
                    throw new NotSupportedException("Mixing of top level groups with other type of items is not supported.");

                return topLevelGroups.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion
        }

        internal class IconToVisibilityInt : IValueConverter
        {
            #region Implementation of IValueConverter

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Collapsed for null, UnsetValue, or a UIIconBase whose Reference is null; any
                // other value, including non-icon objects, is Visible. The string parameter
                // "negate" inverts the result, so a UIIconBase with a null Reference then gives
                // Visible.
                bool isVisible = value != null && value != DependencyProperty.UnsetValue && (!(value is UIIconBase) || (((UIIconBase)value).Reference != null));
                if(parameter as string == "negate")
                    isVisible = !isVisible;
                return isVisible ? Visibility.Visible : Visibility.Collapsed;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Members sharing a name with LayerDefault do not share its underlying values. For
        /// example, DropDownFill is 0 here and 5 in LayerDefault, so converting between the two by
        /// number mismatches names.
        /// </summary>
        public enum LayerActive
        {
            DropDownFill,
            DropDownStroke,
            DropDownArrow,
            DropDownAltStroke,
            Icn,
            Txt,
            MenuItemBgFill,
            MenuItemBgStroke
        }

        public enum LayerDefault
        {
            BgFill,
            BgStroke,
            DropDownAltFill,
            DropDownAltStroke,
            DropDownAltArrow,
            DropDownFill,
            DropDownStroke,
            DropDownArrow,
            Icn,
            Txt,
            MenuItemBgFill,
            MenuItemBgStroke,
            MenuItemPopupBgFill,
            MenuItemIcon,
            SubmenuItemFg,
            SubmenuItemBgFill
        }

        /// <summary>
        /// BgFill and BgStroke have the same underlying values, 0 and 1, as in LayerDefault.
        /// </summary>
        public enum LayerSubToolBar
        {
            BgFill,
            BgStroke
        }

        public enum SpacingDefault
        {
            ItemMargin,
            ItemMarginVertical,
            GroupPadding,
            GroupPaddingVertical,
            Height,
            TopLevelGroupMargin,
        }

        /// <summary>
        /// The five members match the first five of SpacingDefault in name and value, 0 to 4.
        /// SpacingDefault adds TopLevelGroupMargin as 5.
        /// </summary>
        public enum SpacingSubToolBar
        {
            ItemMargin,
            ItemMarginVertical,
            GroupPadding,
            GroupPaddingVertical,
            Height
        }

    }
}
