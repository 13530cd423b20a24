/*
 * Lays out tab pages so that the page whose header is flagged active fills the whole panel, while
 * the other pages take only their header's size and line up left to right in a strip. For each
 * child, the first descendant with a non-null IsTabHeaderActive value is treated as its header,
 * and that header's desired size becomes the child's slot. Measure and arrange share Calculate.
 * Only the measure pass measures children and writes TabHeaderMargin, so arrange relies on the
 * desired sizes the last measure left behind.
 */
using System.Windows.Controls;
using System.Windows;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UITabbedPanel : Panel
    {
        #region IsTabHeaderActiveProperty

        /// <summary>
        /// Null means the element is not a header, and true or false marks an active or inactive
        /// header. The callback searches upward from the changed element, so the flag can sit on a
        /// header nested deep inside a page.
        /// </summary>
        public static readonly DependencyProperty IsTabHeaderActiveProperty =
            DependencyProperty.RegisterAttached("IsTabHeaderActive", typeof(bool?), typeof(UITabbedPanel), 
                new FrameworkPropertyMetadata(default(bool?), FrameworkPropertyMetadataOptions.None,
                (o, args) => {

                    var tabbedPanel = ExtendedVisualTreeHelper.FindAncestor<UITabbedPanel>(o);
                    tabbedPanel?.InvalidateMeasure();
                }));

        public static bool? GetIsTabHeaderActive(FrameworkElement element)
        {
            return element?.GetValue(IsTabHeaderActiveProperty) as bool?;
        }

        public static void SetIsTabHeaderActive(FrameworkElement element, bool value)
        {
            element?.SetValue(IsTabHeaderActiveProperty, value);
        }

        #endregion IsTabHeaderActiveProperty

        #region TabHeaderMarginProperty

        /// <summary>
        /// The setter is private, so only this panel writes the value. During measure the active
        /// header gets a left margin equal to the summed widths of the headers before it, and other
        /// headers are reset to zero.
        /// </summary>
        public static readonly DependencyProperty TabHeaderMarginProperty =
            DependencyProperty.RegisterAttached("TabHeaderMargin", typeof(Thickness), typeof(UITabbedPanel), new PropertyMetadata(new Thickness(0)));
        
        private static readonly Point _ZeroPoint = new Point(0,0);
        private static readonly Size _ZeroSize = new Size(0, 0);
        private static readonly Thickness _ZeroThickness = new Thickness(0);

        public static Thickness GetTabHeaderMargin(FrameworkElement element)
        {
            return (Thickness)(element?.GetValue(TabHeaderMarginProperty) ?? new Thickness(0));
        }

        private static void SetTabHeaderMargin(FrameworkElement element, Thickness value)
        {
            element?.SetValue(TabHeaderMarginProperty, value);
        }

        #endregion TabHeaderMarginProperty

        protected override Size MeasureOverride(Size availableSize)
        {
            return Calculate(availableSize, true, out _, out _, out _);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Calculate does not measure here, so the sizes are the DesiredSize values from the
            // preceding measure pass.
            finalSize = Calculate(finalSize, false, out var items, out var sizes, out var activeIndex);
            if(activeIndex != -1)
            {
                items[activeIndex].Arrange(new Rect(_ZeroPoint, finalSize));
            }

            var posX = 0d;
            for(var k = 0;k < items.Count;++k)
            {
                if(k != activeIndex)
                {
                    items[k]?.Arrange(new Rect(new Point(posX, 0), sizes[k]));
                }

                // The offset also advances past the active index, so the active page's strip slot
                // is left free, starting at the x stored in its header's TabHeaderMargin.
                posX += sizes[k].Width;
            }

            return finalSize;
        }

        private Size Calculate(Size givenSize, bool isMeasure, out IList<UIElement> items, out IList<Size> sizes, out int activeIndex)
        {
            activeIndex = -1;
            sizes = new List<Size>();
            // Each index in items gets exactly one entry in sizes, zero for skipped children, so
            // arrange can walk both lists together.
            items = InternalChildren.Cast<UIElement>().ToList();
            var count = items.Count;
            FrameworkElement activeHeader = null;
            var toClear = new List<FrameworkElement>();
            for (var i = 0; i < count; ++i)
            {
                var child = items[i] as FrameworkElement;

                if(child is null)
                {
                    sizes.Add(_ZeroSize);
                    continue;
                }

                if(child.Visibility != Visibility.Visible)
                {
                    sizes.Add(_ZeroSize);
                    continue;
                }

                if(isMeasure)
                {
                    child.Measure(givenSize);
                }

                var childs = child.FindVisualChildren<FrameworkElement>().ToList();
                var otherPair = childs.Select(c => new { Header = c, IsActive = GetIsTabHeaderActive(c) })
                    .FirstOrDefault(pair => pair.IsActive.HasValue);

                if(otherPair is null)
                {
                    sizes.Add(_ZeroSize);
                    continue;
                }

                // A lone child counts as active whatever its flag says. If several pages are
                // flagged true, the last one wins and the earlier headers are queued to have their
                // margins cleared.
                if(count == 1 || otherPair.IsActive.GetValueOrDefault())
                {
                    if(!(activeHeader is null))
                    {
                        toClear.Add(activeHeader);
                    }
                    activeHeader = otherPair.Header;
                    activeIndex = i;
                }
                else if(isMeasure && !ComposedFloatingValuesHelpers.Equals(GetTabHeaderMargin(otherPair.Header), _ZeroThickness))
                {
                    SetTabHeaderMargin(otherPair.Header, _ZeroThickness);
                }

                sizes.Add(otherPair.Header?.DesiredSize ?? _ZeroSize);
            }

            if (activeIndex != -1)
            {
                var active = (FrameworkElement)items[activeIndex];
                // Width is the larger of the active page's desired width and the total header
                // width, raised to the given width when that is finite. Height works the same way,
                // using the tallest header.
                var size = new Size(double.IsInfinity(givenSize.Width) ? Math.Max(active.DesiredSize.Width, sizes.Sum(s => s.Width)) : Math.Max(Math.Max(active.DesiredSize.Width, sizes.Sum(s => s.Width)), givenSize.Width),
                    double.IsInfinity(givenSize.Height) ? Math.Max(active.DesiredSize.Height, sizes.Max(s => s.Height)) : Math.Max(Math.Max(active.DesiredSize.Height, sizes.Max(s => s.Height)), givenSize.Height));
                if (isMeasure)
                {
                    // Example: headers 40, 60 and 50 wide with the third active give a left margin
                    // of 100, the x at which arrange leaves that slot free.
                    var actualLeftOffset = new Thickness(sizes.Take(activeIndex).Sum(s => s.Width), 0, 0, 0);
                    if(!ComposedFloatingValuesHelpers.Equals(GetTabHeaderMargin(activeHeader), actualLeftOffset))
                    {
                        SetTabHeaderMargin(activeHeader, actualLeftOffset);
                    }

                    foreach (var child in toClear)
                    {
                        if(!ComposedFloatingValuesHelpers.Equals(GetTabHeaderMargin(child), _ZeroThickness))
                        {
                            SetTabHeaderMargin(child, _ZeroThickness);
                        }
                    }
                }

                return size;
            }

            // With no active page, the width is the sum of the header widths and the height the
            // sum of the header heights, each raised to a finite given size.
            return new Size(double.IsInfinity(givenSize.Width) ? sizes.Sum(s => s.Width) : Math.Max(sizes.Sum(s => s.Width), givenSize.Width),
                double.IsInfinity(givenSize.Height) ? sizes.Sum(s => s.Height) : Math.Max(sizes.Sum(s => s.Height), givenSize.Height));
        }
    }
}
