/*
 * Tab control that, when a container is prepared for an item implementing IUITabWindowItem, binds
 * the container's header to that item's Header property before the base preparation runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls {
  public class UITabWindowView : UITabControl {
    #region InheritedUITabControl

    protected override void PrepareContainerForItemOverride(DependencyObject element, Object item) {
      IUITabWindowItem windowItem = item as IUITabWindowItem;

      // Items of any other type get no header binding here.
      if (windowItem != null)
        BindingOperations.SetBinding(
          element, 
          HeaderedContentControl.HeaderProperty,
          new Binding("Header") { Source = windowItem });

      base.PrepareContainerForItemOverride(element, item);
    }

    #endregion
  }
}
