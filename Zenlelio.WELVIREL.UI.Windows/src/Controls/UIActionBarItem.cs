using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// A ActionBar item representation.
  /// </summary>
  public class UIActionBarItem : ListBoxItem, IUIActionBarItem, IUIIconItem, IUIItem, IUISelectableItem, IUIHideableItem, IDisposable, IUILifeCycleManagedControl
  {
    #region Private Fields

    private const string _TOGGLE_BTN_NAME = "PART_ToggleButton";

    private ToggleButton _ToggleButton;

    #endregion Private Fields

    #region Public Constructors

    /// <summary>
    /// Default constructor.
    /// </summary>
    public UIActionBarItem()
    {
      LifeCycleManagement = new UILifeCycleManagement<UIActionBarItem>(this);
    }

    #endregion Public Constructors

    #region Icon Property

    /// <summary>
    /// Identifies the <see cref="Icon"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
      "Icon",
      typeof(UIIconBase),
      typeof(UIActionBarItem),
      new FrameworkPropertyMetadata(UIIcon.Create(EUIIconsInternal.Unknown), FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Gets or sets the icon
    /// </summary>
    [System.ComponentModel.Category("UI"), System.ComponentModel.Description("Gets or sets the icon")]
    public UIIconBase Icon
    {
      get { return (UIIconBase)GetValue(IconProperty); }
      set { SetValue(IconProperty, value); }
    }

    #endregion Icon Property

    #region IsHidden Property

    /// <summary>
    /// Identifies the <see cref="IsHidden"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register(
      "IsHidden",
      typeof(bool),
      typeof(UIActionBarItem),
      new PropertyMetadata(false));

    /// <summary>
    /// Gets or sets a value that indicates whether the item is hidden or not.
    /// </summary>
    [System.ComponentModel.Category("UI"), System.ComponentModel.Description("Gets or sets a value that indicates whether the item is hidden or not.")]
    public bool IsHidden
    {
      get { return (bool)GetValue(IsHiddenProperty); }
      set { SetValue(IsHiddenProperty, value); }
    }

    #endregion IsHidden Property

    #region Internal Methodss

    #region Protected Methodss

    #region Protected Properties

    /// <summary>
    /// Gets reference to <see cref="IUILifeCycleManagement{UIActionBarItem}"/> implementation.
    /// </summary>
    protected IUILifeCycleManagement LifeCycleManagement
    {
      get;
      private set;
    }

    #endregion Protected Properties

    #endregion Protected Methodss

    #endregion Internal Methodss

    #region IDisposable Implementation

    /// <summary>
    /// Releases the life cycle management.
    /// </summary>
    public void Dispose()
    {
      // Marshalled to the UI thread, so Dispose can be called from any thread while the life-cycle
      // object is still torn down on the thread that owns this control.
      Dispatcher.Invoke(() =>
      {
        (LifeCycleManagement as IDisposable)?.Dispose();
        LifeCycleManagement = null;
      });
    }

    #endregion IDisposable Implementation

    #region Public Methods

    /// <summary>
    /// Is called when the template is applied.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed override void OnApplyTemplate()
    {
      // The base template is applied first, so the life-cycle handler can find the template parts.
      // After Dispose the property is null and the call is skipped.
      base.OnApplyTemplate();
      (LifeCycleManagement as UILifeCycleManagement<UIActionBarItem>)?.OnApplyTemplate();
    }

    #endregion Public Methods

    #region Protected Methods

    #region Protected Methods

    #region Protected Methodss

    /// <summary>
    /// is called once the visual tree ready.
    /// </summary>
    protected virtual void Initialize()
    {
      // Guards against being called more than once; the part is only looked up again after Release
      // has cleared it.
      if (_ToggleButton != null)
      {
        return;
      }

      _ToggleButton = GetTemplateChild(_TOGGLE_BTN_NAME) as ToggleButton;

      if (_ToggleButton == null)
      {
        throw UIExceptions.ThrowUITemplateKeyException(_TOGGLE_BTN_NAME, typeof(ToggleButton), null);
      }

      _ToggleButton.LostFocus += OnToggleButtonLostFocus;
    }

    /// <summary>
    /// Is called once the visual tree released.
    /// </summary>
    protected virtual void Release()
    {
      if (_ToggleButton == null)
      {
        return;
      }

      _ToggleButton.LostFocus -= OnToggleButtonLostFocus;
      _ToggleButton = null;
    }

    #region Overrides of ListBoxItem

    /// <summary>
    /// Invoked when an unhandled <see cref="E:System.Windows.Input.Mouse.PreviewMouseLeftButtonDown"/> routed event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
    /// </summary>
    /// <param name="e">
    /// The <see cref="T:System.Windows.Input.MouseButtonEventArgs"/> that contains the event data.
    /// </param>
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnPreviewMouseLeftButtonDown(e);

      if (_ToggleButton != null)
      {
        // A mouse press makes the inner toggle button focusable, so the click can put keyboard
        // focus on it rather than on the item container.
        _ToggleButton.Focusable = true;        
      }
    }

    /// <summary>
    /// Invoked before an unhandled <see cref="E:System.Windows.Input.Keyboard.PreviewKeyDown"/> routed event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
    /// </summary>
    /// <param name="e">
    /// The <see cref="T:System.Windows.Input.KeyEventArgs"/> that contains the event data.
    /// </param>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      base.OnPreviewKeyDown(e);

      // When Tab is pressed while the toggle button holds focus, the container is made
      // non-focusable, so focus moves on out of the item instead of landing back on the container.
      if (e.Key == Key.Tab)
      {
        // _ToggleButton is null before Initialize and after Release, so a Tab key arriving in that
        // window would throw here.
        if (_ToggleButton.IsFocused)
        {
          Focusable = false;
        }
      }
    }

    /// <summary>
    /// Once focus leaves, the usual state comes back: the container is focusable and the toggle
    /// button is not, so keyboard navigation lands on the item itself.
    /// </summary>
    private void OnToggleButtonLostFocus(object sender, RoutedEventArgs e)
    {
      _ToggleButton.Focusable = false;
      Focusable = true;
    }

    #endregion


    #endregion Protected Methodss

    #endregion Protected Methods



    #endregion Protected Methods

    #region IUIActionBarItem Implementation

    /// <summary>
    /// If the icon does not reference an enum value, Unknown is returned, so callers of the
    /// interface never get null.
    /// </summary>
    System.Enum IUIIconItem.Icon => Icon is IUIObjectReference reference && reference.Reference is System.Enum icon ? icon : EUIIconsInternal.Unknown;


    bool IUISelectableItem.IsSelected { get => IsSelected; set => IsSelected = value; }
    object IUIItem.ToolTip { get => ToolTip; }
    bool IUIItem.IsEnabled
    {
      get => IsEnabled;
      set
      {
        IsEnabled = value;
      }
    }


    #endregion IUIActionBarItem Implementation
    #region IUILifeCycleManagedControl Implementation

    void IUILifeCycleManagedControl.Initialize()
    {
      Initialize();
    }
    void IUILifeCycleManagedControl.Release()
    {
      Release();
    }

    #endregion IUILifeCycleManagedControl Implementation
  }
}
