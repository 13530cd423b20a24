/*
 * Lays out dialog buttons on top of UIUniformPanel. On each arrange pass it chooses between a
 * right-aligned row with minimum button widths and the base uniform arrangement, and it publishes
 * the choice through the read-only IsUniformArranged. Measuring takes the base desired size and
 * shrinks it to any finite available width and height.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  public class UIDialogButtonPanel : UIUniformPanel
  {
    /// <summary>
    /// This is read-only to callers and written only by Arrange. It is true when the uniform layout
    /// was chosen.
    /// </summary>
    public static readonly DependencyProperty IsUniformArrangedProperty = DependencyProperty.Register("IsUniformArranged"  , typeof(bool)  , typeof(UIDialogButtonPanel), new PropertyMetadata(false          ));
    /// <summary>
    /// The default is 320. This is also the smallest width any button gets in the right-aligned
    /// layout.
    /// </summary>
    public static readonly DependencyProperty MinElementWidthProperty   = DependencyProperty.Register("MinElementWidth"    , typeof(double), typeof(UIDialogButtonPanel), new FrameworkPropertyMetadata(320.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

    public UIDialogButtonPanel()
    {
      AreItemsSpreadToSpace = true;
    }

    public bool IsUniformArranged
    {
      get => (bool)GetValue(IsUniformArrangedProperty);
      set => throw new NotSupportedException("An attempt to modify read-only property IsUniformArranged");
    }

    public double MinElementWidth
    {
      get => (double)GetValue(MinElementWidthProperty);
      set => SetValue(MinElementWidthProperty, value);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
      var desiredSize = base.MeasureOverride(availableSize);

      // Implement shrink on available 

      if (!Double.IsInfinity(availableSize.Width))
      {
        desiredSize.Width = Math.Min(availableSize.Width, desiredSize.Width);
      }

      if (!Double.IsInfinity(availableSize.Height))
      {
        desiredSize.Height = Math.Min(availableSize.Height, desiredSize.Height);
      }

      return desiredSize;
    }

    /// <summary>
    /// The per-item width is panel width / factor / number of non-collapsed children. Right
    /// alignment needs this to reach MinElementWidth and to exceed 1000 minus 200 per item. Example
    /// with factor 1 and two buttons: 1200 wide gives 600, which is not above 600, so the layout is
    /// uniform; 1500 wide gives 750, so it is right-aligned.
    /// </summary>
    protected override Size Arrange(Size itemSize, Size panelSize, int noOfItems, double factor)
    {
      var items = InternalChildren.Cast<FrameworkElement>().Where(ic => ic.Visibility != Visibility.Collapsed && Math.Max(MinElementWidth, ic.DesiredSize.Width) > 0).ToList();
      var calculation = panelSize.Width / factor / items.Count;

      // Choose arranging according to calculating width.
      if (calculation >= MinElementWidth && calculation > (1000 - items.Count * 200))
      {
        // Arrange from Right
        SetValue(IsUniformArrangedProperty, false);
        return ArrangeRight(panelSize, factor);
      }

      SetValue(IsUniformArrangedProperty, true);
      // The uniform width is the panel width split across noOfItems and rounded up, so 1000 over 3
      // gives 334. With 0 items the width is 0.
      itemSize = new Size(noOfItems == 0 ? 0 : Math.Ceiling(panelSize.Width / noOfItems), itemSize.Height);
      return base.Arrange(itemSize, panelSize, noOfItems, factor);
    }

    /// <summary>
    /// Walks the children from last to first, so the last child sits at the right edge. Each child
    /// gets at least MinElementWidth, and collapsed or zero-width children are skipped and not
    /// arranged. Returns the panel size divided by factor.
    /// </summary>
    private Size ArrangeRight(Size panelSize, double factor)
    {
      var result = new Size(panelSize.Width / factor, panelSize.Height / factor);

      var x = result.Width;
      var y = 0.0;

      // Arrange from right to left
      for (var i = InternalChildren.Count - 1; i >= 0; i--)
      {
        var child = InternalChildren[i] as FrameworkElement;

        if (child != null && child.Visibility != Visibility.Collapsed && child.DesiredSize.Width >= Double.Epsilon)
        {
          var width  = Math.Max(MinElementWidth, (child.DesiredSize.Width / factor));
          var height = child.DesiredSize.Height / factor;

          x -= width;
          InternalChildren[i].Arrange(new Rect(x, y, width, height));
        }
      }

      return result;
    }
  }
}
