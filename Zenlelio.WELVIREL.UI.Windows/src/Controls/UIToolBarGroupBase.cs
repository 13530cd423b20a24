/*
 * Hosts toolbar items in an inner items control. Initialize binds that control's item template
 * selector and installs this group's handlers for its four container steps, and Release removes
 * both, so the two must stay paired. Items of type T get ContentPresenter containers instead of
 * being their own containers, and the IsItemItsOwnContainer check passes that choice to container
 * creation through a shared field. UIToolBarGroup accepts any IUIToolBarItem child, lets nested
 * groups and spacings be their own containers, and rejects top-level groups.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  public abstract class UIToolBarBaseGroup<T> : UIItemsSourceControl<IEnumerable<T>>, IUIToolBarItem, IUIHideableItem, IUIItem
    where T : IUIToolBarItem
  {
    /// <summary>
    /// Written by IsItemItsOwnContainerOverride and read by GetContainerForItemOverride:
    /// typeof(ContentPresenter) when the last item checked was a T, otherwise null.
    /// </summary>
    private Type _ContainerType;

    #region Constructors Part * Initialize * Release * PrepareContainerForItemOverride

    protected override void Initialize()
    {
      base.Initialize();

      ItemsControl itemsContainer = GetItemsContainer();
      DependencyProperty itemCanvasItemTemplateSelector = GetItemsContainerItemTemplateSelector();

      // IfElse combines three inputs: this group's ItemTemplateSelector passed through NullToBool,
      // the same selector unconverted, and the selector of the container's nearest ItemsControl
      // ancestor.
      MultiBinding binding = new MultiBinding()
      {
        Converter = IfElse.Instance,
        Bindings =
        {
          new Binding()
          {
            Source = this,
            Path = new PropertyPath(ItemTemplateSelectorProperty),
            Converter = NullToBool.Instance
          },
          new Binding()
          {
            Source = this,
            Path = new PropertyPath(ItemTemplateSelectorProperty)
          },
          new Binding()
          {
            Path = new PropertyPath(ItemsControl.ItemTemplateSelectorProperty),
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ItemsControl) },
            Mode = BindingMode.OneWay
          }
        }
      };

      BindingOperations.SetBinding(itemsContainer, itemCanvasItemTemplateSelector, binding);

      // Container steps are redirected only when the inner control implements IUIItemsControl; a
      // plain ItemsControl still gets the binding.
      if (itemsContainer is IUIItemsControl control)
      {
        control.PrepareContainerForItemOverrideHandler = PrepareContainerForItemOverride;
        control.ClearContainerForItemOverrideHandler = ClearContainerForItemOverride;
        control.GetContainerForItemOverrideHandler = GetContainerForItemOverride;
        control.IsItemItsOwnContainerOverrideHandler = IsItemItsOwnContainerOverride;
      }
    }

    /// <summary>
    /// Undoes Initialize before the base release: nulling the handlers stops the inner control
    /// calling back into this group, and the selector binding is cleared. A null container skips
    /// both steps.
    /// </summary>
    protected override void Release()
    {
      ItemsControl itemsContainer = GetItemsContainer();

      if (itemsContainer != null)
      {
        if (itemsContainer is IUIItemsControl control)
        {
          control.PrepareContainerForItemOverrideHandler = null;
          control.ClearContainerForItemOverrideHandler = null;
          control.GetContainerForItemOverrideHandler = null;
          control.IsItemItsOwnContainerOverrideHandler = null;
        }

        BindingOperations.ClearBinding(itemsContainer, GetItemsContainerItemTemplateSelector());
      }

      base.Release();
    }

    /// <summary>
    /// Only a T that is also a FrameworkElement and sits in a ContentPresenter is handled here;
    /// every other pair goes to baseHandler.
    /// </summary>
    protected virtual void PrepareContainerForItemOverride(Action<DependencyObject, object> baseHandler, DependencyObject element, object item)
    {
      if (element is ContentPresenter contentPresenter &&
          ((item is FrameworkElement) &&
            (item is T)))
      {
        // Each of the three drop-down kinds is flagged as being in a toolbar, and its
        // SelectedIndex and SelectedItem are invalidated so both are re-evaluated with the flag
        // set.
        if (item is UIDropDownButtonBase dropDownButton)
        {
          dropDownButton._ToolBarOverride = true;

          dropDownButton.InvalidateProperty(UIDropDownButtonBase.SelectedIndexProperty);
          dropDownButton.InvalidateProperty(UIDropDownButtonBase.SelectedItemProperty);
        }
        else if (item is UIDropDownToggleButton toogleButton)
        {
          toogleButton._ToolBarOverride = true;

          toogleButton.InvalidateProperty(UIDropDownToggleButton.SelectedIndexProperty);
          toogleButton.InvalidateProperty(UIDropDownToggleButton.SelectedItemProperty);
        }
        else if (item is UIDropDownRadioButton radioButton)
        {
          radioButton._ToolBarOverride = true;

          radioButton.InvalidateProperty(UIDropDownRadioButton.SelectedIndexProperty);
          radioButton.InvalidateProperty(UIDropDownRadioButton.SelectedItemProperty);
        }

        contentPresenter.Content = item;
        // The presenter copies the inner control's current selector, which after Initialize is the
        // multi-binding's result.
        contentPresenter.ContentTemplateSelector = GetItemsContainer()?.ItemTemplateSelector;
      }
      else
        baseHandler(element, item);
    }

    protected virtual void ClearContainerForItemOverride(Action<DependencyObject, object> baseHandler, DependencyObject element, object item)
    {
      if (element is ContentPresenter contentPresenter &&
          ((item is FrameworkElement) &&
            (item is T)))
      {
        contentPresenter.Content = null;
        contentPresenter.ContentTemplateSelector = null;
      }
      else
        baseHandler(element, item);
    }

    protected virtual DependencyObject GetContainerForItemOverride(Func<DependencyObject> baseHandler)
    {
      if (_ContainerType == typeof(ContentPresenter))
      {
        return new ContentPresenter();
      }
      return baseHandler();
    }

    /// <summary>
    /// Resetting the field first keeps an earlier T's choice from reaching a later non-T item. This
    /// relies on the check running just before the container for the same item is created. A T
    /// returns false, so even a T that is a UIElement gets wrapped in a ContentPresenter.
    /// </summary>
    protected virtual bool IsItemItsOwnContainerOverride(Func<object, bool> baseHandler, object item)
    {
      _ContainerType = null;

      if (!(item is T))
        return baseHandler(item);
      _ContainerType = typeof(ContentPresenter);
      return false;
    }

    #endregion Constructors Part * Initialize * Release * PrepareContainerForItemOverride

    #region Interfaces - IUIHideableItem - IUIToolBarItem - IUIItem

    /// <summary>
    /// Hidden and Collapsed both read as hidden. Setting true collapses the group so it takes no
    /// layout space, and setting false makes it Visible.
    /// </summary>
    bool IUIHideableItem.IsHidden
    {
      get { return this.Visibility != Visibility.Visible; }
      set { this.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
    }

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

    #endregion Interfaces - IUIHideableItem - IUIToolBarItem - IUIItem
  }

  public class UIToolBarGroup : UIToolBarBaseGroup<IUIToolBarItem>
  {
    static UIToolBarGroup()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(UIToolBarGroup), new FrameworkPropertyMetadata(typeof(UIToolBarGroup)));
    }

    #region Constructors Part * Initialize * Release * PrepareContainerForItemOverride - Interfaces - IUIHideableItem - IUIToolBarItem - IUIItem

    protected override void PrepareContainerForItemOverride(Action<DependencyObject, object> baseHandler, DependencyObject element, object item)
    {
      // UIToolBarTopLevelGroup derives from UIToolBarGroup, so IsItemItsOwnContainerOverride
      // returns true for it. It therefore arrives here as its own container, and the element test
      // throws.
      if (element is UIToolBarTopLevelGroup ||
          item is IUIToolBarTopLevelGroupItem ||
          item is UIToolBarTopLevelGroup)
        throw new NotSupportedException($"Top level group item can not be child of {GetType().Name}.");
      base.PrepareContainerForItemOverride(baseHandler, element, item);
    }

    protected override bool IsItemItsOwnContainerOverride(Func<object, bool> baseHandler, object item)
    {
      // Nested groups and spacings serve as their own containers and skip the base check entirely.
      if (item is UIToolBarGroup ||
          item is UIToolBarSpacing)
        return true;
      return base.IsItemItsOwnContainerOverride(baseHandler, item);
    }

    #endregion Constructors Part * Initialize * Release * PrepareContainerForItemOverride - Interfaces - IUIHideableItem - IUIToolBarItem - IUIItem
  }
}
