/*
 * Turns each item of an ItemsControl into a styled button container and keeps the read-only
 * AreAnyItemsVisible property in step with whether any item can be seen. For each item, WPF calls
 * IsItemItsOwnContainerOverride, then GetContainerForItemOverride, then
 * PrepareContainerForItemOverride. The shared _ContainerType field carries the chosen button kind
 * from the first call to the second, and every path through the third resets it.
 * PrepareContainerForItemOverride binds button properties to the item, records item-to-container
 * pairs in _DataItemContainers, and attaches a per-container visibility notifier. CheckVisibility
 * reads those pairs and is driven by the container notifiers, the items panel's dimension events
 * and the bar's IsVisibleChanged. Load and unload attach and detach all notifiers and panel
 * handlers, and Dispose runs the unload path on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

#pragma warning disable 1591

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  [TemplatePart(Name = _ICON_HOST_NAME, Type = typeof(UIIconControl))]
  [TemplatePart(Name = _ITEMS_HOST_NAME, Type = typeof(ItemsPresenter))]
  public class UIButtonBar : ItemsControl, IDisposable
  {
    #region static fields

    /// <summary>
    /// The key is private, so only this class (through the protected setter) can change the value;
    /// it starts as true before any check has run.
    /// </summary>
    private static readonly DependencyPropertyKey AreAnyItemsVisiblePropertyKey =
        DependencyProperty.RegisterReadOnly("AreAnyItemsVisible", typeof(bool), typeof(UIButtonBar), new PropertyMetadata(true));

    public static readonly DependencyProperty AreAnyItemsVisibleProperty = AreAnyItemsVisiblePropertyKey.DependencyProperty;

    /// <summary>
    /// Defaults to NaN; this class only stores the value.
    /// </summary>
    public static readonly DependencyProperty ButtonWidthProperty =
            DependencyProperty.Register("ButtonWidth", typeof(double), typeof(UIButtonBar), new PropertyMetadata(Double.NaN));

    /// <summary>
    /// Registered without metadata, so the default is the enum value numbered zero.
    /// </summary>
    public static readonly DependencyProperty ModeProperty =
        DependencyProperty.Register("Mode", typeof(Enumerations.EButtonBarMode), typeof(UIButtonBar));


    internal const string AUTOMATIONID_ITEM = "UIButtonBarItem";

    #endregion

    #region private read-only fields

    /// <summary>
    /// Maps each data item to the container generated for it. CheckVisibility uses this map to
    /// judge items that are not button bar records, and OnLoaded uses it to rebuild visibility
    /// notifiers.
    /// </summary>
    private readonly Dictionary<object, DependencyObject> _DataItemContainers;

    #endregion

    #region private fields

    /// <summary>
    /// Next tab index handed to buttons that still carry the default tab index. It only increases
    /// over the bar's lifetime and is never reset.
    /// </summary>
    private int _TabIndex;

    /// <summary>
    /// Set by IsItemItsOwnContainerOverride to (button type, drop-down with ItemsSource) and
    /// consumed by GetContainerForItemOverride. A null value means the default container is used.
    /// </summary>
    private Tuple<EButtonBarButtonTypes, bool> _ContainerType;

    /// <summary>
    /// ContentPresenter containers (used for items that produce no button), collected so OnLoaded
    /// can bind their ZIndex to the button inside them.
    /// </summary>
    private List<ContentPresenter> _PresenterList;

    #endregion

    #region resource keys

    /// <summary>
    /// Each key is created on first access and then cached. ComponentResourceKey compares by type
    /// and id, so a key created twice still finds the same style.
    /// </summary>
    public static ResourceKey ButtonStyleKey
    {
      get { return _ButtonStyle ?? (_ButtonStyle = new ComponentResourceKey(typeof(UIButtonBar), "Zenlelio.WELVIREL.UI.Windows.ButtonBarButton")); }
    }

    public static ResourceKey ToggleButtonStyleKey
    {
      get { return _ToggleButtonStyle ?? (_ToggleButtonStyle = new ComponentResourceKey(typeof(UIButtonBar), "Zenlelio.WELVIREL.UI.Windows.ButtonBarToggleButton")); }
    }

    public static ResourceKey RadioButtonStyleKey
    {
      get { return _RadioButtonStyle ?? (_RadioButtonStyle = new ComponentResourceKey(typeof(UIButtonBar), "Zenlelio.WELVIREL.UI.Windows.ButtonBarRadioButton")); }
    }

    public static ResourceKey DropDownButtonStyleKey
    {
      get { return _DropDownButtonStyle ?? (_DropDownButtonStyle = new ComponentResourceKey(typeof(UIButtonBar), "Zenlelio.WELVIREL.UI.Windows.ButtonBarDropDownButton")); }
    }

    public static ResourceKey DropDownRadioButtonStyleKey
    {
      get { return _DropDownRadioButtonStyle ?? (_DropDownRadioButtonStyle = new ComponentResourceKey(typeof(UIButtonBar), "Zenlelio.WELVIREL.UI.Windows.ButtonBarDropDownRadioButton")); }
    }

    public static ResourceKey DropDownToggleButtonStyleKey
    {
      get { return _DropDownToggleButtonStyle ?? (_DropDownToggleButtonStyle = new ComponentResourceKey(typeof(UIButtonBar), "Zenlelio.WELVIREL.UI.Windows.ButtonBarDropDownToggleButton")); }
    }

    public static ResourceKey RepeatButtonStyleKey
    {
      get { return _RepeatButtonStyle ?? (_RepeatButtonStyle = new ComponentResourceKey(typeof(UIButtonBar), "Zenlelio.WELVIREL.UI.Windows.ButtonBarRepeatButton")); }
    }

    private static ComponentResourceKey _ButtonStyle;
    private static ComponentResourceKey _ToggleButtonStyle;
    private static ComponentResourceKey _RadioButtonStyle;
    private static ComponentResourceKey _DropDownButtonStyle;
    private static ComponentResourceKey _DropDownRadioButtonStyle;
    private static ComponentResourceKey _DropDownToggleButtonStyle;
    private static ComponentResourceKey _RepeatButtonStyle;

    #endregion

    #region names of template parts

    private const string _ICON_HOST_NAME = "PART_IconControl";
    private const string _ITEMS_HOST_NAME = "PART_ItemsHost";

    #endregion

    #region private fields

    /// <summary>
    /// The items host panel, found by reflection in OnRender. It stays null until that lookup
    /// succeeds, and DetachNotifiers sets it back to null.
    /// </summary>
    private UIUniformPanel _DefaultItemsPanel;
    private DependencyPropertyChangedNotifier<UIButtonBar, HorizontalAlignment> _HorizontalAlignmentNotifier;
    private DependencyPropertyChangedNotifier<UIButtonBar, VerticalAlignment> _VerticalAlignmentNotifier;
    private DependencyPropertyChangedNotifier<UIButtonBar, HorizontalAlignment> _HorizontalContentAlignmentNotifier;
    private DependencyPropertyChangedNotifier<UIButtonBar, VerticalAlignment> _VerticalContentAlignmentNotifier;
    /// <summary>
    /// One notifier per item container, watching its Visibility so AreAnyItemsVisible can be
    /// recounted.
    /// </summary>
    private Dictionary<UIElement, DependencyPropertyChangedNotifier<UIElement, Visibility>> _ItemsVisibilityNotifiers;

    #endregion

    #region properties

    public bool AreAnyItemsVisible
    {
      get { return (bool) GetValue(AreAnyItemsVisibleProperty); }
      protected set { SetValue(AreAnyItemsVisiblePropertyKey, value); }
    }

    [System.ComponentModel.Category("UI")]
    [System.ComponentModel.Description("Gets or sets a value for the button width.")]
    public double ButtonWidth
    {
      get { return (double) GetValue(ButtonWidthProperty); }
      set { SetValue(ButtonWidthProperty, value); }
    }

    [System.ComponentModel.Category("UI")]
    [System.ComponentModel.Description("Gets or sets a mode for this control.")]
    public Enumerations.EButtonBarMode Mode
    {
      get { return (Enumerations.EButtonBarMode) GetValue(ModeProperty); }
      set { SetValue(ModeProperty, value); }
    }

    #endregion

    #region ctor

    static UIButtonBar()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(UIButtonBar), new FrameworkPropertyMetadata(typeof(UIButtonBar)));
      // Items stretch across the bar unless a caller sets another alignment.
      HorizontalContentAlignmentProperty.OverrideMetadata(typeof(UIButtonBar), new FrameworkPropertyMetadata(HorizontalAlignment.Stretch));
      
    }

    public UIButtonBar()
    {
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;

      // cope with setting this control's IsVisible to false (which won't call Loaded/Unloaded)
      IsVisibleChanged += (o, e) => CheckVisibility(false, (bool) e.NewValue);

      // Both maps are created here so that OnLoaded and PrepareContainerForItemOverride never see
      // them null.
      _ItemsVisibilityNotifiers = new Dictionary<UIElement, DependencyPropertyChangedNotifier<UIElement, Visibility>>();
      _DataItemContainers = new Dictionary<object, DependencyObject>();
    }

    #endregion

    #region methods

    /// <summary>
    /// DetachNotifiers empties _ItemsVisibilityNotifiers on unload, so a reload re-creates a
    /// notifier for each container still recorded, skipping any that already have one.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
      foreach (var container in _DataItemContainers.Values)
      {
        var uiElement = container as UIElement;
        if (uiElement == null || _ItemsVisibilityNotifiers.ContainsKey(uiElement)) continue;
        var itemVisibilityNotifier = new DependencyPropertyChangedNotifier<UIElement, Visibility>(uiElement, VisibilityProperty);
        _ItemsVisibilityNotifiers[uiElement] = itemVisibilityNotifier;
        itemVisibilityNotifier.ValueChanged += OnItemVisibilityChanged;
      }

      // the items panel handlers are attached in OnRender, which a reload does not run by itself
      if (_DefaultItemsPanel == null) InvalidateVisual();

      // Recounts visible items with the default arguments, since item visibility may have changed
      // while the bar was unloaded.
      CheckVisibility();

      // Returning here also skips AttachNotifiers below, so the alignment notifiers are attached
      // only when at least one ContentPresenter container has been recorded.
      if (_PresenterList == null || _PresenterList.Count == 0) return;

      foreach (var presenter in _PresenterList)
      {
        var control = ExtendedVisualTreeHelper.FindVisualChild(presenter, typeof(ButtonBase), true);
        if (control != null)
        {
          // Binds the presenter's ZIndex to the one on the ButtonBase found inside it. The panel
          // stacks presenters, so a button raising its own ZIndex is drawn above its neighbours.
          presenter.SetBinding(Panel.ZIndexProperty, new Binding {Source = control, Path = new System.Windows.PropertyPath("(Panel.ZIndex)")});
        }
      }

      AttachNotifiers();
    }

    /// <summary>
    /// Virtual and protected so derived bars can add to unload cleanup. Dispose calls it directly
    /// with a null event argument.
    /// </summary>
    protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
    {
      DetachNotifiers();
    }

    public void Dispose()
    {
      // Runs synchronously on the control's dispatcher thread. It first unhooks Unloaded so a
      // later unload does not detach a second time, then runs the unload cleanup once. Nothing
      // happens if Dispatcher is null.
      Dispatcher?.Invoke(new Action(() =>
      {
        Unloaded -= OnUnloaded;

        OnUnloaded(this, null);
      }));
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      var itemsHost = GetTemplateChild(_ITEMS_HOST_NAME) as ItemsPresenter;
      // The template must contain an ItemsPresenter named PART_ItemsHost. The helper builds the
      // exception and this line throws it.
      if (itemsHost == null) throw Helpers.Exceptions.UIExceptions.ThrowUITemplateKeyException(_ITEMS_HOST_NAME, typeof(ItemsPresenter), null);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
      base.OnRender(drawingContext);

      // Runs on every render until the panel is found. Any null step returns early and leaves the
      // lookup for the next render.
      if (_DefaultItemsPanel == null)
      {
        Type baseType = GetType().BaseType;
        if (baseType == null) return;

        // ItemsHost is a non-public instance property, so it is read by reflection on the base
        // type.
        PropertyInfo itemsHostProperty = baseType.GetProperty("ItemsHost", BindingFlags.Instance | BindingFlags.NonPublic);
        if (itemsHostProperty == null) return;

        // Only a UIUniformPanel raises the dimension events this bar uses. Any other panel type
        // leaves the field null and no handlers are attached.
        _DefaultItemsPanel = itemsHostProperty.GetValue(this, null) as UIUniformPanel;
        if (_DefaultItemsPanel == null) return;

        _DefaultItemsPanel.GotDimension += ItemsPanelGotDimension;
        _DefaultItemsPanel.LostDimension += ItemsPanelLostDimension;
      }
    }

    /// <summary>
    /// Items that already derive from ButtonBase are shown as they are. For a button bar record,
    /// this only notes which container to build. Because the note is taken only when _ContainerType
    /// is null, a pending choice is not overwritten.
    /// </summary>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      if (item?.GetType().IsSubclassOf(typeof(ButtonBase)) == true)
      {
        return true;
      }

      var barItem = item as IUIButtonBarBaseItem;
      if (barItem != null && _ContainerType == null)
      {
        var dd = barItem as IUIButtonBarDropDownItem;
        // The second value is true only for a drop-down record whose ItemsSource is not null at
        // this moment. A drop-down record with a null ItemsSource gets a plain button.
        _ContainerType = new Tuple<EButtonBarButtonTypes, bool>(barItem.ButtonType, dd != null && dd.ItemsSource != null);
      }

      return false;
    }

    /// <summary>
    /// Consumes the choice recorded just before. Example: a Toggle record whose ItemsSource is set
    /// yields a UIDropDownToggleButton, while a Simple record without one yields a UIButton.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
      if (_ContainerType != null)
      {
        DependencyObject retvalue;
        switch (_ContainerType.Item1)
        {
          case EButtonBarButtonTypes.Simple: retvalue = _ContainerType.Item2 ? new UIDropDownButton() : new UIButton(); break;
          case EButtonBarButtonTypes.Toggle: retvalue = _ContainerType.Item2 ? new UIDropDownToggleButton() : (DependencyObject) new UIToggleButton(); break;
          // Every radio container of this bar gets the same group name built from the bar's hash
          // code, so checking one unchecks the others in the same bar.
          case EButtonBarButtonTypes.Radio: retvalue = _ContainerType.Item2 ? new UIDropDownRadioButton {GroupName = "Group" + GetHashCode()} : new UIRadioButton {GroupName = "Group" + GetHashCode()}; break;
          // Unknown button types fall back to the default container. This path returns without
          // clearing _ContainerType, which PrepareContainerForItemOverride then clears.
          default: return base.GetContainerForItemOverride();
        }

        _ContainerType = null;

        return retvalue;
      }

      _ContainerType = null;
      return base.GetContainerForItemOverride();
    }

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
      base.PrepareContainerForItemOverride(element, item);

      // A repeated item replaces its earlier container in the map instead of throwing.
      if (_DataItemContainers.ContainsKey(item))
      {
        _DataItemContainers[item] = element;
      }
      else
      {
        _DataItemContainers.Add(item, element);
      }

      var presenter = element as ContentPresenter;
      var uiElement = element as UIElement;
      var button = element as ButtonBase;
      var uiButton = item as IUIButtonBarButtonItem;
      var ddButton = item as IUIButtonBarDropDownItem;
      var uiAutomation = item as IUIAutomationId;

      if (presenter != null)
      {
        if (_PresenterList == null) _PresenterList = new List<ContentPresenter>();
        _PresenterList.Add(presenter);
      }

      // Binding only happens for button bar records. A record whose container is not a ButtonBase
      // leaves the method here, skipping styling, the visibility notifier and the automation id.
      if (uiButton != null || ddButton != null)
      {
        if (button == null)
        {
          _ContainerType = null;
          return;
        }

        if (button is UIDropDownButton)
        {
          button.SetBinding(UIDropDownButtonBase.ItemsSourceProperty, new Binding {Source = ddButton, Path = new System.Windows.PropertyPath("ItemsSource")});
        }
        else if (button is UIDropDownToggleButton)
        {
          button.SetBinding(UIDropDownToggleButton.ItemsSourceProperty, new Binding {Source = ddButton, Path = new System.Windows.PropertyPath("ItemsSource")});
        }
        else if (button is UIDropDownRadioButton)
        {
          button.SetBinding(UIDropDownRadioButton.ItemsSourceProperty, new Binding {Source = ddButton, Path = new System.Windows.PropertyPath("ItemsSource")});
          var groupable = item as IUIButtonBarDropDownToggleButtonItem; // set group name
          // An explicit non-empty group name from the item replaces the per-bar group set in
          // GetContainerForItemOverride.
          if (!string.IsNullOrEmpty(groupable?.GroupName)) button.SetBinding(RadioButton.GroupNameProperty, new Binding {Source = groupable, Path = new System.Windows.PropertyPath("GroupName")});
        }

        // The branches test types in order, so a button matching an earlier branch never reaches
        // the later ones. The first two also need a non-null icon.
        if (button is UIButtonBase && uiButton?.Icon != null)
        {
          button.SetBinding(UIButtonBase.IconProperty, new UIIconBinding {Source = uiButton, Path = new System.Windows.PropertyPath("Icon")});
        }
        else if (button is UIToggleButton && uiButton?.Icon != null)
        {
          button.SetBinding(UIToggleButton.IconProperty, new UIIconBinding {Source = uiButton, Path = new System.Windows.PropertyPath("Icon")});
        }
        else if (button is UIRadioButton)
        {
          if (uiButton?.Icon != null) button.SetBinding(UIRadioButton.IconProperty, new UIIconBinding {Source = uiButton, Path = new System.Windows.PropertyPath("Icon")});
          var groupable1 = item as IUIButtonBarToggleButtonItem; // set group name
          var groupable2 = item as IUIButtonBarDropDownToggleButtonItem; // set group name
          if (!string.IsNullOrEmpty(groupable2?.GroupName)) button.SetBinding(RadioButton.GroupNameProperty, new Binding {Source = groupable2, Path = new System.Windows.PropertyPath("GroupName")});
          // This binding is set last, so when the item provides both group names, the toggle-item
          // group name wins.
          if (!string.IsNullOrEmpty(groupable1?.GroupName)) button.SetBinding(RadioButton.GroupNameProperty, new Binding {Source = groupable1, Path = new System.Windows.PropertyPath("GroupName")});
        }

        if (button is ToggleButton)
        {
          // IsChecked, IsEnabled and Visibility come from the drop-down interface when the item
          // has it, and otherwise from the button item interface.
          button.SetBinding(ToggleButton.IsCheckedProperty, ddButton != null ? new Binding {Source = ddButton, Path = new System.Windows.PropertyPath("IsChecked")} : new Binding {Source = uiButton, Path = new System.Windows.PropertyPath("IsChecked")});
        }

        // A drop-down tooltip takes priority. If neither interface provides a tooltip, the
        // container's own tooltip is left untouched.
        if (ddButton != null && ddButton.ToolTip != null) button.SetBinding(ToolTipProperty, new Binding {Source = ddButton, Path = new System.Windows.PropertyPath("ToolTip")});
        else if (uiButton != null && uiButton.ToolTip != null) button.SetBinding(ToolTipProperty, new Binding {Source = uiButton, Path = new System.Windows.PropertyPath("ToolTip")});
        button.SetBinding(IsEnabledProperty, ddButton != null ? new Binding {Source = ddButton, Path = new System.Windows.PropertyPath("IsEnabled")} : new Binding {Source = uiButton, Path = new System.Windows.PropertyPath("IsEnabled")});
        // IsHidden is passed through BoolToVisibilityCollapsed with the "negate" parameter, so the
        // container's Visibility follows the item's hidden flag.
        button.SetBinding(VisibilityProperty, ddButton != null ? new Binding {Source = ddButton, Path = new System.Windows.PropertyPath("IsHidden"), Converter = BoolToVisibilityCollapsed.Instance, ConverterParameter = "negate"} : new Binding {Source = uiButton, Path = new System.Windows.PropertyPath("IsHidden"), Converter = BoolToVisibilityCollapsed.Instance, ConverterParameter = "negate"});
        if (uiButton != null)
        {
          button.SetBinding(ContentControl.ContentProperty, new Binding {Source = uiButton, Path = new System.Windows.PropertyPath("Content")});
          // Command and its parameter are bound only when the container has no binding for them
          // yet, so an existing binding on the button is kept.
          if (BindingOperations.GetBindingExpressionBase(button, ButtonBase.CommandParameterProperty) == null)
            button.SetBinding(ButtonBase.CommandParameterProperty, new Binding {Source = uiButton, Path = new System.Windows.PropertyPath("CommandParameter")});
          if (BindingOperations.GetBindingExpressionBase(button, ButtonBase.CommandProperty) == null)
            button.SetBinding(ButtonBase.CommandProperty, new Binding {Source = uiButton, Path = new System.Windows.PropertyPath("Command")});
        }
      }

      if (button != null)
      {
        var tabIndex = (int) button.GetValue(KeyboardNavigation.TabIndexProperty);
        // Values above 999 count as unset; WPF's default TabIndex is int.MaxValue. Example: the
        // first two such buttons get 0 and 1, while a button with TabIndex 5 keeps 5.
        if (tabIndex > 999) button.SetValue(KeyboardNavigation.TabIndexProperty, _TabIndex++);

        ResourceKey key = null;
        Type type = button.GetType();
        if (type.IsSubclassOf(typeof(ButtonBase)))
        {
          // ItemContainerStyle takes precedence. Otherwise the style key is chosen by exact
          // runtime type, and any other ButtonBase subtype gets the plain button style.
          if (ItemContainerStyle != null) button.Style = ItemContainerStyle;
          else if (type == typeof(UIDropDownButton) || type == typeof(UIDropDownStatus)) key = DropDownButtonStyleKey;
          else if (type == typeof(UIDropDownRadioButton)) key = DropDownRadioButtonStyleKey;
          else if (type == typeof(UIDropDownToggleButton)) key = DropDownToggleButtonStyleKey;
          else if (type == typeof(UIButton)) key = ButtonStyleKey;
          else if (type == typeof(UIToggleButton)) key = ToggleButtonStyleKey;
          else if (type == typeof(UIRadioButton)) key = RadioButtonStyleKey;
          else if (type == typeof(UIRepeatButton)) key = RepeatButtonStyleKey;
          else key = ButtonStyleKey;
        }

        // A resource reference, not a fixed style, so the style updates when the resource
        // dictionary that provides the key changes.
        if (key != null) button.SetResourceReference(StyleProperty, key);

        // IsSubclassOf excludes the listed types themselves. Only containers derived from them get
        // their template applied at once.
        if (type.IsSubclassOf(typeof(UIButtonBase)) || type.IsSubclassOf(typeof(UIRadioButton)) || type.IsSubclassOf(typeof(UIToggleButton))) button.ApplyTemplate();
      }

      if (uiElement != null && !_ItemsVisibilityNotifiers.ContainsKey(uiElement))
      {
        var itemVisibilityNotifier = new DependencyPropertyChangedNotifier<UIElement, Visibility>(uiElement, VisibilityProperty);
        _ItemsVisibilityNotifiers[uiElement] = itemVisibilityNotifier;
        itemVisibilityNotifier.ValueChanged += OnItemVisibilityChanged;
        // Calls the handler once at creation so a container that starts collapsed is counted. The
        // handler does nothing until the bar is loaded.
        OnItemVisibilityChanged(uiElement, EventArgs.Empty);
      }

      _ContainerType = null;
      // An automation id already present on the container is kept. Otherwise the item's own id is
      // used, or else the item's index. Example: the third item with no id gets
      // "UIButtonBarItem2".
      if (!string.IsNullOrEmpty(AutomationProperties.GetAutomationId(element))) return;
      if (uiAutomation?.AutomationId != null)
        AutomationProperties.SetAutomationId(element, uiAutomation.AutomationId);
      else
        AutomationProperties.SetAutomationId(element, AUTOMATIONID_ITEM + Items.IndexOf(item));
    }

    /// <summary>
    /// Undoes the bindings set in PrepareContainerForItemOverride and disposes the container's
    /// visibility notifier so the container can be reused or dropped.
    /// </summary>
    protected override void ClearContainerForItemOverride(DependencyObject element, object item)
    {
      base.ClearContainerForItemOverride(element, item);

      if (_DataItemContainers.ContainsKey(item))
      {
        _DataItemContainers.Remove(item);
      }

      var button = element as ButtonBase;

      if (button != null)
      {
        if (button is UIDropDownButton)
        {
          BindingOperations.ClearBinding(button, UIDropDownButtonBase.ItemsSourceProperty);
        }
        else if (button is UIDropDownToggleButton)
        {
          BindingOperations.ClearBinding(button, UIDropDownToggleButton.ItemsSourceProperty);
        }
        else if (button is UIDropDownRadioButton)
        {
          BindingOperations.ClearBinding(button, UIDropDownRadioButton.ItemsSourceProperty);
        }

        if (button is UIButtonBase)
        {
          BindingOperations.ClearBinding(button, UIButtonBase.IconProperty);
        }

        if (button is UIToggleButton)
        {
          BindingOperations.ClearBinding(button, UIToggleButton.IconProperty);
        }

        if (button is UIRadioButton)
        {
          BindingOperations.ClearBinding(button, UIRadioButton.IconProperty);
        }
        else if (button is RadioButton)
        {
          BindingOperations.ClearBinding(button, RadioButton.GroupNameProperty);
        }

        if (button is ToggleButton) BindingOperations.ClearBinding(button, ToggleButton.IsCheckedProperty);

        BindingOperations.ClearBinding(button, ContentControl.ContentProperty);
        BindingOperations.ClearBinding(button, ButtonBase.CommandProperty);
        BindingOperations.ClearBinding(button, ButtonBase.CommandParameterProperty);
        BindingOperations.ClearBinding(button, ToolTipProperty);
        BindingOperations.ClearBinding(button, IsEnabledProperty);
        BindingOperations.ClearBinding(button, VisibilityProperty);

        // dispose element values for this item
        var uiElement = button as UIElement;
        if (uiElement != null && _ItemsVisibilityNotifiers.ContainsKey(uiElement))
        {
          _ItemsVisibilityNotifiers[uiElement].Dispose();
          _ItemsVisibilityNotifiers.Remove(uiElement);
        }
      }
    }

    /// <summary>
    /// Each notifier is created only when missing, so repeated loads do not stack handlers. Every
    /// alignment change triggers a new measure.
    /// </summary>
    private void AttachNotifiers()
    {
      if (_HorizontalAlignmentNotifier == null)
      {
        _HorizontalAlignmentNotifier = new DependencyPropertyChangedNotifier<UIButtonBar, HorizontalAlignment>(this, HorizontalAlignmentProperty);
        _HorizontalAlignmentNotifier.ValueChanged += AlignmentPropertiesChanged;
      }

      if (_VerticalAlignmentNotifier == null)
      {
        _VerticalAlignmentNotifier = new DependencyPropertyChangedNotifier<UIButtonBar, VerticalAlignment>(this, VerticalAlignmentProperty);
        _VerticalAlignmentNotifier.ValueChanged += AlignmentPropertiesChanged;
      }

      if (_HorizontalContentAlignmentNotifier == null)
      {
        _HorizontalContentAlignmentNotifier = new DependencyPropertyChangedNotifier<UIButtonBar, HorizontalAlignment>(this, HorizontalContentAlignmentProperty);
        _HorizontalContentAlignmentNotifier.ValueChanged += AlignmentPropertiesChanged;
      }

      if (_VerticalContentAlignmentNotifier == null)
      {
        _VerticalContentAlignmentNotifier = new DependencyPropertyChangedNotifier<UIButtonBar, VerticalAlignment>(this, VerticalContentAlignmentProperty);
        _VerticalContentAlignmentNotifier.ValueChanged += AlignmentPropertiesChanged;
      }

      if (_ItemsVisibilityNotifiers == null) _ItemsVisibilityNotifiers = new Dictionary<UIElement, DependencyPropertyChangedNotifier<UIElement, Visibility>>();
    }

    /// <summary>
    /// Unhooks and disposes the four alignment notifiers and disposes every item notifier.
    /// Releasing the panel handlers and nulling the field makes the next OnRender look the panel up
    /// again.
    /// </summary>
    private void DetachNotifiers()
    {
      if (_HorizontalAlignmentNotifier != null)
      {
        _HorizontalAlignmentNotifier.ValueChanged -= AlignmentPropertiesChanged;
        _HorizontalAlignmentNotifier.Dispose();
        _HorizontalAlignmentNotifier = null;
      }

      if (_VerticalAlignmentNotifier != null)
      {
        _VerticalAlignmentNotifier.ValueChanged -= AlignmentPropertiesChanged;
        _VerticalAlignmentNotifier.Dispose();
        _VerticalAlignmentNotifier = null;
      }

      if (_HorizontalContentAlignmentNotifier != null)
      {
        _HorizontalContentAlignmentNotifier.ValueChanged -= AlignmentPropertiesChanged;
        _HorizontalContentAlignmentNotifier.Dispose();
        _HorizontalContentAlignmentNotifier = null;
      }

      if (_VerticalContentAlignmentNotifier != null)
      {
        _VerticalContentAlignmentNotifier.ValueChanged -= AlignmentPropertiesChanged;
        _VerticalContentAlignmentNotifier.Dispose();
        _VerticalContentAlignmentNotifier = null;
      }

      foreach (KeyValuePair<UIElement, DependencyPropertyChangedNotifier<UIElement, Visibility>> pair in _ItemsVisibilityNotifiers)
      {
        pair.Value.Dispose();
      }

      _ItemsVisibilityNotifiers.Clear();

      if (_DefaultItemsPanel != null)
      {
        _DefaultItemsPanel.GotDimension -= ItemsPanelGotDimension;
        _DefaultItemsPanel.LostDimension -= ItemsPanelLostDimension;
        _DefaultItemsPanel = null;
      }
    }

    /// <summary>
    /// Three modes. With itemAreaIsCollapsed set, the result is simply makeVisible. With only
    /// makeVisible set, the result is true. With neither set, the items are recounted.
    /// </summary>
    private void CheckVisibility(bool itemAreaIsCollapsed = false, bool makeVisible = false)
    {
      if (itemAreaIsCollapsed)
      {
        AreAnyItemsVisible = makeVisible;
        return;
      }

      if (makeVisible)
      {
        AreAnyItemsVisible = true;
        return;
      }

      int count = 0;
      foreach (var item in Items)
      {
        var buttonBarItem = item as IUIButtonBarBaseItem;
        // Bar records count when not hidden. A hidden record falls through to the container check
        // below, where its collapsed container does not count.
        if (buttonBarItem != null && !buttonBarItem.IsHidden)
        {
          count++;
        }
        else
        {
          // potential custom objects (UIButtonBarItems are always collected via their GetContainer methods)
          if (!_DataItemContainers.ContainsKey(item)) continue;
          // An item counts here only if its container is a FrameworkElement that is not Collapsed.
          // Hidden visibility still counts. Example: a hidden record plus an item whose container
          // is Visible gives count 1, so the result is true.
          var element = _DataItemContainers[item] as FrameworkElement;
          if (element != null && element.Visibility != Visibility.Collapsed) count++;
        }
      }

      AreAnyItemsVisible = count > 0;
    }

    #endregion

    #region notifications

    private void AlignmentPropertiesChanged(object sender, EventArgs eventArgs)
    {
      InvalidateMeasure();
    }

    private void OnItemVisibilityChanged(object sender, EventArgs eventArgs)
    {
      // Ignores changes before load and after unload; OnLoaded recounts on its own.
      if (!IsLoaded) return;
      CheckVisibility();
    }

    /// <summary>
    /// While the bar itself is collapsed, the recount would see nothing. The panel's report is used
    /// instead: visible items give true, and none give false.
    /// </summary>
    private void ItemsPanelGotDimension(object sender, ItemsVisibleEventArgs e)
    {
      if (Visibility == Visibility.Collapsed) CheckVisibility(!e.AreItemsVisible, e.AreItemsVisible);
      else CheckVisibility();
    }

    private void ItemsPanelLostDimension(object sender, ItemsVisibleEventArgs e)
    {
      // No visible items in the panel gives false directly; otherwise the items are recounted.
      CheckVisibility(!e.AreItemsVisible);
    }

    #endregion

    #region spacing default keys

    /// <summary>
    /// Values follow declaration order from zero: Height is 0 and Margin is 1.
    /// </summary>
    public enum SpacingDefault
    {
      Height,
      Margin
    }

    #endregion

    #region layer default keys

    public enum LayerDefault 
    {
      BgFill,
      BgStroke
    }

    #endregion

    #region spacing primary keys

    public enum SpacingPrimary
    {
      Height,
    }

    #endregion

    #region button layer default keys

    public enum LayerButtonDefault
    {
      BgFill,
      BgStroke
    }

    #endregion

  }
}
