/*
 * A WPF navigation bar item control that stores its header, icon, badge, command, selection and
 * toolbar settings as dependency properties and connects them to named parts of its control
 * template. When the template is applied, OnApplyTemplate drops the old button bindings and
 * fetches a radio button, a toggle button and a toolbar by name, throwing if any is absent or of
 * the wrong type. It then binds the buttons' command and the toolbar's items source and templates
 * to this item's properties, and builds MaxWidth from the nearest UINavigationBar ancestor.
 * Toolbar items added before the template exists are held in a private list and moved into the
 * toolbar once it is found. Changes to IsHidden and IsSelected are also raised through
 * PropertyChanged, and Dispose releases the button bindings on the dispatcher thread.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Controls {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Data;
  using System.Windows.Input;
  using Zenlelio.WELVIREL.UI.Windows.Helpers;
  using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

  /// <summary>
  /// These part names are resolved in OnApplyTemplate, which needs the radio part to be a
  /// RadioButton and the toggle part to be a ToggleButton, not just any ButtonBase.
  /// </summary>
  [TemplatePart(Name = UINavigationBarItem._RADIO_BUTTON_NAME, Type = typeof(ButtonBase))]
  [TemplatePart(Name = UINavigationBarItem._TOGGLE_BUTTON_NAME, Type = typeof(ButtonBase))]
  [TemplatePart(Name = UINavigationBarItem.TOOL_BAR_NAME, Type = typeof(UIToolBar))]
  public sealed class UINavigationBarItem : ContentControl, IUINavigationBarBadgeItem, IUINavigationBarItem, IUIToolBarItem, IUIHideableItem, IUIItem, IUIIconItem, IUIContentItem, IUISelectableItem, IUIHeaderItem, IUICommandItem, INotifyPropertyChanged, IUIBadgeItem, IDisposable {
    /// <summary>
    /// Internal, unlike the two button names, so other types in this assembly can refer to the
    /// toolbar part name; EditorBrowsable hides it from IntelliSense.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal const string TOOL_BAR_NAME = "PART_ToolBar";

    private const string _RADIO_BUTTON_NAME = "PART_RadioButton";
    private const string _TOGGLE_BUTTON_NAME = "PART_ToggleButton";

    /// <summary>
    /// Set by OnApplyTemplate and reset to null by UnloadTemplateElements, which also clears the
    /// command bindings on it first.
    /// </summary>
    private ButtonBase _RadioButton;
    private ButtonBase _ToggleButton;
    /// <summary>
    /// Unlike the two buttons, this is not cleared by UnloadTemplateElements, so it keeps the
    /// toolbar of the last applied template.
    /// </summary>
    private UIToolBar _ToolBar;
    /// <summary>
    /// Holds items added through ToolBarItems while no toolbar exists yet; OnApplyTemplate moves
    /// them into the toolbar and sets this back to null.
    /// </summary>
    private IList _ToolBarItems;

    /// <summary>
    /// All of these are registered in the static constructor, which also sets their defaults,
    /// change callbacks and coercion.
    /// </summary>
    public static readonly DependencyProperty BadgeTextProperty;
    public static readonly DependencyProperty BadgeVisibilityProperty;
    public static readonly DependencyProperty CommandProperty;
    public static readonly DependencyProperty CommandParameterProperty;
    public static readonly DependencyProperty DescriptionProperty;
    public static readonly DependencyProperty GroupIdProperty;
    public static readonly DependencyProperty HeaderProperty;
    public static readonly DependencyProperty IconProperty;
    public static readonly DependencyProperty IsBackstageProperty;
    public static readonly DependencyProperty IsHiddenProperty;
    public static readonly DependencyProperty IsSelectableProperty;
    public static readonly DependencyProperty IsSelectedProperty;
    public static readonly DependencyProperty SubHeaderProperty;
    public static readonly DependencyProperty ToolBarItemsSourceProperty;
    public static readonly DependencyProperty ToolBarItemTemplateProperty;
    public static readonly DependencyProperty ToolBarItemTemplateSelectorProperty;

    [Category("UI")]
    [Description("Gets or sets item badge text.")]
    public string BadgeText {
      get => (string)GetValue(BadgeTextProperty);
      set => SetValue(BadgeTextProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets the display state of the badge.")]
    public Visibility BadgeVisibility {
      get => (Visibility)GetValue(BadgeVisibilityProperty);
      set => SetValue(BadgeVisibilityProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets item command.")]
    public ICommand Command {
      get => (ICommand)GetValue(CommandProperty);
      set => SetValue(CommandProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets item command parameter.")]
    public object CommandParameter {
      get => GetValue(CommandParameterProperty);
      set => SetValue(CommandParameterProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets item description.")]
    public string Description {
      get => (string)GetValue(DescriptionProperty);
      set => SetValue(DescriptionProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets a value indicating to which group belongs this item.")]
    public object GroupId {
      get => GetValue(GroupIdProperty);
      set => SetValue(GroupIdProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets item header.")]
    public object Header {
      get => GetValue(HeaderProperty);
      set => SetValue(HeaderProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets item icon.")]
    public UIIconBase Icon {
      get => (UIIconBase)GetValue(IconProperty);
      set => SetValue(IconProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets a value indicating whether this item belongs to the backstage group.")]
    public bool IsBackstage {
      get => (bool)GetValue(IsBackstageProperty);
      set => SetValue(IsBackstageProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets a value indicating whether this control is hidden.")]
    public bool IsHidden {
      get => (bool)GetValue(IsHiddenProperty);
      set => SetValue(IsHiddenProperty, value);
    }

    /// <summary>
    /// Defaults to true; the coercion of IsSelected reads it, so an item with this false cannot
    /// hold IsSelected true.
    /// </summary>
    public bool IsSelectable {
      get => (bool)GetValue(IsSelectableProperty);
      set => SetValue(IsSelectableProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets a value indicating whether this control is selected.")]
    public bool IsSelected {
      get => (bool)GetValue(IsSelectedProperty);
      set => SetValue(IsSelectedProperty, value);
    }

    public object SubHeader {
      get => GetValue(SubHeaderProperty);
      set => SetValue(SubHeaderProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets a collection used to generate the content of the toolbar.")]
    public IEnumerable<IUIToolBarItem> ToolBarItemsSource {
      get => (IEnumerable<IUIToolBarItem>)GetValue(ToolBarItemsSourceProperty);
      set => SetValue(ToolBarItemsSourceProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets the System.Windows.DataTemplate used to display each item.")]
    public DataTemplate ToolBarItemTemplate {
      get => (DataTemplate)GetValue(ToolBarItemTemplateProperty);
      set => SetValue(ToolBarItemTemplateProperty, value);
    }

    [Category("UI")]
    [Description("Gets or sets the custom logic for choosing a template used to display each item.")]
    public DataTemplateSelector ToolBarItemTemplateSelector {
      get => (DataTemplateSelector)GetValue(ToolBarItemTemplateSelectorProperty);
      set => SetValue(ToolBarItemTemplateSelectorProperty, value);
    }

    /// <summary>
    /// Raised by the shown code only from the change callbacks of IsHidden and IsSelected.
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    static UINavigationBarItem() {
      BadgeTextProperty = DependencyProperty.Register(
        nameof(BadgeText), typeof(string), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

      // Collapsed by default, so a badge stays hidden until this is set, even if BadgeText has a
      // value.
      BadgeVisibilityProperty = DependencyProperty.Register(
        nameof(BadgeVisibility), typeof(Visibility), typeof(UINavigationBarItem),
          new PropertyMetadata(Visibility.Collapsed));

      CommandProperty = DependencyProperty.Register(
        nameof(Command), typeof(ICommand), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(null));

      CommandParameterProperty = DependencyProperty.Register(
        nameof(CommandParameter), typeof(object), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(null));

      DescriptionProperty = DependencyProperty.Register(
        nameof(Description), typeof(string), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

      GroupIdProperty = DependencyProperty.Register(
        nameof(GroupId), typeof(object), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

      HeaderProperty = DependencyProperty.Register(
        nameof(Header), typeof(object), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

      IconProperty = DependencyProperty.Register(
        nameof(Icon), typeof(UIIconBase), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

      IsBackstageProperty = DependencyProperty.Register(
        nameof(IsBackstage), typeof(bool), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

      // Binds two-way by default, so a binding on IsHidden writes changes back to its source; each
      // change is also announced through PropertyChanged.
      IsHiddenProperty = DependencyProperty.Register(
        nameof(IsHidden), typeof(bool), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(false,
            FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
              (o, args) => ((UINavigationBarItem)o).OnPropertyChanged(nameof(IsHidden))));

      IsSelectableProperty = DependencyProperty.Register(
        nameof(IsSelectable), typeof(bool), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

      // Two-way by default like IsHidden, with both a change callback and a coercion callback.
      IsSelectedProperty = DependencyProperty.Register(
        nameof(IsSelected), typeof(bool), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(false,
            FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
              (o, args) => ((UINavigationBarItem)o).OnPropertyChanged(nameof(IsSelected)),
              (o, args) => {
                var result = (bool)args;
                if (result) {
                  var item = (UINavigationBarItem)o;
                  if (!item.IsSelectable) {
                    result = false;
                  }
                }
                return result;
              }));

      SubHeaderProperty = DependencyProperty.Register(
        nameof(SubHeader), typeof(object), typeof(UINavigationBarItem),
          new PropertyMetadata(null));

      // AffectsArrange makes a new items source or template trigger a layout pass; the values
      // reach the toolbar only through the bindings set in OnApplyTemplate.
      ToolBarItemsSourceProperty = DependencyProperty.Register(
        nameof(ToolBarItemsSource), typeof(IEnumerable<IUIToolBarItem>), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

      ToolBarItemTemplateProperty = DependencyProperty.Register(
        nameof(ToolBarItemTemplate), typeof(DataTemplate), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

      ToolBarItemTemplateSelectorProperty = DependencyProperty.Register(
        nameof(ToolBarItemTemplateSelector), typeof(DataTemplateSelector), typeof(UINavigationBarItem),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

      // Makes WPF look up the default style keyed by this type, which must supply a template with
      // the three named parts.
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UINavigationBarItem),
              new FrameworkPropertyMetadata(typeof(UINavigationBarItem)));
    }

    /// <summary>
    /// Both handlers are empty; Dispose detaches Unloaded itself and calls OnUnloaded directly.
    /// </summary>
    public UINavigationBarItem() {
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs args) {
    }

    private void OnUnloaded(object sender, RoutedEventArgs args) {
    }

    /// <summary>
    /// Runs its work through the dispatcher when one exists, because WPF bindings and events must
    /// be changed on the control's own thread.
    /// </summary>
    public void Dispose() {
      Dispatcher?.Invoke(() => {
        // Detaching first keeps a later real Unloaded event from calling OnUnloaded again after
        // the direct call below, which passes null event args.
        Unloaded -= OnUnloaded;
        OnUnloaded(this, null);
        UnloadTemplateElements();
      });
    }

    public override void OnApplyTemplate() {
      // Clears the bindings left on the buttons of a previous template before new parts are
      // fetched, so re-templating does not leave old buttons bound to this item.
      UnloadTemplateElements();
      base.OnApplyTemplate();

      // Throws through GetTemplateChild<T> if the part is missing or is not a RadioButton, so none
      // of the later steps run for such a template.
      _RadioButton = GetTemplateChild<RadioButton>(_RADIO_BUTTON_NAME);
      // Source = this makes the button follow this item's Command and CommandParameter, so setting
      // them on the item changes what the button runs.
      _RadioButton.SetBinding(ButtonBase.CommandParameterProperty, new Binding { Source = this, Path = new PropertyPath(CommandParameterProperty) });
      _RadioButton.SetBinding(ButtonBase.CommandProperty, new Binding { Source = this, Path = new PropertyPath(CommandProperty) });

      _ToggleButton = GetTemplateChild<ToggleButton>(_TOGGLE_BUTTON_NAME);
      _ToggleButton.SetBinding(ButtonBase.CommandParameterProperty, new Binding { Source = this, Path = new PropertyPath(CommandParameterProperty) });
      _ToggleButton.SetBinding(ButtonBase.CommandProperty, new Binding { Source = this, Path = new PropertyPath(CommandProperty) });

      _ToolBar = GetTemplateChild<UIToolBar>(TOOL_BAR_NAME);
      // OneWay keeps the toolbar from writing back into this item's ToolBarItemsSource, template
      // or template selector.
      BindingOperations.SetBinding(_ToolBar, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemsSourceProperty, new Binding { Source = this, Path = new PropertyPath(ToolBarItemsSourceProperty), Mode = BindingMode.OneWay });
      BindingOperations.SetBinding(_ToolBar, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateProperty, new Binding { Source = this, Path = new PropertyPath(ToolBarItemTemplateProperty), Mode = BindingMode.OneWay });
      BindingOperations.SetBinding(_ToolBar, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty, new Binding { Source = this, Path = new PropertyPath(ToolBarItemTemplateSelectorProperty), Mode = BindingMode.OneWay });

      // Passes three values to the IfElse converter, in this order: whether the ancestor's
      // CustomWidth equals NaN, the expanded-width spacing layer, and the ancestor's CustomWidth
      // itself.
      var maxWidthBinding = new MultiBinding() { Converter = IfElse.Instance };
      // AncestorLevel 1 with FindAncestor picks the nearest UINavigationBar above this item; with
      // no such ancestor this binding has no source value.
      maxWidthBinding.Bindings.Add(new Binding(nameof(UINavigationBar.CustomWidth)) {
        RelativeSource = new RelativeSource() {
          AncestorType = typeof(UINavigationBar),
          AncestorLevel = 1,
          Mode = RelativeSourceMode.FindAncestor,
        },
        Converter = IsEqualToParameter.Instance,
        ConverterParameter = double.NaN,
      });
      maxWidthBinding.Bindings.Add(new UISpacing() {
        Layer = UINavigationBar.Spacing.ExpandedWidth,
        IsLayerStateAsLeft = true,
      });
      maxWidthBinding.Bindings.Add(new Binding(nameof(UINavigationBar.CustomWidth)) {
        RelativeSource = new RelativeSource() {
          AncestorType = typeof(UINavigationBar),
          AncestorLevel = 1,
          Mode = RelativeSourceMode.FindAncestor,
        },
        Mode = BindingMode.OneWay,
      });
      SetBinding(MaxWidthProperty, maxWidthBinding);

      // Items are copied to a list before the buffer is cleared and nulled, so ToolBarItems now
      // returns the toolbar's Items, and the buffered items are added in their original order.
      if (_ToolBarItems != null) {
        List<object> items = _ToolBarItems.Cast<object>().ToList();
        _ToolBarItems.Clear();
        _ToolBarItems = null;
        items.ForEach(item => _ToolBar.Items.Add(item));
      }

      // Binds the toolbar's visibility to its own HasItems through BoolToVisibilityCollapsed, so
      // an empty toolbar can be hidden without this item tracking its count.
      BindingOperations.SetBinding(_ToolBar, VisibilityProperty, new Binding {
        Source = _ToolBar,
        Path = new PropertyPath(UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.HasItemsProperty),
        Mode = BindingMode.OneWay,
        Converter = BoolToVisibilityCollapsed.Instance,
      });
    }

    /// <summary>
    /// GetTemplateChild returns null for a missing name, which fails the type pattern just like a
    /// wrong type, so both cases throw the exception returned by
    /// UIExceptions.ThrowUITemplateKeyException.
    /// </summary>
    private T GetTemplateChild<T>(string controlName) where T : FrameworkElement {
      if (!(GetTemplateChild(controlName) is T result)) {
        throw UIExceptions.ThrowUITemplateKeyException(controlName, typeof(T), null);
      }
      return result;
    }

    /// <summary>
    /// Both callers pass the property name explicitly, since CallerMemberName would supply the name
    /// of the calling lambda's member instead.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string propertyName = null) {
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Only the button bindings and references are dropped; the toolbar bindings, the buffered
    /// items and the MaxWidth binding are left in place.
    /// </summary>
    private void UnloadTemplateElements() {
      if (_RadioButton != null) {
        BindingOperations.ClearBinding(_RadioButton, ButtonBase.CommandParameterProperty);
        BindingOperations.ClearBinding(_RadioButton, ButtonBase.CommandProperty);
        _RadioButton = null;
      }

      if (_ToggleButton != null) {
        BindingOperations.ClearBinding(_ToggleButton, ButtonBase.CommandParameterProperty);
        BindingOperations.ClearBinding(_ToggleButton, ButtonBase.CommandProperty);
        _ToggleButton = null;
      }
    }

    /// <summary>
    /// Resolves to the toolbar's Items once a template is applied, otherwise to the buffer,
    /// creating an empty List&lt;IUIToolBarItem&gt; on first access; adding a value that is not an
    /// IUIToolBarItem to that buffer throws ArgumentException.
    /// </summary>
    public IList ToolBarItems => _ToolBar?.Items ?? _ToolBarItems ?? (_ToolBarItems = new List<IUIToolBarItem>());

    /// <summary>
    /// The cast is lazy, so an item in the toolbar that is not an IUIToolBarItem throws
    /// InvalidCastException only when the sequence is enumerated.
    /// </summary>
    IEnumerable<IUIToolBarItem> IUINavigationBarItem.ToolBarItems => ToolBarItems.Cast<IUIToolBarItem>();

    /// <summary>
    /// A null Icon gives null, but an Icon that is not an IUIObjectReference, or a Reference that
    /// is not an Enum, throws InvalidCastException here.
    /// </summary>
    Enum IUIIconItem.Icon => (Enum)((IUIObjectReference)this.Icon)?.Reference;

    object IUIContentItem.Content => this.Content;

    object IUIItem.ToolTip => this.ToolTip;

    /// <summary>
    /// Reads and writes the control's own IsEnabled, so changes through this interface affect the
    /// rendered control directly.
    /// </summary>
    bool IUIItem.IsEnabled {
      get => IsEnabled;
      set => this.IsEnabled = value;
    }

  }

}
