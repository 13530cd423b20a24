/*
 * A top-level toolbar group with an icon and an expanded state, which takes its look from the
 * toolbar it sits in. While loaded it binds its height, border brush, border thickness, background
 * and padding to the nearest UIToolBar ancestor, and its item template selector one-way to the
 * nearest ItemsControl ancestor. Unloading clears all six bindings, and each later load sets them
 * again. As a UIToolBarGroup it cannot itself be the child of another group.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  public class UIToolBarTopLevelGroup : UIToolBarGroup, IUIIconItem, IUIItem
  {
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register($"{nameof(Icon)}", typeof(UIIconBase), typeof(UIToolBarTopLevelGroup),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));
    /// <summary>
    /// IsExpanded binds two-way by default, so a binding written without a mode writes changes back
    /// to its source, and every change remeasures the group.
    /// </summary>
    public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register($"{nameof(IsExpanded)}", typeof(bool), typeof(UIToolBarTopLevelGroup),
      new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public UIIconBase Icon
    {
      get { return (UIIconBase)GetValue(IconProperty); }
      set { SetValue(IconProperty, value); }
    }

    public bool IsExpanded
    {
      get { return (bool)GetValue(IsExpandedProperty); }
      set { SetValue(IsExpandedProperty, value); }
    }

    #region Constructors Part - OnLoaded - OnUnloaded

    public UIToolBarTopLevelGroup()
    {
      // Set in the constructor so the attached value is in place before the group is first loaded.
      UIAnimationBehaviours.SetIsAutoLockedOnStart(this, true);

      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // AncestorLevel 1 picks the closest UIToolBar; without one these bindings have no source.
      SetBinding(Control.HeightProperty,
        new Binding()
        {
          Path = new PropertyPath(Control.HeightProperty),
          RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(UIToolBar), 1)
        });
      SetBinding(Control.BorderBrushProperty,
        new Binding()
        {
          Path = new PropertyPath(Control.BorderBrushProperty),
          RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(UIToolBar), 1)
        });
      SetBinding(Control.BorderThicknessProperty,
        new Binding()
        {
          Path = new PropertyPath(Control.BorderThicknessProperty),
          RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(UIToolBar), 1)
        });
      SetBinding(Control.BackgroundProperty,
        new Binding()
        {
          Path = new PropertyPath(Control.BackgroundProperty),
          RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(UIToolBar), 1),
        });
      SetBinding(Control.PaddingProperty,
        new Binding()
        {
          Path = new PropertyPath(Control.PaddingProperty),
          RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(UIToolBar), 1)
        });
      // OneWay, so the group follows the enclosing items control's selector and never writes its
      // own back to it.
      SetBinding(UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty,
        new Binding()
        {
          Path = new PropertyPath(UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty),
          RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ItemsControl), 1),
          Mode = BindingMode.OneWay
        });
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      // Clearing on unload detaches the group from its old toolbar, so after a move the next
      // Loaded binds it to the new one.
      BindingOperations.ClearBinding(this, Control.HeightProperty);
      BindingOperations.ClearBinding(this, Control.BorderBrushProperty);
      BindingOperations.ClearBinding(this, Control.BorderThicknessProperty);
      BindingOperations.ClearBinding(this, Control.BackgroundProperty);
      BindingOperations.ClearBinding(this, Control.PaddingProperty);
      BindingOperations.ClearBinding(this, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty);
    }

    #endregion Constructors Part - OnLoaded - OnUnloaded

    #region Interfaces - IUIIconItem

    Enum IUIIconItem.Icon
    {
      // Null when no icon is set or when the icon's Reference is not an enum value.
      get { return Icon?.Reference as Enum; }
    }

    #endregion Interfaces - IUIIconItem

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
