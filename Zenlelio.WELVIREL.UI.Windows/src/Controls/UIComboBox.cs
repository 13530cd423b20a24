/*
 * UIComboBox extends the WPF ComboBox in several ways. While the drop-down is closed, arrow keys
 * and the mouse wheel move the selection and skip items that are disabled or hidden. Data items
 * that implement IUIComboBoxItem or IUIDropDownItem get matching containers whose properties are
 * bound to the item. On validation errors, the user's tooltip is swapped for an error tooltip.
 * Loaded and Unloaded create and tear down a HasError notifier and a multibinding on
 * UISettings.InternalVariable, and Dispose runs the unload step on the dispatcher.
 * IsItemItsOwnContainerOverride records a container type in shared state, so it must run before
 * GetContainerForItemOverride for each item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;
using Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden;
using Calculator = Zenlelio.WELVIREL.UI.Windows.Helpers.Calculator;

/// <summary>
/// The namespace for controls of the Windows UI.
/// </summary>
namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents a drop-down list, with an entire item as the selection.
    /// </summary>
    [TemplatePart(Name = _POPUP_NAME, Type = typeof(Popup))]
    [TemplatePart(Name = _EDITABLE_TEXT_BOX_NAME, Type = typeof(UITextBox))]
    [DefaultProperty("Items")]
    [ContentProperty("Items")]
    public class UIComboBox : ComboBox, IDisposable
    {
        /// <summary>
        /// Name given to the error tooltip. OnHasErrorsChanged checks for it to tell its own
        /// tooltip from the user's, so the user's tooltip is cached only once.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string errorToolTipName = "errorToolTip";

        /// <summary>
        /// Resource key passed to FindResource when building the error tooltip; the result is cast
        /// with "as", so a resource that is not a Style leaves the tooltip unstyled.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string errorToolTipStyleKey = "UIErrorToolTipStyle";

        /// <summary>
        /// Popup template part; OnApplyTemplate throws if the template lacks it, except in design
        /// mode.
        /// </summary>
        private const string _POPUP_NAME = "PART_Popup";

        private const string _EDITABLE_TEXT_BOX_NAME = "PART_EditableTextBox";

        public static readonly string AUTOMATIONID_DDBTN = "UIComboBoxArrow";


        /// <summary>
        /// Lazily created converter, shared by all instances through the static
        /// FocusVisualStyleCreator property.
        /// </summary>
        private static IValueConverter _FocusVisualStyleCreator = null;

        /// <summary>
        /// Read once in the constructor; when true, OnApplyTemplate skips the popup lookup so the
        /// designer can render templates without the part.
        /// </summary>
        private readonly bool _IsInDesignMode;
        /// <summary>
        /// Set in OnDropDownOpened and cleared in OnDropDownClosed; OnPreviewKeyDown reads it after
        /// base handling to decide whether Enter opens the drop-down.
        /// </summary>
        private bool _IsOpen;
        /// <summary>
        /// Set and cleared together with _IsOpen, and also reset on unload; while true, the custom
        /// arrow-key and mouse-wheel handling is bypassed.
        /// </summary>
        private bool _WasPopUpOpened;
        /// <summary>
        /// Written by IsItemItsOwnContainerOverride and read by the following
        /// GetContainerForItemOverride call; null means the base ComboBoxItem container is used.
        /// </summary>
        private Type _ContainerType;

        private Popup _Popup;
        /// <summary>
        /// Watches Validation.HasError. It is created in OnLoaded and disposed in OnUnloaded, so
        /// error tooltips are only managed while the control is loaded.
        /// </summary>
        private DependencyPropertyChangedNotifier<UIComboBox, Boolean> _HasErrorsNotifier;

        /// <summary>
        /// The user's own tooltip value, saved while the error tooltip is shown; used only when no
        /// tooltip binding existed.
        /// </summary>
        private object _ToolTipCache = null;
        /// <summary>
        /// The user's tooltip binding expression, saved while the error tooltip is shown; on
        /// restore its ParentBinding is reapplied, which creates a fresh expression.
        /// </summary>
        private BindingExpression _ToolTipBindingExpressionCache = null;

        /// <summary>
        /// Identifies the <see cref="IsTextBlockImitation"/> dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the <see cref="IsTextBlockImitation"/> dependency property.
        /// </value>
        public static readonly DependencyProperty IsTextBlockImitationProperty = DependencyProperty.Register(nameof(IsTextBlockImitation), typeof(Boolean), typeof(UIComboBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        /// Gets or sets a value that indicates whether the control has the look-a-like of a text element.
        /// </summary>
        /// <value><c>true</c> if the look is a like a text element; otherwise, <c>false</c>.</value>
        [Category("UI")]
        [Description("Gets or sets a value that indicates whether the control has the look-a-like of a text element.")]
        public Boolean IsTextBlockImitation
        {
            get { return (Boolean)GetValue(IsTextBlockImitationProperty); }
            set { SetValue(IsTextBlockImitationProperty, value); }
        }

        /// <summary>
        /// Gets the UI style resource key for the <see cref="ItemTemplate"/> setting the trimming of text and ellipsis "...".
        /// </summary>
        /// <value>This value is for the key which refers the specific style in the common resource dictionary.</value>
        public static ComponentResourceKey ItemTemplateTextTrimmingKey { get { return new ComponentResourceKey(typeof(UIComboBox), "UIComboBoxItemTemplateTextTrimming"); } }
        /// <summary>
        /// Gets the UI style resource key for the <see cref="ItemTemplate"/> setting the trimming at the center of text with ellipsis "...".
        /// </summary>
        /// <value>This value is for the key which refers the specific style in the common resource dictionary.</value>
        public static ComponentResourceKey ItemTemplateTextTrimmingCenterKey { get { return new ComponentResourceKey(typeof(UIComboBox), "UIComboBoxItemTemplateTextTrimmingCenter"); } }
        /// <summary>
        /// Gets the UI style resource key for the <see cref="ItemTemplate"/> supporting the <see cref="UIComboBoxItem.Icon"/> Property
        /// </summary>
        /// <value>This value is for the key which refers the specific style in the common resource dictionary.</value>
        public static ComponentResourceKey ItemTemplateIconKey { get { return new ComponentResourceKey(typeof(UIComboBox), "UIComboBoxItemTemplateIcon"); } }
        /// <summary>
        /// Gets the UI style resource key for the <see cref="ItemTemplate"/> supporting the <see cref="UIComboBoxItem.Icon"/> Property and the text
        /// </summary>
        /// <value>This value is for the key which refers the specific style in the common resource dictionary.</value>
        public static ComponentResourceKey ItemTemplateIconTextKey { get { return new ComponentResourceKey(typeof(UIComboBox), "UIComboBoxItemTemplateIconText"); } }
        /// <summary>
        /// Gets the UI style resource key for the <see cref="ItemTemplate"/> supporting the <see cref="UIComboBoxItem.Icon"/> Property setting the trimming of text and ellipsis "...".
        /// </summary>
        /// <value>This value is for the key which refers the specific style in the common resource dictionary.</value>
        public static ComponentResourceKey ItemTemplateIconTextTrimmingKey { get { return new ComponentResourceKey(typeof(UIComboBox), "UIComboBoxItemTemplateIconTextTrimming"); } }
        /// <summary>
        /// Gets the UI style resource key for the <see cref="ItemTemplate"/> supporting the <see cref="UIComboBoxItem.Icon"/> Property setting the trimming at the center of text with ellipsis "...".
        /// </summary>
        /// <value>This value is for the key which refers the specific style in the common resource dictionary.</value>
        public static ComponentResourceKey ItemTemplateIconTextTrimmingCenterKey { get { return new ComponentResourceKey(typeof(UIComboBox), "UIComboBoxItemTemplateIconTextTrimmingCenter"); } }

        /// <summary>
        /// Overrides the default style key so the theme looks up the style keyed by UIComboBox
        /// instead of the ComboBox style.
        /// </summary>
        static UIComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIComboBox), new FrameworkPropertyMetadata(typeof(UIComboBox)));
        }

        public UIComboBox()
        {
            Unloaded += OnUnloaded;
            Loaded += OnLoaded;

            _IsInDesignMode = DesignerProperties.GetIsInDesignMode(this);
        }

        /// <summary>
        /// The null guards make repeated Loaded events, for example after re-parenting, reuse the
        /// existing notifier and binding instead of stacking duplicates.
        /// </summary>
        protected virtual void OnLoaded(Object sender, RoutedEventArgs e)
        {
            if (_HasErrorsNotifier == null)
            {
                _HasErrorsNotifier = new DependencyPropertyChangedNotifier<UIComboBox, Boolean>(this, Validation.HasErrorProperty);
                _HasErrorsNotifier.ValueChanged += OnHasErrorsChanged;

                // A control that already has errors when loaded raises no change event, so the
                // handler is called directly to install the error tooltip; it ignores the event
                // args, so null is passed.
                if (_HasErrorsNotifier.Value) OnHasErrorsChanged(_HasErrorsNotifier, null);
            }

            if (UISettings.GetInternalVariable(this) == null)
            {
                // The Count binding makes the converter re-evaluate when items are added or
                // removed, because the Items collection reference itself never changes.
                var multibinding = new MultiBinding { Converter = VisibleItemsToBool.Instance };
                multibinding.Bindings.Add(new Binding( nameof(Items)) { Source = this });
                multibinding.Bindings.Add(new Binding(nameof(SelectedItem)) { Source = this });
                multibinding.Bindings.Add(new Binding(nameof(ItemCollection.Count)) { Source = this.Items });
                multibinding.Bindings.Add(new Binding(nameof(IsEditable)) { Source = this });

                BindingOperations.SetBinding(this, UISettings.InternalVariableProperty, multibinding);
            }
        }

        /// <summary>
        /// Reverses OnLoaded. Resetting _WasPopUpOpened keeps a drop-down that was open during
        /// unload from disabling keyboard and wheel selection after the next load.
        /// </summary>
        protected virtual void OnUnloaded(Object sender, RoutedEventArgs e)
        {
            if (_HasErrorsNotifier != null)
            {
                _HasErrorsNotifier.ValueChanged -= OnHasErrorsChanged;
                _HasErrorsNotifier.Dispose();
                _HasErrorsNotifier = null;
            }

            _WasPopUpOpened = false;

            if (UISettings.GetInternalVariable(this) != null)
            {
                BindingOperations.ClearBinding(this, UISettings.InternalVariableProperty);
            }
        }

        /// <summary>
        /// Unhooks Unloaded and runs the unload logic synchronously on the control's dispatcher
        /// thread. Loaded stays subscribed, so a later Loaded rebuilds the notifier and the
        /// binding.
        /// </summary>
        public void Dispose()
        {
            Dispatcher?.Invoke(new Action(() =>
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            }));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_IsInDesignMode) return;

            // The direct cast throws InvalidCastException if the part exists but is not a Popup; a
            // missing part yields null and the explicit template exception below.
            _Popup = (Popup)GetTemplateChild(_POPUP_NAME);
            if (_Popup == null) throw UIExceptions.ThrowUITemplateKeyException(_POPUP_NAME, typeof(Popup), null);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new UIComboBoxAutomationPeer(this);
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            _IsOpen = true;
            _WasPopUpOpened = true;
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            _IsOpen = false;
            _WasPopUpOpened = false;
        }

        /// <summary>
        /// Read-only mode swallows every key except Tab. While closed and not flagged open: Enter
        /// is swallowed, Space opens, and Down or Up move to the next or previous selectable item.
        /// Every other case goes to the base handler first, then to the open and commit steps
        /// below.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (IsReadOnly && e.Key != Key.Tab)
            {
                e.Handled = true;
                return;
            }

            if (!IsDropDownOpen && !_WasPopUpOpened)
            {
                if (e.Key == Key.Enter)
                {
                    e.Handled = true;
                    return;
                }

                if (e.Key == Key.Space)
                {
                    IsDropDownOpen = true;
                    e.Handled = true;
                    return;
                }

                if (e.Key == Key.Down)
                {
                    SelectNextItem();
                    e.Handled = true;
                    return;
                }

                if (e.Key == Key.Up)
                {
                    SelectPrevItem();
                    e.Handled = true;
                    return;
                }
            }

            // if this code is executed, allow the base class to handle the key press
            base.OnPreviewKeyDown(e);

            // Reached for Enter only when the popup flag survived the first block; the base class
            // may have handled Enter already, and this opens the drop-down anyway.
            if (!IsDropDownOpen && !_IsOpen)
            {
                if (e.Key.Equals(Key.Enter))
                {
                    IsDropDownOpen = true;
                    e.Handled = true;
                }
            }

            // While open, Space or Enter commits the item whose container has keyboard focus and
            // closes the list; if no container has focus, FocusedItem is null and the selection is
            // cleared.
            if (IsDropDownOpen)
            {
                if (e.Key.Equals(Key.Space) || e.Key.Equals(Key.Enter))
                {
                    SelectedItem = FocusedItem;
                    IsDropDownOpen = false;
                    e.Handled = true;
                }
            }
        }
    
        /// <summary>
        /// Only when closed and the keyboard focus is inside the control: a negative delta (wheel
        /// toward the user) selects the next item, and any other delta, including zero, selects the
        /// previous one. Marking the event handled keeps the parent from scrolling.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            if (!this.IsDropDownOpen && !_WasPopUpOpened && IsKeyboardFocusWithin)
            {
                if (e.Delta < 0)
                {
                    SelectNextItem();
                }
                else
                {
                    SelectPrevItem();
                }

                e.Handled = true;
                return;
            }

            base.OnPreviewMouseWheel(e);
        }

        /// <summary>
        /// The check item != element skips items that are their own containers, because they
        /// already carry these properties. For wrapped items, the container's properties are bound
        /// to the data item, with fallbacks for paths the item lacks.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, Object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (item is IUIComboBoxItem && item != element)
            {
                // The icon uses UIIconBinding rather than a plain Binding, unlike the other bound
                // properties.
                BindingOperations.SetBinding(element, ContentControl.ContentProperty, new Binding { Source = item, Path = new PropertyPath(nameof(IUIComboBoxItem.Content)), FallbackValue = null });
                BindingOperations.SetBinding(element, UIComboBoxItem.IconProperty, new UIIconBinding { Source = item, Path = new PropertyPath(nameof(IUIIconItem.Icon)), FallbackValue = null });
                BindingOperations.SetBinding(element, FrameworkElement.ToolTipProperty, new Binding { Source = item, Path = new PropertyPath(nameof(IUIComboBoxItem.ToolTip)), FallbackValue = null });
                BindingOperations.SetBinding(element, UIComboBoxItem.IsHiddenProperty, new Binding { Source = item, Path = new PropertyPath(nameof(IUIHideableItem.IsHidden)), FallbackValue = false});

                // The container is enabled only when the item is enabled and not hidden, so hidden
                // items also refuse clicks and keyboard selection. Example: IsEnabled true and
                // IsHidden true gives true AND NOT true, which is false.
                var multibinding = new MultiBinding { Converter = LogicalAnd.Instance };
                multibinding.Bindings.Add(new Binding { Source = item, Path = new PropertyPath(nameof(IUIComboBoxItem.IsEnabled)), FallbackValue = true });
                multibinding.Bindings.Add(new Binding { Source = item, Path = new PropertyPath(nameof(IUIHideableItem.IsHidden)), FallbackValue = false, Converter = BoolNegation.Instance });
                BindingOperations.SetBinding(element, IsEnabledProperty, multibinding);

                // Drop-down items also forward their command, command parameter and selection
                // state. IsSelected is bound from the item, so the item's flag drives the
                // container's selected state.
                if(item is IUIDropDownItem)
                {
                    BindingOperations.SetBinding(element, UIDropDownItem.CommandParameterProperty, 
                        new Binding
                        {
                            Source = item,
                            Path = new PropertyPath(nameof(IUIDropDownItem.CommandParameter)), 
                            FallbackValue = null
                        });
                    BindingOperations.SetBinding(element, UIDropDownItem.CommandProperty, 
                        new Binding
                        {
                            Source = item, 
                            Path = new PropertyPath(nameof(IUIDropDownItem.Command)),
                            FallbackValue = null
                        });
                    BindingOperations.SetBinding(element, Selector.IsSelectedProperty, 
                        new Binding
                        {
                            Source = item,
                            Path = new PropertyPath(nameof(IUIDropDownItem.IsSelected)),
                            FallbackValue = false
                        });
                }
            }
        }

        /// <summary>
        /// Mirrors PrepareContainerForItemOverride, so a recycled container keeps no bindings to
        /// its previous item; the bindings are cleared before the base cleanup runs.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, Object item)
        {
            if (item is IUIComboBoxItem && item != element)
            {
                BindingOperations.ClearBinding(element, ContentControl.ContentProperty);
                BindingOperations.ClearBinding(element, UIComboBoxItem.IconProperty);
                BindingOperations.ClearBinding(element, FrameworkElement.ToolTipProperty);
                BindingOperations.ClearBinding(element, UIComboBoxItem.IsHiddenProperty);
                BindingOperations.ClearBinding(element, IsEnabledProperty);

                if (item is IUIDropDownItem)
                {
                    BindingOperations.ClearBinding(element, UIDropDownItem.CommandParameterProperty);
                    BindingOperations.ClearBinding(element, UIDropDownItem.CommandProperty);
                    BindingOperations.ClearBinding(element, Selector.IsSelectedProperty);
                }
            }

            base.ClearContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Creates the container through its parameterless constructor. If the created object is
        /// not a ComboBoxItem, "as" yields null and the not-supported exception is thrown.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            if (_ContainerType == null) return base.GetContainerForItemOverride();

            return Activator.CreateInstance(_ContainerType) as ComboBoxItem ?? throw UIExceptions.ThrowUINotSupportedContainerTypeException(_ContainerType);
        }

        /// <summary>
        /// The order of the checks matters. ComboBoxItem instances are used as their own containers
        /// and are never wrapped, and an item implementing both interfaces gets a UIDropDownItem
        /// because that check comes first. Any other item resets _ContainerType, so a stale type
        /// from an earlier item is not reused.
        /// </summary>
        protected override Boolean IsItemItsOwnContainerOverride(Object item)
        {
            if (item is ComboBoxItem)
            {
                _ContainerType = null;
                return true;
            }

            if (item is IUIDropDownItem)
            {
                _ContainerType = typeof(UIDropDownItem);
                return false;
            }

            if (item is IUIComboBoxItem)
            {
                _ContainerType = typeof(UIComboBoxItem);
                return false;
            }

            _ContainerType = null;
            return false;
        }

        /// <summary>
        /// Selects the previous selectable item.
        /// </summary>
        private void SelectPrevItem()
        {
            // No selection (-1) or the first item selected means there is nothing above, so Up
            // does nothing. Otherwise the search runs downward and stops before -1. Example: [A, B
            // disabled, C] with index 2 selected tries 1, skips it, and selects A at 0.
            if (Items.IsEmpty || SelectedIndex <= 0)
            {
                return;
            }

            SetNextSelectableItem(SelectedIndex - 1, -1, -1);
        }

        /// <summary>
        /// Selects the next selectable item.
        /// </summary>
        private void SelectNextItem()
        {
            // With no selection (-1) the search starts at 0; with the last item selected it does
            // nothing. Example: four items with index 1 selected tries 2 and then 3, and stops
            // before 4.
            var itemCount = Items.Count;
            if (itemCount <= 0 || SelectedIndex >= itemCount - 1)
            {
                return;
            }

            SetNextSelectableItem(SelectedIndex + 1, 1, itemCount);
        }

        /// <summary>
        /// Searches for and selects the next selectable item from the specified start index.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        /// <param name="increment">The increments by every iteration of the search loop.</param>
        /// <param name="stopIndex">The search loop stop index.</param>
        private void SetNextSelectableItem(Int32 startIndex, Int32 increment, Int32 stopIndex)
        {
            // stopIndex is exclusive. If no selectable item lies in the range, the loop ends
            // without changing the selection.
            var nextIndex = startIndex;
            while (nextIndex != stopIndex)
            {
                var nextItem = Items[nextIndex];
                if (IsItemSelectable(nextItem))
                {
                    SelectItemHelper(nextIndex);
                    return;
                }

                nextIndex += increment;
            }
        }

        /// <summary>
        /// Returns a value indicating whether the specified item is selectable.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns><c>true</c> if the item is selectable; otherwise, <c>false</c>.</returns>
        private static Boolean IsItemSelectable(Object item)
        {
            // Items that do not implement IUIComboBoxItem, such as plain strings, are always
            // selectable.
            var comboItem = item as IUIComboBoxItem;
            if (comboItem == null)
            {
                return true;
            }

            return comboItem.IsEnabled && !comboItem.IsHidden;
        }

        /// <summary>
        /// Selects the item helper for the specified selected index.
        /// </summary>
        /// <param name="selectedIndex">Index of the selected.</param>
        private void SelectItemHelper(Int32 selectedIndex)
        {
            // Calls the non-public SelectItemHelper of the base ComboBox through reflection, with
            // the arguments (index, 1, index + 1). The method is looked up again on every call.
            var comboType = typeof(ComboBox);
            var selectItemHelper = comboType.GetMethod("SelectItemHelper", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            selectItemHelper.Invoke(this, new Object[] { selectedIndex, 1, selectedIndex + 1 });
        }

        /// <summary>
        /// Static handler that gets the combo from the notifier's Source. It does nothing when the
        /// control has no error template, so controls without one keep their own tooltip.
        /// </summary>
        private static void OnHasErrorsChanged(Object sender, EventArgs e)
        {
            var combo = (sender as DependencyPropertyChangedNotifier<UIComboBox, Boolean>)?.Source;

            if (combo == null || Validation.GetErrorTemplate(combo) == null) return;

            if (Validation.GetHasError(combo))
            {
                // The user's tooltip is cached only if the current tooltip is not already the
                // named error tooltip. Repeated error changes would otherwise overwrite the cache
                // with the error tooltip itself. A binding expression takes precedence, and the
                // plain value is cached only when the tooltip is not bound.
                if (!(combo.ToolTip is UIToolTip) || ((UIToolTip)combo.ToolTip).Name != errorToolTipName)
                {
                    combo._ToolTipBindingExpressionCache = combo.GetBindingExpression(ToolTipService.ToolTipProperty);
                    if (combo._ToolTipBindingExpressionCache == null) combo._ToolTipCache = combo.ToolTip;
                }

                // A new tooltip is built on every change, so its content always reflects the
                // current Validation.GetErrors list.
                combo.ToolTip = new UIToolTip
                {
                    Name = errorToolTipName,
                    Content = Validation.GetErrors(combo),
                    Style = combo.FindResource(errorToolTipStyleKey) as Style
                };
            }
            else
            {
                // Restores whichever form was cached; with neither cached, the tooltip becomes
                // null.
                if (combo._ToolTipBindingExpressionCache == null) combo.ToolTip = combo._ToolTipCache;
                else combo.SetBinding(ToolTipService.ToolTipProperty, combo._ToolTipBindingExpressionCache.ParentBinding);
            }
        }


        public static IValueConverter FocusVisualStyleCreator
        {
            get { return _FocusVisualStyleCreator ?? (_FocusVisualStyleCreator = new FocusVisualStyleCreatorInt()); }
        }

        public new ItemCollection Items
        {
            get { return base.Items; }
        }


        /// <summary>
        /// Scans the items in order and returns the first one whose generated container has
        /// keyboard focus. Items without a generated container yield null from ContainerFromItem
        /// and are skipped; if no container has focus, the result is null.
        /// </summary>
        private Object FocusedItem
        {
            get
            {
                foreach (var item in Items)
                {
                    var dependencyObject = ItemContainerGenerator.ContainerFromItem(item);
                    if (dependencyObject is ComboBoxItem comboBoxItem && comboBoxItem.IsFocused)
                    {
                        return item;
                    }
                }

                return null;
            }
        }

        #region //**** ENUMS ****

        public enum LayerActive
        {
            BgStroke = 0
        }

        public enum LayerDefault
        {
            BgFill = 0,
            BgStroke,
            Txt,
            Icn,
            Arrow,
            PopOverFill,
            PopOverStroke
        }

        public enum LayerDropDownActive
        {
            BgFill = 0,
            BgStroke
        }

        public enum LayerDropDownDefault
        {
            BgFill = 0,
            BgStroke,
            Txt,
            Icn,
            
        }

        public enum Spacing
        {
            Height = 0,
        }

        #endregion


        /// <summary>
        /// While the drop-down is open, the default children are reported. While closed, peers are
        /// collected from the control's visual tree instead, and the result is null rather than an
        /// empty list when none are found.
        /// </summary>
        internal class UIComboBoxAutomationPeer : ComboBoxAutomationPeer
        {
            private delegate Boolean IteratorCallback(AutomationPeer peer);

            public UIComboBoxAutomationPeer(UIComboBox owner) : base(owner)
            {
            }

            protected override System.Collections.Generic.List<AutomationPeer> GetChildrenCore()
            {
                var uiComboBox = (UIComboBox)Owner;
                if (uiComboBox.IsDropDownOpen) return base.GetChildrenCore();

                List<AutomationPeer> children = null;

                // The callback always returns false, so the walk is never aborted and collects
                // every peer it reaches.
                Iterate(Owner, (peer) =>
                {
                    if (children == null) children = new List<AutomationPeer>();
                    children.Add(peer);
                    return false;
                });

                return children;
            }

            /// <summary>
            /// Depth-first walk. A child that is a UIElement or UIElement3D with a peer is reported
            /// and its subtree is not visited; any other child is searched recursively. The
            /// returned flag carries an abort from the callback up through the recursion.
            /// </summary>
            private static Boolean Iterate(DependencyObject parent, IteratorCallback callback)
            {
                var abort = false;

                if (parent != null)
                {
                    var nChildCount = VisualTreeHelper.GetChildrenCount(parent);
                    for (var i = 0; i < nChildCount && !abort; i++)
                    {
                        var childVisual = VisualTreeHelper.GetChild(parent, i) as UIElement;
                        if (childVisual != null)
                        {
                            var childPeer = CreatePeerForElement(childVisual);
                            if (childPeer != null)
                            {
                                abort = callback(childPeer);
                                continue;
                            }
                        }

                        var childVisual3D = VisualTreeHelper.GetChild(parent, i) as UIElement3D;
                        if (childVisual3D != null)
                        {
                            var childPeer = UIElement3DAutomationPeer.CreatePeerForElement(childVisual3D);
                            if (childPeer != null)
                            {
                                abort = callback(childPeer);
                                continue;
                            }
                        }

                        abort = Iterate(VisualTreeHelper.GetChild(parent, i), callback);
                    }
                }

                return abort;
            }
        }

        /// <summary>
        /// One-way converter that turns a FrameworkElement into a Style for Control. The style's
        /// template is a dashed, rounded Rectangle whose stroke follows the element's Foreground,
        /// and whose margin is derived from the element's actual size.
        /// </summary>
        private class FocusVisualStyleCreatorInt :IValueConverter
        {
            public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
            {
                // For an unset value or a non-element, Binding.DoNothing leaves the target
                // property at its current value.
                if (value == DependencyProperty.UnsetValue || !(value is FrameworkElement frameworkElement))
                {
                    return Binding.DoNothing;
                }

                var marginWidth = "20";
                var marginHeight = "20";

                // The parameter has the form "WxH". For example, "10x6" gives a width of "10" and
                // a height of "6". A string without exactly one 'x', or with a blank side, keeps
                // the default 20 and 20.
                if (parameter is string tmpVal)
                {
                    var tmpVals = tmpVal.Split('x');
                    if (tmpVals.Length == 2 && !String.IsNullOrWhiteSpace(tmpVals[0]) && !String.IsNullOrWhiteSpace(tmpVals[1]))
                    {
                        marginWidth = tmpVals[0];
                        marginHeight = tmpVals[1];
                    }
                }

                var f = new FrameworkElementFactory(typeof(Rectangle));

                // Dividing by the horizontal DPI scale keeps the stroke one device pixel wide.
                // Example: at a scale of 1.5, the thickness is 1/1.5, about 0.667
                // device-independent units.
                var dpiScaleX = VisualTreeHelper.GetDpi(frameworkElement).DpiScaleX;
                f.SetBinding(Shape.StrokeProperty, new Binding{Source = frameworkElement, Path = new PropertyPath("Foreground")});
                f.SetValue(Shape.StrokeThicknessProperty, 1d / dpiScaleX);
                f.SetValue(Shape.StrokeDashArrayProperty, new DoubleCollection { 4 / dpiScaleX, 4 / dpiScaleX });
                f.SetValue(Rectangle.RadiusXProperty, 3d);
                f.SetValue(Rectangle.RadiusYProperty, 3d);

                // Four values feed ThicknessCreator: ActualWidth with the expression "a-W",
                // ActualHeight with "(a-H)/2", the constant "0", and the same height expression
                // again. With the parameter "10x6", the expressions are "a-10" and "(a-6)/2".
                var binding = new MultiBinding { Converter = (IMultiValueConverter)ThicknessCreator.Instance };
                binding.Bindings.Add(new Binding { Source = frameworkElement, Path = new PropertyPath(FrameworkElement.ActualWidthProperty), Converter = Calculator.Instance, ConverterParameter = "a-" + marginWidth });
                binding.Bindings.Add(new Binding { Source = frameworkElement, Path = new PropertyPath(FrameworkElement.ActualHeightProperty), Converter = Calculator.Instance, ConverterParameter = "(a-" + marginHeight + ")/2" });
                binding.Bindings.Add(new Binding { Source = "0" });
                binding.Bindings.Add(new Binding { Source = frameworkElement, Path = new PropertyPath(FrameworkElement.ActualHeightProperty), Converter = Calculator.Instance, ConverterParameter = "(a-" + marginHeight + ")/2" });
                f.SetBinding(FrameworkElement.MarginProperty, binding);

                var style = new Style(typeof(System.Windows.Controls.Control));
                style.Setters.Add(new Setter(Control.TemplateProperty, new ControlTemplate(typeof(System.Windows.Controls.Control)) { VisualTree = f }));

                return style;
            }

            /// <summary>
            /// Converting back is not supported; the converter is for one-way bindings only.
            /// </summary>
            public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
