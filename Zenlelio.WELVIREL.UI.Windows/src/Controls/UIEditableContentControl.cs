using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// Base class to reduce the UI coding effort
  /// </summary>
  public abstract class UIEditableContentControl : ContentControl
  {

    #region Nested Classes
    /// <summary>
    /// The peer subclass gives this control its own automation peer type while keeping the
    /// behaviour of UIFrameworkElementAutomationPeer.
    /// </summary>
    private class UIEditableContentControlAutomationPeer : UIFrameworkElementAutomationPeer
    {
      public UIEditableContentControlAutomationPeer(FrameworkElement owner) : base(owner)
      { }
    }
    #endregion Nested Classes

    #region Constructor
    protected UIEditableContentControl()
    {
      // Handlers are wired here so the error notifier follows the element's time in the visual
      // tree: created when it loads, released when it unloads.
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
    }
    #endregion Constructor
    #region Dependency properties

    /// <summary>
    /// Bindable dependency property - entering/leaving edit mode
    /// </summary>
    public static readonly DependencyProperty IsHeaderInEditModeProperty =
      DependencyProperty.Register("IsHeaderInEditMode", typeof(bool), typeof(UIEditableContentControl),
          new FrameworkPropertyMetadata(false,
            FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, e) => ((UIEditableContentControl)d).OnIsInEditModeChanged((bool)e.NewValue),
            (d, value) => ((UIEditableContentControl)d).CoerceIsInEditMode((bool)value)));

    /// <summary>
    /// Bindable dependency property - read only state
    /// </summary>
    public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(UIEditableContentControl),
      new FrameworkPropertyMetadata(true,
        FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
        OnIsReadOnlyPropertyChanged));
    #endregion Dependency properties
    #region Public properties
    /// <summary>
    /// Read/write property if header UI is in edit mode
    /// </summary>
    public bool IsHeaderInEditMode
    {
      get { return (bool)GetValue(IsHeaderInEditModeProperty); }
      set { SetValue(IsHeaderInEditModeProperty, value); }
    }

    /// <summary>
    /// Read/write property if header UI is readonly
    /// </summary>
    public bool IsReadOnly
    {
      get { return (bool)GetValue(IsReadOnlyProperty); }
      set { SetValue(IsReadOnlyProperty, value); }
    }
    #endregion Public properties
    #region Protected properties
    /// <summary>
    /// Entering edit mode abstract method.
    /// </summary>
    protected abstract void EnteringEditMode();
    /// <summary>
    /// Canceling edit mode abstract method
    /// </summary>
    protected abstract void CancelingEditMode();
    /// <summary>
    /// Leaving edit mode abstract method
    /// </summary>
    protected abstract void LeavingEditMode();
    #endregion Protected properties
    #region Protected methods

    /// <summary>
    /// When inherited in a derived class, this method is called when the element
    /// is loaded
    /// </summary>
    protected virtual void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Loaded can fire more than once when the element is re-parented; the null check keeps a
      // single notifier and a single subscription.
      if (_HasErrorsNotifier == null)
      {
        _HasErrorsNotifier = new DependencyPropertyChangedNotifier<UIEditableContentControl, bool>(this, Validation.HasErrorProperty);
        _HasErrorsNotifier.ValueChanged += OnHasErrorsChanged;
        // The notifier reports only later changes, so an error that already exists at load time is
        // replayed once by hand; the event args passed are null.
        if (_HasErrorsNotifier.Value)
        {
          OnHasErrorsChanged(_HasErrorsNotifier, null);
        }
      }
    }
    /// <summary>
    /// When inherited in a derived class, this method is called when the element
    /// is unloaded
    /// </summary>
    protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
    {
      // Leaving the tree always ends edit mode, so a reloaded control never comes back
      // half-edited; the value is pushed through the binding.
      this.UpdateBoundValue(IsHeaderInEditModeProperty, false);

      // The notifier is unsubscribed and disposed before it is cleared, so the next load builds a
      // fresh one against this element.
      if (_HasErrorsNotifier != null)
      {
        _HasErrorsNotifier.ValueChanged -= OnHasErrorsChanged;
        _HasErrorsNotifier.Dispose();
        _HasErrorsNotifier = null;
      }
    }
    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new UIEditableContentControlAutomationPeer(this);
    }
    protected virtual void OnHasErrorsChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Method called when value changes.
    /// </summary>
    /// <param name="newValue">Updated value</param>
    protected virtual void OnIsInEditModeChanged(bool newValue)
    {
      // Only entering edit mode calls the derived class here; leaving goes through
      // ValidateValueUpdate, which decides between LeavingEditMode and CancelingEditMode.
      if (newValue)
      {
        EnteringEditMode();
      }
    }

    /// <summary>
    /// Coerce value to read only if object is not editable
    /// </summary>
    /// <param name="value">value</param>
    /// <returns>coerced value</returns>
    protected virtual bool CoerceIsInEditMode(bool value)
    {
      // While IsReadOnly is true, any attempt to set edit mode to true is coerced to false, so
      // EnteringEditMode never runs on read-only content.
      return IsReadOnly ? false : value;
    }

    /// <summary>
    /// Gets template child control by name.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="controlName">Template child control name</param>
    /// <returns>Template child control</returns>
    protected T GetTemplateChild<T>(string controlName) where T : FrameworkElement
    {
      // A missing or mistyped template part fails at once with a template exception instead of
      // returning null to the caller.
      return GetTemplateChild(controlName) as T
          ?? throw UIExceptions.ThrowUITemplateKeyException(controlName, typeof(T));
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // The base handler runs first, and e.Handled is not checked, so these keys act even when an
      // inner control has handled them.
      base.OnKeyDown(e);

      #region Header in edit mode
      // Enter and Return accept the edit, Escape cancels it; either way nothing happens unless
      // edit mode is on.
      if (e.Key == Key.Escape || e.Key == Key.Enter || e.Key == Key.Return)
      {
        ValidateValueUpdate(e.Key == Key.Enter || e.Key == Key.Return);
      }
      else if (e.Key == Key.F2 && !IsHeaderInEditMode)
      {
        // F2 starts editing; the coercion still blocks it while the control is read-only.
        this.UpdateBoundValue(IsHeaderInEditModeProperty, true);
      }
      #endregion Header in edit mode
    }

    /// <summary>
    /// Validate value update
    /// </summary>
    /// <param name="acceptValue">If true value is accepted otherwise not</param>
    protected virtual void ValidateValueUpdate(bool acceptValue = true)
    {
      // Outside edit mode, accept and cancel are both ignored, so neither derived callback runs.
      if (!IsHeaderInEditMode)
      {
        return;
      }
      if (acceptValue)
      {
        // An accept is refused while a validation error is present: edit mode stays on and
        // LeavingEditMode is not called, so the user can correct the value.
        if (!Validation.GetHasError(this))
        {
          LeavingEditMode();
          //Turn off editing mode
          this.UpdateBoundValue(IsHeaderInEditModeProperty, false);
        }
      }
      else
      {
        // A cancel is honoured even when validation errors exist, so the user can always leave
        // edit mode.
        CancelingEditMode();

        //Turn off editing mode
        this.UpdateBoundValue(IsHeaderInEditModeProperty, false);
      }
    }
    #endregion Protected methods
    #region Private properties
    private DependencyPropertyChangedNotifier<UIEditableContentControl, bool> _HasErrorsNotifier;
    #endregion Private properties
    #region Private methods
    private static void OnIsReadOnlyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      // Edit mode is forced off only on a false-to-true change of IsReadOnly; the coercion alone
      // would not re-evaluate a value that is already true.
      if (((bool)e.OldValue == false) && ((bool)e.NewValue == true))
      {
        ((UIEditableContentControl)sender).UpdateBoundValue(IsHeaderInEditModeProperty, false);
      }
    }
    #endregion Private methods

  }
}
