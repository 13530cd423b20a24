/*
 * Rotates an element through its RenderTransform whenever its Animate attached property changes,
 * taking the animation's inputs from the AngleFrom, AngleTo, Duration and EasingFunction attached
 * properties. The Animate callback lazily creates an AnimationManager, stores it in a private
 * attached property and runs it forward, or backward when Animate becomes false and
 * ReverseAnimation is true. A true LockAnimation, which inherits down the element tree, coerces
 * Animate to null so that no run starts. Setting Duration also creates or drops the manager. The
 * static _Element field is shared by all elements and managers, and it decides which element a run
 * reads and animates.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    [Obsolete("This class is no longer supported. (Functionality will be removed with version 15.0)")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class TransformationAnimationBehaviours
    {
        #region Constants

        /// <summary>
        /// Start angle, in degrees, of a forward run; it is read only when a forward run starts.
        /// </summary>
        public static readonly DependencyProperty AngleFromProperty =
            DependencyProperty.RegisterAttached(
                "AngleFrom",
                typeof(double),
                typeof(TransformationAnimationBehaviours)
            );

        /// <summary>
        /// End angle of a forward run, and also the angle the new RotateTransform is created with.
        /// </summary>
        public static readonly DependencyProperty AngleToProperty =
            DependencyProperty.RegisterAttached(
                "AngleTo",
                typeof(double),
                typeof(TransformationAnimationBehaviours)
            );

        /// <summary>
        /// Nullable so that the coercion callback can turn it into null when LockAnimation is true.
        /// WPF raises the change callback only when the effective value changes, so setting true
        /// twice in a row starts only one run.
        /// </summary>
        public static readonly DependencyProperty AnimateProperty =
            DependencyProperty.RegisterAttached(
                "Animate",
                typeof(bool?),
                typeof(TransformationAnimationBehaviours),
                new PropertyMetadata(false,
                                     (d, e) =>
                                     {
                                         if (d is FrameworkElement element)
                                         {
                                             bool? bo_NewValue = (bool?)e.NewValue;

                                             // Null arrives when LockAnimation coerced the value,
                                             // so a locked element starts nothing.
                                             if (bo_NewValue == null)
                                             {
                                                 return;
                                             }

                                             // Points the shared static field at this element,
                                             // because AnimationManager.Animate reads and animates
                                             // whichever element that field holds at call time.
                                             if (!Equals(_Element, element))
                                             {
                                                 _Element = element;
                                             }

                                             var animationManager =
                                                 GetAnimationManager(element);

                                             if (animationManager == null)
                                             {
                                                 SetAnimationManager(
                                                     element,
                                                     animationManager = new AnimationManager(element));
                                             }

                                             // True runs forward. False runs in reverse only when
                                             // ReverseAnimation is true; otherwise it runs forward
                                             // again. For example, with AngleFrom 0 and AngleTo
                                             // 90, true animates from 0 to 90, and a later false
                                             // with ReverseAnimation set animates from 90 back to
                                             // 0.
                                             animationManager.Animate(
                                                 bo_NewValue == false && GetReverseAnimation(element));
                                         }
                                     }, (d, value) => GetLockAnimation((FrameworkElement)d) ? null : value)
            );

        /// <summary>
        /// Private per-element storage for the manager created by the Animate or Duration
        /// callbacks; null until one is created.
        /// </summary>
        private static readonly DependencyProperty AnimationManagerProperty =
            DependencyProperty.RegisterAttached(
                "AnimationManager",
                typeof(AnimationManager),
                typeof(TransformationAnimationBehaviours),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// A non-zero value creates a manager if none exists, and zero drops it. Duration is read
        /// only when a forward run starts, so a reverse run reuses the duration of the last forward
        /// run.
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.RegisterAttached(
                "Duration",
                typeof(TimeSpan),
                typeof(TransformationAnimationBehaviours),
                new FrameworkPropertyMetadata(
                    TimeSpan.Zero, FrameworkPropertyMetadataOptions.AffectsRender,
                    (d, e) =>
                    {
                        if (d is FrameworkElement element)
                        {
                            var animationManager =
                                GetAnimationManager(element);

                            if ((TimeSpan)e.NewValue != TimeSpan.Zero)
                            {
                                if (animationManager == null)
                                {
                                    SetAnimationManager(element, new AnimationManager(element));
                                }
                            }
                            else
                            {
                                // Inside the change callback the stored value already equals the
                                // new one, so this holds whenever the new value is zero. Dropping
                                // the manager loses its remembered angles, and the next Animate
                                // creates a fresh manager.
                                if ((TimeSpan)element.GetValue(DurationProperty) == TimeSpan.Zero)
                                {
                                    SetAnimationManager(element, null);
                                }
                            }
                        }
                    }
                )
            );

        /// <summary>
        /// Read on every run, forward or reverse, so a change applies from the next run on.
        /// </summary>
        public static readonly DependencyProperty EasingFunctionProperty =
            DependencyProperty.RegisterAttached(
                "EasingFunction",
                typeof(IEasingFunction),
                typeof(TransformationAnimationBehaviours),
                new FrameworkPropertyMetadata(
                    null, FrameworkPropertyMetadataOptions.AffectsRender)
            );

        /// <summary>
        /// Because it inherits, setting it on a container locks every descendant that does not set
        /// its own value. It acts only through Animate's coercion, which runs when Animate is set;
        /// changing LockAnimation alone does not re-coerce an Animate value already in place.
        /// </summary>
        public static readonly DependencyProperty LockAnimationProperty =
            DependencyProperty.RegisterAttached(
                "LockAnimation",
                typeof(bool),
                typeof(TransformationAnimationBehaviours),
                new FrameworkPropertyMetadata(
                    false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits,
                    (d, e) =>
                    {
                        var element = d as FrameworkElement;
                        if (element != null)
                        {
                            // This callback only points the shared _Element field at the element.
                            if (!Equals(_Element, element))
                            {
                                _Element = element;
                            }
                        }
                    })
            );

        /// <summary>
        /// Read only in the Animate callback, and only when Animate becomes false.
        /// </summary>
        public static readonly DependencyProperty ReverseAnimationProperty =
            DependencyProperty.Register(
                "ReverseAnimation",
                typeof(bool),
                typeof(TransformationAnimationBehaviours)
            );

        /// <summary>
        /// Shared by all elements and all managers. It holds the element most recently passed to
        /// the Animate or LockAnimation callback or to an AnimationManager constructor.
        /// </summary>
        private static FrameworkElement _Element;

        #endregion Constants

        #region Functions

        public static double GetAngleFrom(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (double)element.GetValue(AngleFromProperty);
        }

        public static void SetAngleFrom(UIElement element, double value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(AngleFromProperty, value);
        }

        public static double GetAngleTo(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (double)element.GetValue(AngleToProperty);
        }

        public static void SetAngleTo(UIElement element, double value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(AngleToProperty, value);
        }

        public static bool? GetAnimate(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (bool?)element.GetValue(AnimateProperty);
        }

        public static void SetAnimate(UIElement element, bool? value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(AnimateProperty, value);
        }

        private static AnimationManager GetAnimationManager(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (AnimationManager)element.GetValue(AnimationManagerProperty);
        }

        private static void SetAnimationManager(UIElement element, AnimationManager value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(AnimationManagerProperty, value);
        }

        public static TimeSpan GetDuration(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (TimeSpan)element.GetValue(DurationProperty);
        }

        public static void SetDuration(UIElement element, TimeSpan value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(DurationProperty, value);
        }

        public static IEasingFunction GetEasingFunction(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (IEasingFunction)element.GetValue(EasingFunctionProperty);
        }

        public static void SetEasingFunction(UIElement element, IEasingFunction value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(EasingFunctionProperty, value);
        }

        public static bool GetLockAnimation(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (bool)element.GetValue(LockAnimationProperty);
        }

        public static void SetLockAnimation(UIElement element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(LockAnimationProperty, value);
        }

        public static bool GetReverseAnimation(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (bool)element.GetValue(ReverseAnimationProperty);
        }

        public static void SetReverseAnimation(UIElement element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(ReverseAnimationProperty, value);
        }

        #endregion Functions

        #region Classes

        /// <summary>
        /// Remembers the angles and duration of the last forward run so that a reverse run can swap
        /// them.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class AnimationManager
        {
            #region Constructors

            /// <summary>
            /// Stores the element in the outer class's static field rather than in a field of its
            /// own, and replaces the element's NameScope with a new one.
            /// </summary>
            internal AnimationManager(FrameworkElement element)
            {
                _Element = element;
                NameScope.SetNameScope(_Element, new NameScope());
            }

            #endregion Constructors

            #region Functions

            /// <summary>
            /// A reverse run swaps the remembered angles and keeps the remembered duration; a
            /// forward run re-reads AngleFrom, AngleTo and Duration from the element held in
            /// _Element. For example, after a forward run from 0 to 90, a reverse run animates from
            /// 90 to 0. Before any forward run, the fields hold 0 and TimeSpan.Zero.
            /// </summary>
            internal void Animate(bool reverse = false)
            {
                if (reverse)
                {
                    var temp = this._CurrentFromValue;
                    this._CurrentFromValue = this._CurrentToValue;
                    this._CurrentToValue = temp;
                }
                else
                {
                    this._CurrentFromValue = GetAngleFrom(_Element);
                    this._CurrentToValue = GetAngleTo(_Element);
                    this._CurrentDurationValue = GetDuration(_Element);
                }

                // The transform is created at the end angle and then cloned. The clone becomes the
                // element's RenderTransform and is animated from the start angle, so each run
                // replaces whatever transform was set before.
                var rotateTransform = new RotateTransform
                {
                    Angle = this._CurrentToValue
                };

                // EasingFunction is read on every run rather than remembered, so a reverse run
                // uses the current easing.
                var doubleAnimation = new DoubleAnimation
                {
                    Duration = this._CurrentDurationValue,
                    EasingFunction = GetEasingFunction(_Element),
                    From = this._CurrentFromValue,
                    To = rotateTransform.Angle
                };

                var animationTransform = rotateTransform.Clone();
                _Element.RenderTransform = animationTransform;

                animationTransform.BeginAnimation(
                    RotateTransform.AngleProperty, doubleAnimation);
            }

            #endregion Functions

            #region Variables

            /// <summary>
            /// Both hold 0 until the first forward run.
            /// </summary>
            private double
                _CurrentFromValue,
                _CurrentToValue;

            private TimeSpan _CurrentDurationValue;

            #endregion Variables
        }

        #endregion Classes
    }
}
