/*
 * Mirrors UIDoubleAnimationBehaviours for Thickness values, driving a ThicknessAnimation between
 * attached From and To thicknesses. Both attached properties default to a Thickness with every
 * side NaN. GetIsReadyToStart requires all eight sides to be numbers and both properties to be
 * registered. Progress is computed for each side and averaged over the sides that actually change,
 * so a reversal midway still gets a proportional duration when only some sides move. Completion
 * writes the reached end to the target, as the change callbacks do for a resting manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Class for handling an animation behaviour for <see cref="System.Windows.Thickness"/> properties.
    /// </summary>
    public sealed class UIThicknessAnimationBehaviours : UITargetAnimationBehaviours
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
                    typeof(Thickness),
                    typeof(UIThicknessAnimationBehaviours),
                    new FrameworkPropertyMetadata(
                        new Thickness(Double.NaN),
                        (DependencyObject o, DependencyPropertyChangedEventArgs args) =>
                        {
                            // The cast is unchecked, so an owner that is not a FrameworkElement
                            // passes null on to the calls below.
                            FrameworkElement element = o as FrameworkElement;

                            // Hands FromProperty to the shared manager bookkeeping; readiness
                            // later checks its GlobalIndex among the relevant indexes.
                            UIAnimationBehaviours.UpdateManager(element, FromProperty);

                            UIThicknessAnimationBehaviours manager = UIAnimationBehaviours.GetManager<UIThicknessAnimationBehaviours>(element);

                            if (manager != null)
                            {
                                manager.Update();

                                // A resting manager whose element asks for Backward takes the new
                                // From directly, because From is the backward end.
                                if (manager.ExecutionState == EUIAnimationBehavioursExecutionState.None &&
                                    GetExecutionState(element) == EUIAnimationBehavioursExecutionState.Backward)
                                {
                                    var value = (Thickness)args.NewValue;

                                    // A partly set Thickness, such as the all-NaN default, is not
                                    // written to the target, and the callback ends here.
                                    if (Double.IsNaN(value.Left) || Double.IsNaN(value.Right) || Double.IsNaN(value.Top) || Double.IsNaN(value.Bottom))
                                    {
                                        return;
                                    }

                                    manager.TrySetTargetValue((Thickness)args.NewValue);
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
        public static Thickness GetFrom(FrameworkElement element)
        {
            if (element is null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // Until a value is set, this returns a Thickness with all four sides NaN.
            return (Thickness)element.GetValue(FromProperty);
        }

        /// <summary>
        /// Sets the animation's starting value.
        /// </summary>
        /// <param name="element">The element to set the property's value for.</param>
        /// <param name="value">The property's value to set.</param>
        [System.ComponentModel.CategoryAttribute("UI")]
        [System.ComponentModel.DescriptionAttribute("Sets the animation's starting value.")]
        public static void SetFrom(FrameworkElement element, Thickness value)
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
                    typeof(Thickness),
                    typeof(UIThicknessAnimationBehaviours),
                    new FrameworkPropertyMetadata(
                        new Thickness(Double.NaN),
                        (DependencyObject o, DependencyPropertyChangedEventArgs args) =>
                        {
                            FrameworkElement element = o as FrameworkElement;

                            // Same registration and refresh as the From callback, for the forward
                            // end.
                            UIAnimationBehaviours.UpdateManager(element, ToProperty);

                            UIThicknessAnimationBehaviours manager = UIAnimationBehaviours.GetManager<UIThicknessAnimationBehaviours>(element);

                            if (manager != null)
                            {
                                manager.Update();

                                // A resting manager whose element asks for Forward takes the new
                                // To directly.
                                if (manager.ExecutionState == EUIAnimationBehavioursExecutionState.None &&
                                    GetExecutionState(element) == EUIAnimationBehavioursExecutionState.Forward)
                                {
                                    manager.TrySetTargetValue((Thickness)args.NewValue);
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
        public static Thickness GetTo(FrameworkElement element)
        {
            if (element is null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (Thickness)element.GetValue(ToProperty);
        }

        /// <summary>
        /// Sets the animation's ending value.
        /// </summary>
        /// <param name="element">The element to set the property's value for.</param>
        /// <param name="value">The property's value to set.</param>
        [System.ComponentModel.CategoryAttribute("UI")]
        [System.ComponentModel.DescriptionAttribute("Sets the animation's ending value.")]
        public static void SetTo(FrameworkElement element, Thickness value)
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
        internal UIThicknessAnimationBehaviours(FrameworkElement element)
            : base(element)
        {
        }
        #endregion

        #region Interface
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override bool GetIsReadyToStart()
        {
            // Every side of both ends must be a number. A Thickness set with only some sides
            // filled, or left at its NaN default, keeps the animation from starting.
            IReadOnlyCollection<Int32> relevantPropertiesGlobalIndexes = GetRelevantPropertiesGlobalIndexes();

            Boolean isReady =
                relevantPropertiesGlobalIndexes.Contains(FromProperty.GlobalIndex) &&
                relevantPropertiesGlobalIndexes.Contains(ToProperty.GlobalIndex) &&
                !Double.IsNaN(From.Left) &&
                !Double.IsNaN(To.Left) &&
                !Double.IsNaN(From.Top) &&
                !Double.IsNaN(To.Top) &&
                !Double.IsNaN(From.Right) &&
                !Double.IsNaN(To.Right) &&
                !Double.IsNaN(From.Bottom) &&
                !Double.IsNaN(To.Bottom);

            return isReady;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override AnimationTimeline CreateAnimation()
        {
            // Returned without settings; UpdateAnimation fills in duration, easing and end points.
            ThicknessAnimation animation = new ThicknessAnimation();

            return animation;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void UpdateAnimation(AnimationTimeline animation)
        {
            // A timeline of any other type is left untouched.
            ThicknessAnimation thicknessAnimation = animation as ThicknessAnimation;

            if (thicknessAnimation != null)
            {
                // If the current Thickness cannot be read, the timeline keeps its previous
                // settings.
                if (TryGetTargetValue(out Thickness current))
                {
                    // One averaged progress value for all four sides, used to scale the duration
                    // the same way as for doubles.
                    Double marker = CalculateAnimationMarker(current, From, To);

                    if (ExecutionState == EUIAnimationBehavioursExecutionState.Forward)
                    {
                        // Forward takes the remaining share of the enter duration, e.g. marker
                        // 0.375 with 800 ms gives 500 ms. A NaN marker gives a zero-length run
                        // from To to To.
                        thicknessAnimation.Duration = double.IsNaN(marker) ? TimeSpan.Zero : new TimeSpan((Int64)(GetEnterDuration(_Element).Ticks * (1d - marker)));
                        thicknessAnimation.EasingFunction = GetEnterEasingFunction(_Element);
                        thicknessAnimation.From = double.IsNaN(marker) ? To : null;
                        thicknessAnimation.To = To;
                    }
                    else
                    {
                        // Backward takes the marker share of the exit duration, e.g. 0.375 with
                        // 800 ms gives 300 ms. A NaN marker gives a zero-length run that lands on
                        // From.
                        thicknessAnimation.Duration = double.IsNaN(marker) ? TimeSpan.Zero : new TimeSpan((Int64)(GetExitDuration(_Element).Ticks * marker));
                        thicknessAnimation.EasingFunction = GetExitEasingFunction(_Element);
                        thicknessAnimation.From = double.IsNaN(marker) ? From : null;
                        thicknessAnimation.To = From;
                    }
                }
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnStoryboardCompleted(Object o, EventArgs args)
        {
            // Pins the reached end, To or From, on the target before the base class handles
            // completion.
            TrySetTargetValue(ExecutionState == EUIAnimationBehavioursExecutionState.Forward
                ? To
                : From);

            base.OnStoryboardCompleted(o, args);
        }

        private static Double CalculateAnimationMarker(Thickness current, Thickness from, Thickness to)
        {
            // Each side gets its own 0–1 progress, and sides with NaN or equal ends come back NaN
            // and are dropped. From (0,0,0,0), To (100,0,100,0) and current (50,0,25,0) give Left
            // 0.5 and Right 0.25, with Top and Bottom dropped.
            Double[] markers =
                new Double[]
                {
                    CalculateSingleValue(current.Left, from.Left, to.Left),
                    CalculateSingleValue(current.Top, from.Top, to.Top),
                    CalculateSingleValue(current.Right, from.Right, to.Right),
                    CalculateSingleValue(current.Bottom, from.Bottom, to.Bottom)
                }
                .Where(marker => !Double.IsNaN(marker))
                .ToArray();

            // No side has a usable range, so there is no progress; UpdateAnimation then makes a
            // zero-length jump.
            if (markers.Length == 0)
            {
                return Double.NaN;
            }

            // Plain mean of the kept sides: in the example, (0.5 + 0.25) / 2 = 0.375.
            return markers.Sum() / markers.Length;
        }

        /// <summary>
        /// Same rule as UIDoubleAnimationBehaviours.CalculateAnimationMarker, applied to one side:
        /// clamp current into the range, then take its share of the distance from from to to.
        /// </summary>
        private static Double CalculateSingleValue(Double current, Double from, Double to)
        {
            // A NaN side on any input makes this side drop out of the average.
            if (Double.IsNaN(current) || Double.IsNaN(from) || Double.IsNaN(to))
            {
                return Double.NaN;
            }

            switch (DoubleFloatHelpers.Compare(to, from))
            {
                // To lies below from, so current is clamped into [to, from].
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
                default:
                    // A side whose ends are equal does not move, and it is left out of the
                    // average.
                    return Double.NaN;
            }

            // Exact hits give 0 or 1 directly; for example, from 40, to 20 and current 25 give (25
            // − 40) / (20 − 40) = 0.75.
            return
                DoubleFloatHelpers.Compare(current, from) == 0 ? 0 :
                DoubleFloatHelpers.Compare(current, to) == 0 ? 1 :
                (current - from) / (to - from);
        }
        #endregion

        #region Underlying Data
        /// <summary>
        /// Both are read from the element on each access, so every marker and end value uses the
        /// latest attached thicknesses.
        /// </summary>
        private Thickness From => GetFrom(_Element);

        private Thickness To => GetTo(_Element);
        #endregion
    }
}
