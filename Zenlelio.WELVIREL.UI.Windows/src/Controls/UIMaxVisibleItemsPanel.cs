/*
 * Stack panel that limits how much room it asks for along its orientation, so that at most
 * MaxVisibleItems items of extent ItemSize are shown at once. MeasureOverride shrinks the incoming
 * constraint along the stacking axis through MeasureHelper, then lets the ordinary StackPanel
 * measurement run with that reduced size. The cross axis is passed through unchanged, and the
 * reduced extent is a whole number of ItemSize steps.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// This class is a stack panel that can contain a max number of items as specified by the
    /// MaxVisibleItems attribute. Any items beyond that limit will not be rendered.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("This class is no longer supported. (Functionality will be removed with version 15.0)")]
    public class UIMaxVisibleItemsPanel : StackPanel
    {
        #region Fields        
        /// <summary>
        /// Backing store for ItemSize; only the component along Orientation is read (Height when
        /// vertical, Width when horizontal), as the extent of one item.
        /// </summary>
        public static readonly DependencyProperty ItemSizeProperty =
            DependencyProperty.Register("ItemSize", typeof(Size), typeof(UIMaxVisibleItemsPanel),
                new PropertyMetadata(Size.Empty));

        /// <summary> Backing store for the MaxVisibleItems dependency property.</summary>
        public static readonly DependencyProperty MaxVisibleItemsProperty =
            DependencyProperty.Register("MaxVisibleItems", typeof(int), typeof(UIMaxVisibleItemsPanel), new PropertyMetadata(int.MaxValue));
        #endregion

        #region Methods
        /// <inheritdoc />
        protected override Size MeasureOverride(Size constraint)
        {
            // The constraint is reduced before the base measurement, so the children are measured
            // against the capped extent rather than the full space.
            var newSize = MeasureHelper.CalculateConstraintForMaxVisibleItems(constraint, this);
            return base.MeasureOverride(newSize);
        }       
        #endregion

        #region Properties
        /// <summary>
        /// The maximum number of visible items that will be rendered in the panel.
        /// </summary>
        public int MaxVisibleItems
        {
            get => (int) GetValue(MaxVisibleItemsProperty);

            set => SetValue(MaxVisibleItemsProperty, value);
        }

        /// <summary>
        /// The size of a single item with respect to the orientation.
        /// </summary>
        public Size ItemSize
        {
            get => (Size) GetValue(ItemSizeProperty);

            set => SetValue(ItemSizeProperty, value);
        }
        #endregion

        #region Helper classes
        internal static class MeasureHelper
        {
            /// <summary>
            /// Replaces only the constraint component along Orientation; the other component is
            /// returned as given.
            /// </summary>
            public static Size CalculateConstraintForMaxVisibleItems(Size constraint, UIMaxVisibleItemsPanel panel)
            {
                var width = constraint.Width;
                var height = constraint.Height;

                if (panel.Orientation == Orientation.Vertical)
                {
                    height = CalculateDesiredWidthOrHeight(constraint.Height, panel.ItemSize.Height, panel);
                }
                else
                {
                    width = CalculateDesiredWidthOrHeight(constraint.Width, panel.ItemSize.Width, panel);
                }
                
                return new Size(width, height);
            }

            private static double CalculateDesiredWidthOrHeight(double constraintWidthOrHeight, double itemWidthOrHeight, UIMaxVisibleItemsPanel panel)
            {
                // An infinite constraint becomes double.MaxValue so the division below gives a
                // finite item count; NaN becomes 0, which caps the count at zero.
                var constraint = double.IsPositiveInfinity(constraintWidthOrHeight)
                        ? double.MaxValue
                        : constraintWidthOrHeight;
                
                constraint = double.IsNaN(constraint) ? 0 : constraint;

                // Items the panel may show: the smaller of MaxVisibleItems and how many whole
                // items fit, truncated by the int cast and never negative. For example, a height
                // of 250 with items 40 high and MaxVisibleItems 5 gives min(5, 6.25) = 5.
                var maxVisibleItems = Math.Max(0, (int)Math.Min(panel.MaxVisibleItems, constraint / itemWidthOrHeight));
                
                var visibleChildrenCount = Math.Min(panel.Children.Count, maxVisibleItems);

                // With fewer children than that cap there is nothing to shrink, so the full,
                // possibly substituted, constraint is returned; with 3 children in the example
                // above, 3 < 5 and 250 comes back.
                if (visibleChildrenCount < maxVisibleItems)
                {
                    return constraint;
                }
                
                // Otherwise the extent is just enough for the capped count: 10 children in the
                // example give min(10, 5) = 5, and 5 × 40 = 200.
                var desiredWidthOrHeight = visibleChildrenCount == 0 ? 0 : visibleChildrenCount * itemWidthOrHeight;
                return desiredWidthOrHeight;
            }
        }        
        #endregion
    }
}
