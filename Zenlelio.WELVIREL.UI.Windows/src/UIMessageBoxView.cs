/*
 * A message-box content control that links itself to its UIWindow and its button list while it is
 * loaded. On load it forwards left mouse presses to the parent window and watches focus on the
 * last button's container to keep IsLastItemFocused current. On unload it removes those hooks.
 * Dispose also detaches the Loaded and Unloaded handlers, so the hooks are not restored
 * afterwards.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Threading;

using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
  public class UIMessageBoxView : ContentControl, IDisposable
  {
    /// <summary>
    /// This is the read-only CLR view; the value is written only by the focus handlers of the last
    /// button container.
    /// </summary>
    public bool IsLastItemFocused => (bool) GetValue(IsLastItemFocusedProperty);

    public UIMessageBoxView()
    {
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
    }

    void OnLoaded(Object sender, RoutedEventArgs e)
    {
      // The nearest UIWindow ancestor gets this view's left-button down and up events.
      _Parent = ExtendedVisualTreeHelper.FindVisualParent(this, typeof(Controls.UIWindow)) as Controls.UIWindow;
      if(_Parent != null)
      {
        MouseLeftButtonDown += _Parent.OnMouseLeftButtonDown;
        MouseLeftButtonUp += _Parent.OnMouseLeftButtonUp;
      }

      if(_ButtonItemsHost != null)
      {
        // Deferred at Input priority so the item containers exist before ContainerFromItem is
        // called; this also raises CanExecuteChanged on each button's BaseDelegateCommand.
        Dispatcher?.BeginInvoke(new Action(() =>
        {
          Int32 lastIndex = _ButtonItemsHost.Items.Count - 1;
          foreach(Object item in _ButtonItemsHost.Items)
          {
            if(item is IUIMessageBoxButton button)
            {
              // Matches by reference against the item at the last index, so only the final
              // button's container gets the focus handlers; an empty list skips the loop.
              if(item == _ButtonItemsHost.Items.GetItemAt(lastIndex))
              {
                _LastItem = (FrameworkElement) _ButtonItemsHost.ItemContainerGenerator.ContainerFromItem(item);
                _LastItem.GotFocus += OnLastItemGotFocus;
                _LastItem.LostFocus += OnLastItemLostFocus;
              }
              (button.Command as BaseDelegateCommand)?.RaiseCanExecuteChanged();
            }
          }
        }), DispatcherPriority.Input);
      }
    }

    /// <summary>
    /// Undoes OnLoaded's subscriptions and clears both references so a later load can attach again.
    /// </summary>
    void OnUnloaded(Object sender, RoutedEventArgs e)
    {
      if(_LastItem != null)
      {
        _LastItem.GotFocus -= OnLastItemGotFocus;
        _LastItem.LostFocus -= OnLastItemLostFocus;
        _LastItem = null;
      }
      if(_Parent != null)
      {
        MouseLeftButtonDown -= _Parent.OnMouseLeftButtonDown;
        MouseLeftButtonUp -= _Parent.OnMouseLeftButtonUp;
        _Parent = null;
      }
    }

    public void Dispose()
    {
      // Runs synchronously on the control's dispatcher thread, so Dispose may be called from
      // another thread.
      Dispatcher?.Invoke(new Action(() =>
      {
        Loaded -= OnLoaded;
        Unloaded -= OnUnloaded;
        OnUnloaded(this, null);
      }));
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Reads the template part named by _BUTTON_ITEMS_HOST_NAME; if the template lacks it,
      // OnLoaded skips the button setup.
      _ButtonItemsHost = GetTemplateChild(_BUTTON_ITEMS_HOST_NAME) as ItemsControl;
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new UIFrameworkElementAutomationPeer(this);
    }

    void OnLastItemGotFocus(Object sender, RoutedEventArgs e) => SetValue(IsLastItemFocusedProperty, true);
    void OnLastItemLostFocus(Object sender, RoutedEventArgs e) => SetValue(IsLastItemFocusedProperty, false);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static ComponentResourceKey UIMessageBoxButtonStyleKey => new ComponentResourceKey(typeof(UIMessageBoxView), "UIMessageBoxButtonStyle");
    /// <summary>
    /// Defaults to false until the last button container first gets focus.
    /// </summary>
    public static readonly DependencyProperty IsLastItemFocusedProperty = DependencyProperty.Register(nameof(IsLastItemFocused), typeof(bool), typeof(UIMessageBoxView), new PropertyMetadata(false));

    [EditorBrowsable(EditorBrowsableState.Never)]
    public UITableSelectionFilter DetailsSelectionFilter => new UITableSelectionFilter((item, action) => UI.Enumerations.EUITableSelectionActions.NONE);

    const String _BUTTON_ITEMS_HOST_NAME = "PART_ButtonItemsHost";

    ItemsControl _ButtonItemsHost;
    FrameworkElement _LastItem;
    Zenlelio.WELVIREL.UI.Windows.Controls.UIWindow _Parent;

    public enum LayerDefault
    {
      TxtHdr, TxtDsc, TxtQtn,
      BtnBg, BtnDiv, BtnFlTxt, BtnSlTxt,
      ContentBg
    }
    public enum LayerActive
    {
      BtnFlTxt
    }
  }
}
