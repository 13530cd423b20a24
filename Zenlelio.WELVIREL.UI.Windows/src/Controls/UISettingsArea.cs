/*
 * Lays out settings items in a single column whose width depends on the surrounding ScrollViewer's
 * viewport. Initialize swaps the items container's panel for the private UISettingsAreaPanel and
 * binds its viewport, half and full widths. The panel's measure pass checks that the first item
 * has a header, measures every child and runs Calculate; the arrange pass runs Calculate again and
 * places each child in the rectangle it returns. In full-width mode, a header item and the
 * header-less item after it share one row as left and right halves. Dynamic items instead stretch
 * to the panel width and can hide themselves by width.
 */
#region +--- Using-Directives ---+

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// The UISettingsArea control class.
    /// </summary>
    /// <seealso cref="Zenlelio.WELVIREL.UI.Windows.Controls.UIItemsSourceControl{IEnumerable{IUINotification}}" />
    /// <seealso cref="Zenlelio.WELVIREL.UI.Windows.Controls.UIItemsSourceControl" />
    /// <seealso cref="Zenlelio.WELVIREL.UI.Windows.Controls.UIBaseControl" />
    public sealed class UISettingsArea : UIItemsSourceControl<IEnumerable<IUINotification>>
    {
        #region +--- Constructors ---+

        /// <summary>
        /// Initializes static members of the <see cref="UISettingsArea"/> class.
        /// </summary>
        static UISettingsArea()
        {
            // Points the default style key at this type, so the theme style for UISettingsArea
            // applies and not the base control's style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UISettingsArea), new FrameworkPropertyMetadata(typeof(UISettingsArea)));
        }

        #endregion

        #region +--- Methods ---+

        /// <summary>
        /// Called on initalization of control.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // When no items container is found, the control keeps whatever panel it already has
            // and no layout rules from this class apply.
            var childItemsControl = GetItemsContainer();

            if (childItemsControl != null)
            {
                // The panel is replaced only when the current ItemsPanel does not already create a
                // UISettingsAreaPanel, so a template that already supplies this panel is left as
                // it is.
                if (childItemsControl.ItemsPanel?.VisualTree?.Type != typeof(UISettingsAreaPanel))
                {
                    // Creates a factory to initilize the and constructs the UISettingsAreaPanel control.
                    var settingsAreaPanelFEF = new FrameworkElementFactory(typeof(UISettingsAreaPanel));

                    // Available size is the viewport width of the surrounding ScrollViewer.
                    settingsAreaPanelFEF.SetBinding(UISettingsAreaPanel.ItemsAvailableSizeProperty, new Binding()
                                                                                                    {
                                                                                                        Path = new PropertyPath(ScrollViewer.ViewportWidthProperty),
                                                                                                        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                                                                                                                         {
                                                                                                                             AncestorType = typeof(ScrollViewer)
                                                                                                                         }
                                                                                                    });

                    // Width of an item of half size.
                    settingsAreaPanelFEF.SetBinding(UISettingsAreaPanel.ItemsHalfSizeProperty,
                                                    new UISpacing(Spacing.PanelHalfWidth) { IsLayerStateAsLeft = true });

                    // Width of an item of full size.
                    settingsAreaPanelFEF.SetBinding(UISettingsAreaPanel.ItemsFullSizeProperty,
                                                    new UISpacing(Spacing.PanelFullWidth) { IsLayerStateAsLeft = true });

                    // The factory becomes an ItemsPanelTemplate, so the items control builds a
                    // fresh UISettingsAreaPanel with these three bindings each time it generates
                    // its panel.
                    childItemsControl.ItemsPanel = new ItemsPanelTemplate(settingsAreaPanelFEF);
                }
            }
        }

        #endregion

        #region +--- Internal-Types ---+

        /// <summary>
        /// The spacing.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public enum Spacing
        {
            /// <summary>
            /// Width when one item of the raster.
            /// </summary>
            PanelHalfWidth,

            /// <summary>
            /// Width when two item of the raster.
            /// </summary>
            PanelFullWidth,

            /// <summary>
            /// Default padding for full size of stacked items themselves.
            /// </summary>
            Padding
        }

        #endregion

        #region +--- Nested-Classes ---+

        /// <summary>
        /// The Exception thrown when the first item does not have its Header defined.
        /// </summary>
        /// <seealso cref="System.Exception" />
        [Serializable]
        public class MissingFirstItemHeaderException : Exception
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="MissingFirstItemHeaderException"/> class.
            /// </summary>
            public MissingFirstItemHeaderException()
                : base("First item of UISettingsArea should have defined Header!")
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MissingFirstItemHeaderException"/> class.
            /// </summary>
            /// <param name="message">The message.</param>
            public MissingFirstItemHeaderException(string message)
                : base(message)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MissingFirstItemHeaderException"/> class.
            /// </summary>
            /// <param name="message">The message.</param>
            /// <param name="inner">The inner.</param>
            public MissingFirstItemHeaderException(string message, Exception inner)
                : base(message, inner)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MissingFirstItemHeaderException"/> class.
            /// </summary>
            /// <param name="info">The info.</param>
            /// <param name="context">The context.</param>
            protected MissingFirstItemHeaderException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }
        }

        /// <summary>
        /// The UISettingsAreaPanel control class.
        /// A specific panel for UISettingsAreaPanel.
        /// </summary>
        /// <seealso cref="System.Windows.Controls.Panel" />
        private class UISettingsAreaPanel : Panel
        {
            #region +--- Public-Properties ---+

            /// <summary>
            /// The UISettingsAreaPanel available sizeof the attached UISettingsAreaPanel control.
            /// </summary>
            public double ItemsAvailableSize
            {
                // The property is registered with AffectsMeasure, so each change of the bound
                // viewport width triggers a new measure and layout can switch between half and
                // full mode while the ScrollViewer resizes.
                get => (double)GetValue(ItemsAvailableSizeProperty);
                set => SetValue(ItemsAvailableSizeProperty, value);
            }

            /// <summary>
            /// The UISettingsAreaPanel's size of an item in its half state.
            /// </summary>
            public double ItemsHalfSize
            {
                // Calculate uses this as the column width in half mode and as the width of a left
                // or right half in full mode. It defaults to 360 until the binding supplies a
                // value.
                get => (double)GetValue(ItemsHalfSizeProperty);
                set => SetValue(ItemsHalfSizeProperty, value);
            }

            /// <summary>
            /// The UISettingsAreaPanel's size of an item in its full state.
            /// </summary>
            public double ItemsFullSize
            {
                // Calculate uses this as the width of a whole row. It defaults to 728, and a
                // viewport narrower than this value switches the panel into half mode.
                get => (double)GetValue(ItemsFullSizeProperty);
                set => SetValue(ItemsFullSizeProperty, value);
            }

            #endregion

            #region +--- Properties ---+

            /// <summary>
            /// The dependency property object definition of the UISettingsAreaPanel's ItemsAvailableSize property.
            /// </summary>
            public static readonly DependencyProperty ItemsAvailableSizeProperty =
                DependencyProperty.RegisterAttached("ItemsAvailableSize",
                                                    typeof(double),
                                                    typeof(UISettingsAreaPanel),
                                                    new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsMeasure));

            /// <summary>
            /// The dependency property object definition of the UISettingsAreaPanel's ItemsHalfSize property.
            /// </summary>
            public static readonly DependencyProperty ItemsHalfSizeProperty =
                DependencyProperty.RegisterAttached("ItemsHalfSize",
                                                    typeof(double),
                                                    typeof(UISettingsAreaPanel),
                                                    new FrameworkPropertyMetadata(360d, FrameworkPropertyMetadataOptions.AffectsMeasure));


            /// <summary>
            /// The dependency property object definition of the UISettingsAreaPanel's ItemsFullSize property.
            /// </summary>
            public static readonly DependencyProperty ItemsFullSizeProperty =
                DependencyProperty.RegisterAttached("ItemsFullSize",
                                                    typeof(double),
                                                    typeof(UISettingsAreaPanel),
                                                    new FrameworkPropertyMetadata(728d, FrameworkPropertyMetadataOptions.AffectsMeasure));

            /// <summary>
            /// The zero rect.
            /// </summary>
            private static readonly Rect _ZeroRect = new Rect(new Point(0, 0), new Size(0, 0));

            #endregion

            #region +--- Methods ---+

            /// <summary>
            /// Measures the content of the UISettingsAreaPanel before actually painting it.
            /// </summary>
            /// <param name="availableSize">Represents the size of the Panel.</param>
            /// <returns>This method returns the calculated size of the panel.</returns>
            protected override Size MeasureOverride(Size availableSize)
            {
                // This is a list snapshot without null entries, and Measure and Arrange both index
                // into it in the same order.
                var items = GetInternalChildren();

                // first item in collection is Header item
                var firstItem = items.OfType<UISettingsAreaItem>().FirstOrDefault();

                // The check applies to the first UISettingsAreaItem, which need not be the first
                // child. A Header that is still null but has a binding is accepted, because the
                // binding may not have produced a value yet.
                if (firstItem != null &&
                   firstItem.Header == null &&
                   BindingOperations.GetBindingExpressionBase(firstItem, UISettingsAreaItem.HeaderProperty) == null)
                {
                    throw new UISettingsArea.MissingFirstItemHeaderException();
                }

                foreach (var element in items)
                {
                    // Every child gets the whole available size, because Calculate reads each
                    // DesiredSize to choose row heights and to skip empty items.
                    element.Measure(availableSize);
                }

                // Measure only needs the total size, so the computed rectangles are discarded
                // here.
                return Calculate(availableSize, items, out _);
            }

            /// <summary>
            /// Arranges the content of the panel within its children.
            /// </summary>
            /// <param name="finalSize">Represents what should be calculated with respect to the available size.</param>
            /// <returns>This method returns the arranged size of the panel.</returns>
            protected override Size ArrangeOverride(Size finalSize)
            {
                var items = GetInternalChildren();

                // The layout is computed again with the final size rather than cached from
                // measure, because the final size can differ and dynamic items take their width
                // from it.
                var result = Calculate(finalSize, items, out var assignedAreas);

                for (var i = 0; i < items.Count; i++)
                {
                    // assignedAreas has one entry per item at the same index, and skipped items
                    // receive a zero rectangle, so every child is arranged.
                    items[i].Arrange(assignedAreas[i]);
                }

                return result;
            }

            private Size Calculate(Size givenSize, IList<FrameworkElement> items, out IList<Rect> assignedAreas)
            {
                // Every branch of the loop below writes assignedAreas[i], so no slot stays at its
                // default value.
                assignedAreas = new Rect[items.Count];

                var itemsWidth = ItemsAvailableSize;
                var halfWidth = ItemsHalfSize;
                var fullWidth = ItemsFullSize;
                // Half mode applies when the viewport width is finite and smaller than the full
                // width. For example, a viewport of 600 with a full width of 728 gives half mode
                // and width 360, while an infinite viewport gives full mode. Before its binding
                // resolves, ItemsAvailableSize is 0, which also means half mode.
                var halfSizeMode = !double.IsInfinity(itemsWidth) && DoubleFloatHelpers.Compare(itemsWidth, fullWidth) < 0;
                // width is the fallback panel width when the given width is unbounded, and dynamic
                // items overwrite it with the given width.
                var width = halfSizeMode ? halfWidth : fullWidth;

                double itemTop = 0;
                // headerItem holds the index of a left-half item that is still waiting for a
                // right-half partner, and -1 means none is waiting.
                var headerItem = -1;
                var hasFixedItem = false;
                var hasDynamicItem = false;

                for (var i = 0; i < items.Count; i++)
                {
                    // Children that are not UISettingsAreaItem, or that measured to zero width or
                    // height (for example collapsed ones), take no space. They also skip the mode
                    // bookkeeping below, so they never trigger the mixed-mode exception.
                    if (!(items[i] is UISettingsAreaItem uiSettingsAreaItem) ||
                        DoubleFloatHelpers.Compare(uiSettingsAreaItem.DesiredSize.Width, 0) <= 0 ||
                        DoubleFloatHelpers.Compare(uiSettingsAreaItem.DesiredSize.Height, 0) <= 0)
                    {
                        assignedAreas[i] = _ZeroRect;
                        continue;
                    }

                    // Rectangles start at minus the left margin and are widened by it, so after
                    // the item applies its own margin inside the rectangle, its content begins at
                    // the panel's left edge.
                    var itemMarginLeft = uiSettingsAreaItem.Margin.Left;


                    if (uiSettingsAreaItem.Mode == EUISettingsAreaItemMode.Dynamic)
                    {
                        hasDynamicItem = true;

                        // A finite given width replaces the half or full width, so dynamic items
                        // always span the whole panel, and this value is also what the method
                        // returns as width.
                        width = double.IsInfinity(givenSize.Width) || double.IsNaN(givenSize.Width) ? 
                                width : givenSize.Width;

                        // An item is hidden when the width is at or below MinVisibilityWidth or
                        // above MaxVisibilityWidth, and NaN disables either test. For example,
                        // with MinVisibilityWidth 481 and width 400, 400 <= 481 holds and the item
                        // gets width 0.
                        var newWidth = !double.IsNaN(uiSettingsAreaItem.MinVisibilityWidth) && width <= uiSettingsAreaItem.MinVisibilityWidth ||
                                       !double.IsNaN(uiSettingsAreaItem.MaxVisibilityWidth) && width > uiSettingsAreaItem.MaxVisibilityWidth ?
                            0 : width + itemMarginLeft;
                        var newHeight = newWidth == 0 ? 0 : uiSettingsAreaItem.DesiredSize.Height;
                        // A hidden item gets zero height, so itemTop does not advance. It is also
                        // shifted left by its full desired width plus margin, which places it
                        // outside the visible area.
                        var left = newWidth == 0 ? -uiSettingsAreaItem.DesiredSize.Width - itemMarginLeft : -itemMarginLeft;
                        assignedAreas[i] = new Rect(left, itemTop, newWidth, newHeight);

                        itemTop += newHeight;
                    }
                    else if (halfSizeMode)
                    {
                        // In half mode every non-dynamic item is stacked at half width whatever
                        // its Mode or Header, so no left and right pairing happens.
                        assignedAreas[i] = new Rect(-itemMarginLeft,
                                                    itemTop,
                                                    halfWidth + itemMarginLeft,
                                                    uiSettingsAreaItem.DesiredSize.Height);

                        itemTop += uiSettingsAreaItem.DesiredSize.Height;
                    }
                    else if (uiSettingsAreaItem.Mode == EUISettingsAreaItemMode.Full)
                    {
                        // A Full item takes a whole row of its own.
                        assignedAreas[i] = new Rect(-itemMarginLeft,
                                                    itemTop,
                                                    fullWidth + itemMarginLeft,
                                                    uiSettingsAreaItem.DesiredSize.Height);

                        itemTop += uiSettingsAreaItem.DesiredSize.Height;

                        if (headerItem != -1)
                        {
                            // A pending left-half item can no longer get a partner, so it is
                            // widened from half to full width. For example, with widths 360 and
                            // 728 and margin m, (360+m) - 360 + 728 gives 728+m.
                            assignedAreas[headerItem] = new Rect(assignedAreas[headerItem].X,
                                                                 assignedAreas[headerItem].Y,
                                                                 assignedAreas[headerItem].Width - halfWidth+fullWidth,
                                                                 assignedAreas[headerItem].Height);

                            headerItem = -1;
                        }
                    }
                    else if (uiSettingsAreaItem.Header != null)
                    {
                        // A header item starts a new row in the left half. As the last item no
                        // partner can follow it, so it takes the full width instead.
                        assignedAreas[i] = new Rect(-itemMarginLeft,
                                                    itemTop,
                                                    (i == items.Count - 1 ? fullWidth : halfWidth)+itemMarginLeft,
                                                    uiSettingsAreaItem.DesiredSize.Height);

                        itemTop += uiSettingsAreaItem.DesiredSize.Height;

                        if (headerItem != -1)
                        {
                            // A new header ends the previous pending item's chance of a partner,
                            // so that item is widened to full width in the same way as before a
                            // Full item.
                            assignedAreas[headerItem] = new Rect(assignedAreas[headerItem].X,
                                                                 assignedAreas[headerItem].Y,
                                                                 assignedAreas[headerItem].Width - halfWidth+fullWidth,
                                                                 assignedAreas[headerItem].Height);
                        }

                        // This item now waits for a possible header-less partner on its right.
                        headerItem = i;
                    }
                    else if (headerItem == -1) // there is no item before with header
                    {
                        // A header-less item with no pending item before it is laid out like a
                        // header item and becomes the pending left half itself.
                        assignedAreas[i] = new Rect(-itemMarginLeft,
                                                    itemTop,
                                                    (i == items.Count - 1 ? fullWidth : halfWidth)+itemMarginLeft,
                                                    uiSettingsAreaItem.DesiredSize.Height);
                        itemTop += uiSettingsAreaItem.DesiredSize.Height;
                        headerItem = i;
                    }
                    else // One previous item has header
                    {
                        // The current item becomes the right half beside the pending item, aligned
                        // below that item's header text.
                        double headerHeight = 0;
                        if (items[headerItem] is UISettingsAreaItem previousItem && previousItem.Header != null)
                        {
                            // Looks for the first visual child named PART_Header inside the
                            // pending item. It is only consulted when that item has a Header, and
                            // otherwise the header height stays 0.
                            var header = previousItem.FindVisualChildren<FrameworkElement>()
                                                     .FirstOrDefault(tb => "PART_Header".Equals(tb.Name,
                                                                                                StringComparison
                                                                                                   .InvariantCulture));

                            headerHeight = header != null ? header.DesiredSize.Height : 0;
                        }

                        // usedHeight is the part of the left half below its header. For example,
                        // with height 120 and header 30, usedHeight is 90. A partner with desired
                        // height 100 makes the left item 130 high and moves itemTop down by 10,
                        // while a partner of 70 is stretched to 90.
                        var usedHeight = assignedAreas[headerItem].Height - headerHeight;
                        var newHeight = uiSettingsAreaItem.DesiredSize.Height;

                        if (DoubleFloatHelpers.Compare(usedHeight, newHeight) < 0)
                        {
                            assignedAreas[headerItem] = new Rect(assignedAreas[headerItem].X,
                                                            assignedAreas[headerItem].Y,
                                                            assignedAreas[headerItem].Width,
                                                            newHeight+headerHeight);
                            itemTop += newHeight - usedHeight;
                        }
                        else
                        {
                            // set current item new height to used height (match header's height).
                            newHeight = usedHeight;
                        }

                        // The right half starts at x = halfWidth and is not shifted by its margin
                        // as the left column is. It sits level with the left half's body below the
                        // header.
                        assignedAreas[i] = new Rect(halfWidth,
                                                    assignedAreas[headerItem].Y+headerHeight,
                                                    halfWidth + itemMarginLeft,
                                                    newHeight);

                        // The pair is complete, so the next item starts a new row.
                        headerItem = -1;
                    }

                    if (uiSettingsAreaItem.Mode != EUISettingsAreaItemMode.Dynamic)
                    {
                        hasFixedItem = true;
                    }
                    else
                    {
                        hasDynamicItem = true;
                    }
                }

                // The check runs after the whole loop, so the exception is raised during measure
                // as soon as visible Dynamic items and visible items of any other mode are present
                // together.
                if (hasDynamicItem & hasFixedItem)
                {
                    throw new InvalidOperationException(
                        $"The {nameof(UISettingsArea)} does not support mixing {EUISettingsAreaItemMode.Dynamic} area item mode with any other mode. " +
                        $"All {nameof(UISettingsAreaItem)} items must be in {EUISettingsAreaItemMode.Dynamic} mode.");
                }


                // An unbounded width falls back to the half, full or dynamic width, and an
                // unbounded height uses the stacked height itemTop. A finite given size is
                // returned unchanged.
                return new Size(double.IsInfinity(givenSize.Width) || double.IsNaN(givenSize.Width) ? width : givenSize.Width,
                                double.IsInfinity(givenSize.Height) || double.IsNaN(givenSize.Height) ? itemTop : givenSize.Height);
            }

            private IList<FrameworkElement> GetInternalChildren()
            {
                // The Cast requires every child to be a FrameworkElement, and null entries are
                // dropped before Measure and Arrange index into the list.
                return InternalChildren.Cast<FrameworkElement>().Where(element => element != null).ToList();
            }

            #endregion
        }

        #endregion
    }
}
