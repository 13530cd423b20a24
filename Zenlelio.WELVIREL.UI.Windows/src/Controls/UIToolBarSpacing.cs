/*
 * A toolbar spacer whose Weight, 1 by default, matters to the parent's layout because every change
 * marks the parent for re-arrange. It owns a UILifeCycleManagement object created in the
 * constructor, forwards OnApplyTemplate to it, and disposes it on the dispatcher thread; after
 * disposal the forwarding is skipped.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  public class UIToolBarSpacing : Control, IUIToolBarSpacingItem, IUIToolBarItem, IUIHideableItem, IUIItem, IUILifeCycleManagedControl
  {
    /// <summary>
    /// Stored as uint, so a negative weight cannot be set. AffectsParentArrange makes a change
    /// re-arrange the containing panel and not just this control.
    /// </summary>
    public static readonly DependencyProperty WeightProperty = DependencyProperty.Register($"{nameof(Weight)}", typeof(uint), typeof(UIToolBarSpacing),
      new FrameworkPropertyMetadata(1u, FrameworkPropertyMetadataOptions.AffectsParentArrange));

    public uint Weight
    {
      get { return (uint)GetValue(WeightProperty); }
      set { SetValue(WeightProperty, value); }
    }

    static UIToolBarSpacing()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(UIToolBarSpacing), new FrameworkPropertyMetadata(typeof(UIToolBarSpacing)));
    }

    #region Constructors Part * Dispose * Automatic

    public UIToolBarSpacing()
    {
      LifeCycleManagement = new UILifeCycleManagement<UIToolBarSpacing>(this);
    }

    /// <summary>
    /// Dispatcher.Invoke disposes and clears the management object on the control's own thread even
    /// when Dispose is called from another thread. Once the field is null, a second Dispose does
    /// nothing.
    /// </summary>
    public void Dispose()
    {
      Dispatcher.Invoke(() =>
      {
        (LifeCycleManagement as IDisposable)?.Dispose();
        LifeCycleManagement = null;
      });
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      (LifeCycleManagement as UILifeCycleManagement<UIToolBarSpacing>)?.OnApplyTemplate();
    }

    /// <summary>
    /// Empty hooks for subclasses, reached through the explicit IUILifeCycleManagedControl members
    /// below.
    /// </summary>
    protected virtual void Initialize() { }

    protected virtual void Release() { }

    void IUILifeCycleManagedControl.Initialize()
    {
      Initialize();
    }

    void IUILifeCycleManagedControl.Release()
    {
      Release();
    }

    #endregion Constructors Part * Dispose * Automatic

    #region Interfaces - IUIHideableItem

    public bool IsHidden
    {
      get { return this.Visibility != Visibility.Visible; }
      set { this.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
    }

    #endregion Interfaces - IUIHideableItem

    #region Interfaces - IUILifeCycleManagedControl

    protected IUILifeCycleManagement LifeCycleManagement { get; private set; }

    #endregion Interfaces - IUILifeCycleManagedControl

    #region Interfaces - IUIItem

    /// <summary>To support other items then IUIToolBarItem items.</summary>
    object IUIItem.ToolTip
    {
      get { return base.ToolTip; }
    }

    bool IUIItem.IsEnabled
    {
      get => IsEnabled;
      set { base.IsEnabled = value; }
    }

    #endregion Interfaces - IUIItem
  }
}
