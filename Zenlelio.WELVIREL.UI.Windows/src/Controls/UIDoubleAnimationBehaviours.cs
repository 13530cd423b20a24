/*
 * Animates a double target value on a WPF element between two attached values, From and To, using
 * a DoubleAnimation. Setting either attached property passes it to
 * UIAnimationBehaviours.UpdateManager and refreshes the element's manager. If that manager is at
 * rest and the element's requested direction ends at the changed value, the value is written
 * straight to the target. The overrides decide readiness, build and fit the timeline, and pin the
 * end value on completion. CalculateAnimationMarker turns the current value into a 0–1 progress,
 * so a run that reverses midway takes only the matching share of its duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Class for handling an animation behaviour for <see cref="System.Double"/> properties.
    /// </summary>
    public sealed class UIDoubleAnimationBehaviours : UITargetAnimationBehaviours
    {
        #region Properties
        #region From

        #region Property
        /// <summary>
        /// Definition of attached property <see cref="From"/>.
        /// </summary>
        public static readonly DependencyProperty FromProperty =
            DependencyProperty
                .RegisterAttached(
                    "From",
                    typeof(Double),
                    typeof(UIDoubleAnimationBehaviours),
                    new FrameworkPropertyMetadata(
                        Double.NaN,
                        (DependencyObject o, DependencyPropertyChangedEventArgs args) =>
                        {
                            // The cast is unchecked, so an owner that is not a FrameworkElement
                            // passes null on to the calls below.
                            FrameworkElement element = o as FrameworkElement;

                            // Hands FromProperty to the shared manager bookkeeping;
                            // GetIsReadyToStart later requires FromProperty's GlobalIndex among
                            // the relevant indexes.
                            UIAnimationBehaviours.UpdateManager(element, FromProperty);

                            UIDoubleAnimationBehaviours manager = UIAnimationBehaviours.GetManager<UIDoubleAnimationBehaviours>(element);

                            // With no manager for the element there is no animation state to
                            // refresh, and the new value is only stored.
                            if (manager != null)
                            {
                                manager.Update();

                                // From is the backward end, so a resting manager whose element
                                // asks for Backward takes the new From at once instead of
                                // animating to it.
                                if (manager.ExecutionState == EUIAnimationBehavioursExecutionState.None &&
                                    GetExecutionState(element) == EUIAnimationBehavioursExecutionState.Backward)
                                {
                                    manager.TrySetTargetValue((Double)args.NewValue);
                                }
                            }
                        }));
        #endregion

        #region Handling
        /// <summary>
        /// Gets the animation's starting value.
        /// </summary>
        /// <param name="element">The element to retrieve the property's value for.</param>
        [System.ComponentModel.CategoryAttribute("UI")]
        [System.ComponentModel.DescriptionAttribute("Gets the animation's starting value.")]

        public static Double GetFrom(FrameworkElement element)
        {
            if (element is null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // The registered default is NaN, so this returns NaN until a value has been set.
            return (Double)element.GetValue(FromProperty);
        }

        /// <summary>
        /// Sets the animation's starting value.
        /// </summary>
        /// <param name="element">The element to set the property's value for.</param>
        /// <param name="value">The property's value to set.</param>
        [System.ComponentModel.CategoryAttribute("UI")]
        [System.ComponentModel.DescriptionAttribute("Sets the animation's starting value.")]

        public static void SetFrom(FrameworkElement element, Double value)
        {
            if (element is null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // The value goes through the dependency system, so the change callback on FromProperty
            // runs whenever the value actually changes.
            element.SetValue(FromProperty, value);
        }
        #endregion
        #endregion

        #region To

        #region Property
        /// <summary>
        /// Definition of attached property <see cref="To"/>.
        /// </summary>
        public static readonly DependencyProperty ToProperty =
            DependencyProperty
                .RegisterAttached(
                    "To",
                    typeof(Double),
                    typeof(UIDoubleAnimationBehaviours),
                    new FrameworkPropertyMetadata(
                        Double.NaN,
                        (DependencyObject o, DependencyPropertyChangedEventArgs args) =>
                        {
                            FrameworkElement element = o as FrameworkElement;

                            // Same flow as the From callback, mirrored for the forward end.
                            UIAnimationBehaviours.UpdateManager(element, ToProperty);

                            UIDoubleAnimationBehaviours manager = UIAnimationBehaviours.GetManager<UIDoubleAnimationBehaviours>(element);

                            if (manager != null)
                            {
                                manager.Update();

                                // Only a resting manager whose element asks for Forward jumps
                                // straight to the new To.
                                if (manager.ExecutionState == EUIAnimationBehavioursExecutionState.None &&
                                    GetExecutionState(element) == EUIAnimationBehavioursExecutionState.Forward)
                                {
                                    manager.TrySetTargetValue((Double)args.NewValue);
                                }
                            }
                        }));
        #endregion

        #region Handling
        /// <summary>
        /// Gets the animation's ending value.
        /// </summary>
        /// <param name="element">The element to retrieve the property's value for.</param>
        [System.ComponentModel.CategoryAttribute("UI")]
        [System.ComponentModel.DescriptionAttribute("Gets the animation's ending value.")]

        public static Double GetTo(FrameworkElement element)
        {
            if (element is null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (Double)element.GetValue(ToProperty);
        }

        /// <summary>
        /// Sets the animation's ending value.
        /// </summary>
        /// <param name="element">The element to set the property's value for.</param>
        /// <param name="value">The property's value to set.</param>
        [System.ComponentModel.CategoryAttribute("UI")]
        [System.ComponentModel.DescriptionAttribute("Sets the animation's ending value.")]

        public static void SetTo(FrameworkElement element, Double value)
        {
            if (element is null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(ToProperty, value);
        }
        #endregion
        #endregion
        #endregion

        #region Construction
        /// <summary>
        /// Only this assembly can construct it; the element goes to the base class and is later
        /// read back through _Element.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        internal UIDoubleAnimationBehaviours(FrameworkElement element)
            : base(element)
        {
        }
        #endregion

        #region Interface
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override bool GetIsReadyToStart()
        {
            // Ready only when both properties have been registered for the element and both hold
            // numbers; since both default to NaN, an unset end keeps the animation from starting.
            IReadOnlyCollection<Int32> relevantPropertiesGlobalIndexes = GetRelevantPropertiesGlobalIndexes();

            Boolean isReady =
                relevantPropertiesGlobalIndexes.Contains(FromProperty.GlobalIndex) && 
                relevantPropertiesGlobalIndexes.Contains(ToProperty.GlobalIndex) &&
                !Double.IsNaN(From) && 
                !Double.IsNaN(To);

            return isReady;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override AnimationTimeline CreateAnimation()
        {
            // Returned without settings; duration, easing and end points are filled in by
            // UpdateAnimation.
            DoubleAnimation animation = new DoubleAnimation();

            return animation;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void UpdateAnimation(AnimationTimeline animation)
        {
            // A timeline of any other type is left untouched.
            DoubleAnimation doubleAnimation = animation as DoubleAnimation;

            if (doubleAnimation != null)
            {
                // If the current target value cannot be read, the timeline keeps its previous
                // settings.
                if (TryGetTargetValue(out Double current))
                {
                    // Progress from From towards To: From 0, To 100 and current 25 give 0.25.
                    Double marker = CalculateAnimationMarker(current, From, To);

                    if (ExecutionState == EUIAnimationBehavioursExecutionState.Forward)
                    {
                        // Forward runs only the remaining share of the enter duration; marker 0.25
                        // with 400 ms gives 300 ms. From stays null, so the animation starts at
                        // the current value. A NaN marker (unset or equal ends) gives a
                        // zero-length run from To to To.
                        doubleAnimation.Duration = double.IsNaN(marker) ? TimeSpan.Zero : new TimeSpan((Int64)((GetEnterDuration(_Element).Ticks) * (1d - marker)));
                        doubleAnimation.EasingFunction = GetEnterEasingFunction(_Element);
                        doubleAnimation.From = double.IsNaN(marker) ? To : null;
                        doubleAnimation.To = To;
                    }
                    else
                    {
                        // Backward uses the marker share of the exit duration, because that is the
                        // distance left to From; marker 0.25 with 400 ms gives 100 ms. A NaN
                        // marker gives a zero-length run that lands on From.
                        doubleAnimation.Duration = double.IsNaN(marker) ? TimeSpan.Zero : new TimeSpan((Int64)(GetExitDuration(_Element).Ticks * marker));
                        doubleAnimation.EasingFunction = GetExitEasingFunction(_Element);
                        doubleAnimation.From = double.IsNaN(marker) ? From : null;
                        doubleAnimation.To = From;
                    }
                }
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnStoryboardCompleted(Object o, EventArgs args)
        {
            // Writes the end that was reached to the target before the base class handles
            // completion: To after a forward run, From after a backward one.
            TrySetTargetValue(ExecutionState == EUIAnimationBehavioursExecutionState.Forward
                ? To
                : From);

            base.OnStoryboardCompleted(o, args);
        }

        private static Double CalculateAnimationMarker(Double current, Double from, Double to)
        {
            // Any NaN input, such as an unset end, yields NaN, which UpdateAnimation treats as a
            // zero-length jump.
            if (Double.IsNaN(current) || Double.IsNaN(from) || Double.IsNaN(to))
            {
                return Double.NaN;
            }

            switch (DoubleFloatHelpers.Compare(to, from))
            {
                // To lies below from here, so current is clamped into [to, from] and overshoot
                // counts as the nearer end.
                case -1:
                    if (DoubleFloatHelpers.Compare(current, to) == -1)
                    {
                        current = to;
                    }

                    if (DoubleFloatHelpers.Compare(current, from) == 1)
                    {
                        current = from;
                    }

                    break;
                // To lies above from, so current is clamped into [from, to].
                case 1:
                    if (DoubleFloatHelpers.Compare(current, from) == -1)
                    {
                        current = from;
                    }

                    if (DoubleFloatHelpers.Compare(current, to) == 1)
                    {
                        current = to;
                    }

                    break;
                // Equal ends, or any other comparison result, leave no range to measure progress
                // on.
                default:
                    return Double.NaN;
            }

            // Exact hits on an end give 0 or 1 directly; otherwise the ratio is taken. With from
            // 100, to 0 and current 25: (25 − 100) / (0 − 100) = 0.75. A current of 130 is first
            // clamped to 100 and gives 0.
            return
                DoubleFloatHelpers.Compare(current, from) == 0 ? 0 :
                DoubleFloatHelpers.Compare(current, to) == 0 ? 1 :
                (current - from) / (to - from);
        }
        #endregion

        #region Underlying Data
        /// <summary>
        /// Both are read from the element on each access, so every calculation sees the latest
        /// attached values.
        /// </summary>
        private Double From => GetFrom(_Element);

        private Double To => GetTo(_Element);
        #endregion
    }
}
