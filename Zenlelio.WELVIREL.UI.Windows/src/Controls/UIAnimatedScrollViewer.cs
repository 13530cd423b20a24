/*
 * Scrolls to a requested offset smoothly instead of jumping, and limits the control's measured
 * size to a number of fixed-size items. A scroll request sets the target of one DoubleAnimation
 * held in a storyboard. The animation drives a private dependency property whose change callback
 * calls the base ScrollToHorizontalOffset or ScrollToVerticalOffset, so each animation frame moves
 * the view. Orientation decides which of the two private properties the animation targets, and
 * property callbacks copy the duration and easing onto that same animation object. During measure,
 * a nested helper narrows the constraint along the orientation axis so it fits at most
 * MaxVisibleItems items of ItemSize.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    class UIAnimatedScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Controllable storyboard reused for every animated scroll. It holds only
        /// _OffsetAnimation, which the methods and callbacks below retarget and reconfigure in
        /// place.
        /// </summary>
        private readonly Storyboard _Storyboard;
        private readonly DoubleAnimation _OffsetAnimation;

        public static readonly DependencyProperty ItemSizeProperty;
        public static readonly DependencyProperty MaxVisibleItemsProperty;
        public static readonly DependencyProperty OrientationProperty;
        public static readonly DependencyProperty AnimationDurationProperty;
        public static readonly DependencyProperty AnimationEasingFunctionProperty;
        public static readonly DependencyProperty IsScrollingAnimatedProperty;
        /// <summary>
        /// Private offset properties that the animation writes to. Their change callbacks,
        /// registered in the static constructor, forward each new value to the base ScrollViewer.
        /// </summary>
        private static readonly DependencyProperty AnimatedHorizontalOffsetProperty;
        private static readonly DependencyProperty AnimatedVerticalOffsetProperty;

        public Size ItemSize
        {
            get => (Size) GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        public int MaxVisibleItems
        {
            get => (int) GetValue(MaxVisibleItemsProperty);
            set => SetValue(MaxVisibleItemsProperty, value);
        }
        
        public Orientation Orientation 
        { 
            get => (Orientation) GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public TimeSpan AnimationDuration
        {
            get => (TimeSpan) GetValue(AnimationDurationProperty);
            set => SetValue(AnimationDurationProperty, value);
        }

        public IEasingFunction AnimationEasingFunction
        {
            get => (IEasingFunction) GetValue(AnimationEasingFunctionProperty);
            set => SetValue(AnimationEasingFunctionProperty, value);
        }

        public bool IsScrollingAnimated
        {
            get => (bool) GetValue(IsScrollingAnimatedProperty);
            set => SetValue(IsScrollingAnimatedProperty, value);
        }

        private double AnimatedHorizontalOffset
        {
            get => (double)GetValue(AnimatedHorizontalOffsetProperty);
            set => SetValue(AnimatedHorizontalOffsetProperty, value);
        }
        
        private double AnimatedVerticalOffset
        {
            get => (double)GetValue(AnimatedVerticalOffsetProperty);
            set => SetValue(AnimatedVerticalOffsetProperty, value);
        }

        public UIAnimatedScrollViewer()
        {
            // Change callbacks fire only when a value changes, so the animation starts from the
            // registered defaults here. Later changes to AnimationDuration,
            // AnimationEasingFunction and Orientation reach it through their callbacks.
            _OffsetAnimation = new DoubleAnimation
            {
                Duration = (TimeSpan) AnimationDurationProperty.DefaultMetadata.DefaultValue,
                EasingFunction =  (IEasingFunction) AnimationEasingFunctionProperty.DefaultMetadata.DefaultValue,
            };
            _Storyboard = new Storyboard {Children = {_OffsetAnimation}};
            
            Storyboard.SetTarget(_OffsetAnimation, this);
            Storyboard.SetTargetProperty(_OffsetAnimation,
                new PropertyPath((Orientation) OrientationProperty.DefaultMetadata.DefaultValue == Orientation.Horizontal
                    ? AnimatedHorizontalOffsetProperty
                    : AnimatedVerticalOffsetProperty));
        }

        /// <summary>
        /// When IsScrollingAnimated is true, glides from the current position to targetOffset,
        /// restarting any scroll still in progress. Otherwise it jumps straight there.
        /// </summary>
        public void ScrollToHorizontalOffsetWithAnimation(double targetOffset)
        {
            if (IsScrollingAnimated)
            {
                // Holding comes before Stop because Stop removes the animated value and would snap
                // the view back to the old base value. Begin with true makes the storyboard
                // controllable, which Stop(this) needs on the next call.
                HoldAnimatedOffsets();
                _Storyboard.Stop(this);
                _OffsetAnimation.To = targetOffset;
                _Storyboard.Begin(this, true);
            }
            else
            {
                // Setting the base value fires the property callback, which scrolls at once.
                AnimatedHorizontalOffset = targetOffset;
            }
        }
        
        public void ScrollToVerticalOffsetWithAnimation(double targetOffset)
        {
            if (IsScrollingAnimated)
            {
                HoldAnimatedOffsets();
                _Storyboard.Stop(this);
                _OffsetAnimation.To = targetOffset;
                _Storyboard.Begin(this, true);
            }
            else
            {
                // Same immediate path as the horizontal method, through the vertical offset
                // property.
                AnimatedVerticalOffset = targetOffset;
            }
        }

        /// <summary>
        /// Copies the current animated values into the base values, so stopping the storyboard
        /// keeps the view where it is.
        /// </summary>
        private void HoldAnimatedOffsets()
        {
            AnimatedHorizontalOffset = AnimatedHorizontalOffset;
            AnimatedVerticalOffset = AnimatedVerticalOffset;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Every key press is marked handled at the tunnelling stage and base is not called, so
            // the keyboard can neither scroll this viewer nor reach its content.
            e.Handled = true;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The narrowed size is what the base ScrollViewer and its content are measured
            // against.
            Size measureConstraint = MeasureHelper.CalculateConstraintForMaxVisibleItems(constraint, this);
            return base.MeasureOverride(measureConstraint);
        }
        
        /// <summary>
        /// Runs before any instance constructor, so the instance constructor can read the default
        /// metadata registered here.
        /// </summary>
        static UIAnimatedScrollViewer()
        {
            // An empty ItemSize by default turns the item-count limit off. Both this property and
            // MaxVisibleItems trigger a new measure when changed.
            ItemSizeProperty = DependencyProperty.Register("ItemSize", typeof(Size), typeof(UIAnimatedScrollViewer),
                new FrameworkPropertyMetadata(Size.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure));
            
            MaxVisibleItemsProperty = DependencyProperty.Register("MaxVisibleItems", typeof(int), typeof(UIAnimatedScrollViewer),
                new FrameworkPropertyMetadata(int.MaxValue, FrameworkPropertyMetadataOptions.AffectsMeasure));

            // Retargets the shared animation so the scroll methods drive the offset for the new
            // axis.
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(UIAnimatedScrollViewer),
                new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsRender,
                    (o, args) =>
                    {
                        var scrollViewer = (UIAnimatedScrollViewer) o;
                        if ((Orientation) args.NewValue == Orientation.Horizontal)
                        {
                            Storyboard.SetTargetProperty(scrollViewer._OffsetAnimation,
                                new PropertyPath(AnimatedHorizontalOffsetProperty));
                        }
                        else
                        {
                            Storyboard.SetTargetProperty(scrollViewer._OffsetAnimation,
                                new PropertyPath(AnimatedVerticalOffsetProperty));
                        }
                    }));
            
            // Default duration is 500 ms with a quartic ease-out. Each callback copies the new
            // value straight onto _OffsetAnimation.
            AnimationDurationProperty = DependencyProperty.Register("AnimationDuration", typeof(TimeSpan), typeof(UIAnimatedScrollViewer),
                new PropertyMetadata(TimeSpan.FromMilliseconds(500),
                    (o, args) => ((UIAnimatedScrollViewer) o)._OffsetAnimation.Duration = (TimeSpan) args.NewValue));
            
            AnimationEasingFunctionProperty = DependencyProperty.Register("AnimationEasingFunction", typeof(IEasingFunction), typeof(UIAnimatedScrollViewer),
                new PropertyMetadata(new QuarticEase { EasingMode = EasingMode.EaseOut },
                    (o, args) => ((UIAnimatedScrollViewer) o)._OffsetAnimation.EasingFunction = (IEasingFunction) args.NewValue));
            
            // Switching on restarts the storyboard toward its last To value. Switching off stops
            // it where it is, holding the current offsets first.
            IsScrollingAnimatedProperty = DependencyProperty.Register("IsScrollingAnimated", typeof(bool), typeof(UIAnimatedScrollViewer),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure, (o, args) =>
                {
                    var scrollViewer = (UIAnimatedScrollViewer) o;
                    if ((bool) args.NewValue)
                        scrollViewer._Storyboard.Begin(scrollViewer, true);
                    else
                    {
                        scrollViewer.HoldAnimatedOffsets();
                        scrollViewer._Storyboard.Stop(scrollViewer);
                    }
                }));

            // The callbacks end in the base ScrollToHorizontalOffset or ScrollToVerticalOffset,
            // which is how both animated and direct values move the view.
            AnimatedHorizontalOffsetProperty = DependencyProperty.Register("AnimatedHorizontalOffset", typeof(double), typeof(UIAnimatedScrollViewer),
                new PropertyMetadata(0.0, (o, args) => (o as UIAnimatedScrollViewer)?.ScrollToHorizontalOffset((double) args.NewValue)));
            
            AnimatedVerticalOffsetProperty = DependencyProperty.Register("AnimatedVerticalOffset", typeof(double), typeof(UIAnimatedScrollViewer),
                new PropertyMetadata(0.0, (o, args) => (o as UIAnimatedScrollViewer)?.ScrollToVerticalOffset((double) args.NewValue)));
        }

        public static class MeasureHelper
        {
            public static Size CalculateConstraintForMaxVisibleItems(Size constraint, UIAnimatedScrollViewer panel)
            {
                // With no ItemSize there is no item count to work from, so the constraint passes
                // through unchanged.
                if (panel.ItemSize.IsEmpty)
                    return constraint;
                double width = constraint.Width;
                double height = constraint.Height;
                if (panel.Orientation == Orientation.Vertical)
                {
                    // Item count comes from the extent of the previous layout pass, truncated. On
                    // the first pass the extent is 0, so the count is 0.
                    int itemCount = (int)(panel.ExtentHeight / panel.ItemSize.Height);
                    height = CalculateDesiredWidthOrHeight(height, panel.ItemSize.Height, panel.MaxVisibleItems, itemCount);
                }
                else
                {
                    int itemCount = (int)(panel.ExtentWidth / panel.ItemSize.Width);
                    width = CalculateDesiredWidthOrHeight(width, panel.ItemSize.Width, panel.MaxVisibleItems, itemCount);
                }

                return new Size(width, height);
            }

            /// <summary>
            /// Example: limit 350, item 40, MaxVisibleItems 5, count 10. 350/40 = 8.75, capped at
            /// 5, and min(10, 5) = 5, so the result is 200. With a count of 3, the first branch
            /// still returns min(200, 350) = 200.
            /// </summary>
            private static double CalculateDesiredWidthOrHeight(double constraintWidthOrHeight, double itemWidthOrHeight,
                int maxVisibleItems, long itemCount)
            {
                double desiredWidthOrHeight = NormalizeValue(constraintWidthOrHeight);

                int maxVisibleItemsWithinConstraint = Math.Max(0,
                    (int) Math.Min(maxVisibleItems, desiredWidthOrHeight / itemWidthOrHeight));
                long maxVisibleItemsTakingIntoAccountItemCount = Math.Min(itemCount, maxVisibleItemsWithinConstraint);

                // Fewer items than fit still reserves room for the full capped count, capped at
                // the constraint, so the size does not shrink to the content.
                if (maxVisibleItemsTakingIntoAccountItemCount < maxVisibleItemsWithinConstraint)
                    return Math.Min(maxVisibleItemsWithinConstraint * itemWidthOrHeight, desiredWidthOrHeight);

                double result = maxVisibleItemsTakingIntoAccountItemCount * itemWidthOrHeight;
                return result;
            }

            private static double NormalizeValue(double value)
            {
                var normalized = value;
                // An unbounded constraint becomes double.MaxValue so the division gives a finite
                // count, and NaN becomes 0, which leaves no room for items.
                normalized = double.IsPositiveInfinity(normalized) ? double.MaxValue : normalized;
                normalized = double.IsNaN(normalized) ? 0 : normalized;

                return normalized;
            }
        }
    }
}
