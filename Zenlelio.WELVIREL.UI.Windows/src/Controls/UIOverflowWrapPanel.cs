/*
 * Lays children out in rows from left to right, wrapping when the width runs out, and stops
 * counting at the first child that would push the rows past the available height. When some
 * children do not fit and OverflowItem is set, a ContentControl built from OverflowItem and the
 * two template properties is inserted as the last shown child, in place of the trailing ones.
 * MeasureOverride decides how many children are shown and records it through SetVisibleItemsCount.
 * ArrangeOverride then places exactly that many in rows and gives the rest zero-size slots.
 * VisibleItemsCount cannot be changed from outside, because its coercion keeps the current value
 * except while SetVisibleItemsCount is writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents <see cref="Panel"/> that arranges its children in overflowing wrapping manner.
    /// </summary>
    public class UIOverflowWrapPanel : Panel
    {
        #region Private fields
        /// <summary>
        /// True except during SetVisibleItemsCount; while it is set, the VisibleItemsCount coercion
        /// returns the existing value, so outside SetValue calls have no effect.
        /// </summary>
        private bool _VisibleItemsCountLocked;
        /// <summary>
        /// Wrapper for OverflowItem. It sits in InternalChildren only from a MeasureOverride that
        /// inserted it until the next measure or OverflowItem change, since both remove it first.
        /// </summary>
        private ContentControl _OverflowControl;
        #endregion

        #region Dependency properties
        /// <summary>
        /// Overflow item <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty OverflowItemProperty = DependencyProperty.RegisterAttached(
            nameof(OverflowItem),
            typeof(object),
            typeof(UIOverflowWrapPanel),
            new FrameworkPropertyMetadata(default(object), FrameworkPropertyMetadataOptions.AffectsMeasure,
                (o, args) =>
                {
                    var p = (UIOverflowWrapPanel)o;
                      
                    // The previous wrapper leaves the children before it is replaced or dropped,
                    // so a stale one never stays in the layout; a new one is added only by
                    // MeasureOverride, when overflow is needed.
                    p.InternalChildren.Remove(p._OverflowControl);
                    if (args.NewValue == null)
                    {
                        p._OverflowControl = null;
                        return;
                    }

                    // The wrapper takes the template and selector that are current now; later
                    // changes reach it through their own callbacks.
                    p._OverflowControl = new ContentControl
                    {
                        Content = args.NewValue,
                        ContentTemplate = p.OverflowItemTemplate,
                        ContentTemplateSelector = p.OverflowItemTemplateSelector
                    };
                }));

        /// <summary>
        /// Overflow item template <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty OverflowItemTemplateProperty = DependencyProperty.Register(
            nameof(OverflowItemTemplate),
            typeof(DataTemplate),
            typeof(UIOverflowWrapPanel),
            new FrameworkPropertyMetadata(default(object), FrameworkPropertyMetadataOptions.AffectsMeasure,
                (o, args) =>
                {
                    var p = (UIOverflowWrapPanel)o;
                    if (p._OverflowControl != null)
                    {
                        p._OverflowControl.ContentTemplate = (DataTemplate)args.NewValue;
                    }
                }));

        /// <summary>
        /// Overflow item template selector <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty OverflowItemTemplateSelectorProperty = DependencyProperty.Register(
            nameof(OverflowItemTemplateSelector),
            typeof(DataTemplateSelector),
            typeof(UIOverflowWrapPanel),
            new FrameworkPropertyMetadata(default(object), FrameworkPropertyMetadataOptions.AffectsMeasure,
                (o, args) =>
                {
                    var p = (UIOverflowWrapPanel)o;
                    if (p._OverflowControl != null)
                    {
                        p._OverflowControl.ContentTemplateSelector = (DataTemplateSelector)args.NewValue;
                    }
                }));

        /// <summary>
        /// <see cref="VisibleItemsCount"/> <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty VisibleItemsCountProperty = DependencyProperty.Register(
            nameof(VisibleItemsCount),
            typeof(int),
            typeof(UIOverflowWrapPanel),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None, null,
                 (o, value) => ((UIOverflowWrapPanel)o)._VisibleItemsCountLocked ?
                                    ((UIOverflowWrapPanel)o).VisibleItemsCount :
                                    value is int ? value : 0));
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets overflow item.
        /// </summary>
        public object OverflowItem

        {
            get { return GetValue(OverflowItemProperty); }
            set { SetValue(OverflowItemProperty, value); }
        }

        /// <summary>
        /// Gets or sets overflow item template.
        /// </summary>
        public DataTemplate OverflowItemTemplate
        {
            get => (DataTemplate)GetValue(OverflowItemTemplateProperty);

            set => SetValue(OverflowItemTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets overflow item template selector.
        /// </summary>
        public DataTemplateSelector OverflowItemTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(OverflowItemTemplateSelectorProperty);

            set => SetValue(OverflowItemTemplateSelectorProperty, value);
        }

        /// <summary>
        /// Gets visible items count.
        /// </summary>
        public int VisibleItemsCount
        {
            // Returns the count written by the last measure pass; the setter throws because the
            // value is written only through SetVisibleItemsCount.
            get => (int)GetValue(VisibleItemsCountProperty);

            // ReSharper disable once ValueParameterNotUsed
            set => throw new Exception("An attempt to modify read-only property " + nameof(VisibleItemsCount));
        }
        #endregion

        #region Public methods
        /// <inheritdoc cref="Panel.ArrangeOverride"/>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var firstInLineIndex = 0;
            var accumulatedHeight = 0.0;
            var lastLineSize = new Size(0.0, 0.0);
            var count = 0;
            // Only the first VisibleItemsCount children are placed in rows. This loop tracks
            // widths only and, unlike Calculate, does not check height.
            for (var lastItemIndex = VisibleItemsCount; count < lastItemIndex; count++)
            {
                var element = InternalChildren[count];
                if (element != null)
                {
                    var sz = new Size(element.DesiredSize.Width, element.DesiredSize.Height);
                    // A child that does not fit beside the current line closes that line at index
                    // count and starts the next one.
                    if ((lastLineSize.Width + sz.Width) > finalSize.Width)
                    {
                        ArrangeLine(accumulatedHeight, lastLineSize.Height, firstInLineIndex, count);
                        accumulatedHeight += lastLineSize.Height;
                        lastLineSize = sz;
                        // An item wider than the whole row gets a line of its own, and the next
                        // line starts with the child after it.
                        if (sz.Width > finalSize.Width)
                        {
                            ArrangeLine(accumulatedHeight, sz.Height, count, count + 1);
                            accumulatedHeight += sz.Height;
                            lastLineSize = new Size(0.0, 0.0);
                        }
                        // After an oversized child the next line starts one past it; otherwise it
                        // starts at the child that opened it.
                        firstInLineIndex = sz.Width > finalSize.Width ? count + 1 : count;
                    }
                    else
                    {
                        lastLineSize.Width += sz.Width;
                        lastLineSize.Height = Math.Max(sz.Height, lastLineSize.Height);
                    }
                }
            }

            // Places the last, unfinished line, if it holds any children.
            if (firstInLineIndex < VisibleItemsCount)
            {
                ArrangeLine(accumulatedHeight, lastLineSize.Height, firstInLineIndex, VisibleItemsCount);
            }

            var childCount = InternalChildren.Count;

            // Children past the visible count get a zero-size rectangle at the bottom-right
            // corner, so they occupy no space.
            for (var index = count; index < childCount; index++)
            {
                var element = InternalChildren[index];
                element?.Arrange(new Rect(finalSize.Width, finalSize.Height, 0, 0));
            }

            return finalSize;
        }

        /// <inheritdoc cref="Panel.MeasureOverride"/>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The wrapper is taken out first, so the snapshot below holds only real children and
            // the count starts from them alone; it is reinserted below if still needed.
            InternalChildren.Remove(_OverflowControl);

            var items = InternalChildren.Cast<UIElement>().ToList();
            Size newSize;
            int visibleItemsCount;
            // Every child is measured with the full available size; Calculate and ArrangeOverride
            // work only from the resulting DesiredSize values.
            foreach (UIElement item in InternalChildren)
            {
                item?.Measure(availableSize);
            }

            // The wrapper is measured up front because Calculate reads its DesiredSize once it is
            // appended to the list.
            _OverflowControl?.Measure(availableSize);
            Calculate(availableSize, items, out newSize, out visibleItemsCount);

            // Overflow applies only when children were cut off and a wrapper exists. The count is
            // raised by one so that the first loop pass keeps exactly the children that fitted and
            // appends the wrapper after them.
            var overflowNeeded = visibleItemsCount != items.Count && _OverflowControl != null;
            if (overflowNeeded)
            {
                visibleItemsCount++;
            }

            var recalculate = overflowNeeded;
            // Each pass keeps visibleItemsCount - 1 real children plus the wrapper and counts
            // again, dropping a child until the whole list fits or nothing does. Example: 100×50
            // available, five 40×20 children and a 40×20 wrapper. Four children fit, so pass one
            // tries children 0–3 plus the wrapper and four fit; pass two tries 0–2 plus the
            // wrapper, all four fit, and the loop ends.
            while (recalculate)
            {
                items.Remove(_OverflowControl);
                items = items.Take(visibleItemsCount - 1).ToList();
                items.Add(_OverflowControl);
                Calculate(availableSize, items, out newSize, out visibleItemsCount);
                recalculate = visibleItemsCount > 0 && visibleItemsCount < items.Count;
            }

            if (overflowNeeded && visibleItemsCount > 0)
            {
                // At index visibleItemsCount - 1 the wrapper becomes the last child
                // ArrangeOverride shows; in the example the children become 0, 1, 2, wrapper, 3,
                // 4. When nothing fits, it is not inserted.
                InternalChildren.Insert(visibleItemsCount - 1, _OverflowControl);
            }

            SetVisibleItemsCount(visibleItemsCount);

            return newSize;
        }

        /// <summary>
        /// Counts how many leading items fit in rows within availableSize, from their DesiredSize,
        /// and reports the size the rows take. The count is the index where the loop stops, so the
        /// stopping item and all after it are excluded.
        /// </summary>
        private static void Calculate(Size availableSize, IList<UIElement> items, out Size newSize, out int visibleItemsCount)
        {
            var internalChildren = items;
            var index = 0;
            var lineSize = new Size(0.0, 0.0);
            newSize = new Size(0.0, 0.0);

            for (var count = internalChildren.Count; index < count; index++)
            {
                var element = internalChildren[index];
                
                if (element != null)
                {
                    var sz = new Size(element.DesiredSize.Width, element.DesiredSize.Height);
                    
                    if ((lineSize.Width + sz.Width) > availableSize.Width)
                    {
                        newSize.Width = Math.Max(lineSize.Width, newSize.Width);
                        
                        // Opening a new line stops the count once the finished lines, the current
                        // line and this item together reach the available height. With 100×50
                        // available and 40×20 items, the fifth item gives 20 + 20 + 20 = 60 ≥ 50
                        // and stops at index 4, with a result of 80×40.
                        if ((newSize.Height + lineSize.Height + sz.Height) >= availableSize.Height)
                        {
                            break;
                        }

                        newSize.Height += lineSize.Height;
                        lineSize = sz;
                        
                        // An item wider than the whole row gets a line of its own, counted at once
                        // against the height.
                        if (sz.Width > availableSize.Width)
                        {
                            newSize.Width = Math.Max(sz.Width, newSize.Width);
                            
                            if ((newSize.Height + sz.Height) >= availableSize.Height)
                            {
                                break;
                            }

                            newSize.Height += sz.Height;
                            // After an oversized item a fresh empty line is started.
                            lineSize = new Size(0.0, 0.0);
                        }

                        
                    }
                    else
                    {
                        lineSize.Width += sz.Width;
                        var maxHeight = Math.Max(sz.Height, lineSize.Height);
                        // An item that fits beside the line can still make the line taller than
                        // the height left, which stops the count; here a line that exactly fills
                        // the remaining height is accepted, while the new-line checks above stop
                        // on an exact fit.
                        if ((newSize.Height + maxHeight) > availableSize.Height)
                        {
                            break;
                        }

                        lineSize.Height = maxHeight;
                    }
                    

                }
            }

            // The line still open when the loop ends is folded into the result, whether the loop
            // ran out of items or stopped early.
            newSize.Width = Math.Max(lineSize.Width, newSize.Width);
            newSize.Height += lineSize.Height;
            visibleItemsCount = index;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Sets visible items count.
        /// </summary>
        /// <param name="value">The value.</param>
        protected void SetVisibleItemsCount(int value)
        {
            // The lock is released only for this write, so the coercion lets the new value
            // through; it is set again at once, so other writes keep the old value.
            _VisibleItemsCountLocked = false;
            SetValue(VisibleItemsCountProperty, value);
            _VisibleItemsCountLocked = true;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Places children from start to end - 1 side by side from x = 0 at the given top offset.
        /// Each one gets its desired width and a slot as tall as the whole line.
        /// </summary>
        private void ArrangeLine(double height, double lineHeight, int start, int end)
        {
            var x = 0.0;
            var children = InternalChildren;
            
            for (var i = start; i < end; i++)
            {
                var uiElement = children[i];
                if (uiElement != null)
                {
                    var desiredSize = uiElement.DesiredSize;
                    var width = desiredSize.Width;
                    uiElement.Arrange(new Rect(x, height, width, lineHeight));
                    x += width;
                }
            }
        }
        #endregion
    }
}
