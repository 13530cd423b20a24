namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    /// <summary>
    /// Defines the animation of the change of <see cref="UIElement.Visibility" /> property.
    /// </summary>
    public sealed class UIVisibilityAnimationBehaviours : UIPrimitiveAnimationBehaviours
    {
        #region Private Static Members

        /// <summary>
        /// Static, so it is shared by every instance and every element. While it is true,
        /// CoerceVisibility returns each value unchanged, which lets OnStoryboardCompleted write
        /// the final Visibility without that write being caught and turned into a new animation.
        /// </summary>
        private static bool _IsLockCoerceVisibility = false;

        #endregion Private Static Members

        #region Private Members

        /// <summary>
        /// AnimationTo reads this to tell whether an animation is in progress; each channel setter
        /// stops it and resets it to null when its channel turns off.
        /// </summary>
        private Storyboard _Storyboard = null;
        /// <summary>
        /// Saved state of the single animated property, shared by the Width, Height and Opacity
        /// channels: the element's previous Binding, DependencyProperty.UnsetValue when it had no
        /// local value, or the local double. Only one channel may hold it at a time, which is why
        /// each setter switches the other two off before storing its own value.
        /// </summary>
        private object _OriginalValue = null;
        /// <summary>
        /// Records which channel currently owns a property of the element; the IsWidth, IsHeight
        /// and IsOpacity setters keep at most one of these true.
        /// </summary>
        private bool _IsWidth = false;
        private bool _IsHeight = false;
        private bool _IsOpacity = false;
        /// <summary>
        /// Start and target of the current or most recent transition, written by the dispatcher
        /// callback in CoerceVisibility. Update uses them to choose a channel, and
        /// OnStoryboardCompleted applies _NewValue.
        /// </summary>
        private Visibility _OldValue = Visibility.Collapsed;
        private Visibility _NewValue = Visibility.Visible;

        /// <summary>
        /// The value the storyboard animates, stored on the behaviour object rather than on the
        /// element: 0 means fully hidden or collapsed and 1 means fully shown. It is NaN until
        /// CoerceVisibility or OnStoryboardCompleted sets it to 0 or 1. The change callback is
        /// empty because the channel bindings pick up changes on their own.
        /// </summary>
        private static readonly DependencyProperty AnimationMarkerProperty = DependencyProperty.Register(nameof(AnimationMarker), typeof(double), typeof(UIVisibilityAnimationBehaviours), new FrameworkPropertyMetadata(double.NaN, (o, args) => { }));

        /// <summary>
        /// Register a <see cref="DependencyProperty" />:<para/>
        /// Title: Enter duration of animation.<para/>
        /// Usage Description: Use this property to define the enter duration of animation.
        /// </summary>
        public static readonly DependencyProperty EnterDurationProperty = DependencyProperty.RegisterAttached("EnterDuration", typeof(TimeSpan), typeof(UIVisibilityAnimationBehaviours), new FrameworkPropertyMetadata(TimeSpan.Zero, (o, args) => UIAnimationBehaviours.UpdateManager(o as FrameworkElement, EnterDurationProperty)));

        /// <summary>
        /// Register a <see cref="DependencyProperty" />:<para/>
        /// Title: Enter easing function of animation.<para/>
        /// Usage Description: Use this property to define the enter easing function of animation.
        /// </summary>
        public static readonly DependencyProperty EnterEasingFunctionProperty = DependencyProperty.RegisterAttached("EnterEasingFunction", typeof(EasingFunctionBase), typeof(UIVisibilityAnimationBehaviours), new FrameworkPropertyMetadata(null, (o, args) => UIAnimationBehaviours.UpdateManager(o as FrameworkElement, EnterEasingFunctionProperty)));

        /// <summary>
        /// Register a <see cref="DependencyProperty" />:<para/>
        /// Title: Exit duration of animation.<para/>
        /// Usage Description: Use this property to define the exit duration of animation.
        /// </summary>
        public static readonly DependencyProperty ExitDurationProperty = DependencyProperty.RegisterAttached("ExitDuration", typeof(TimeSpan), typeof(UIVisibilityAnimationBehaviours), new FrameworkPropertyMetadata(TimeSpan.Zero, (o, args) => UIAnimationBehaviours.UpdateManager(o as FrameworkElement, ExitDurationProperty)));

        /// <summary>
        /// Register a <see cref="DependencyProperty" />:<para/>
        /// Title: Exit easing function of animation.<para/>
        /// Usage Description: Use this property to define the exit easing function of animation.
        /// </summary>
        public static readonly DependencyProperty ExitEasingFunctionProperty = DependencyProperty.RegisterAttached("ExitEasingFunction", typeof(EasingFunctionBase), typeof(UIVisibilityAnimationBehaviours), new FrameworkPropertyMetadata(null, (o, args) => UIAnimationBehaviours.UpdateManager(o as FrameworkElement, ExitEasingFunctionProperty)));

        /// <summary>
        /// Register a <see cref="DependencyProperty" />:<para/>
        /// Title: SizeAnimationMaximum of animation.<para/>
        /// Usage Description: Use this property to define the maximum width/height before animation.
        /// </summary>
        public static readonly DependencyProperty SizeAnimationMaximumProperty = DependencyProperty.RegisterAttached("SizeAnimationMaximum", typeof(double), typeof(UIVisibilityAnimationBehaviours), new FrameworkPropertyMetadata(double.NaN, (o, args) => UIAnimationBehaviours.UpdateManager(o as FrameworkElement, SizeAnimationMaximumProperty)));

        /// <summary>
        /// Register a <see cref="DependencyProperty" />:<para/>
        /// Title: Orientation of size animation.<para/>
        /// Usage Description: Use this property to define the animation orientation for stacked <see cref="FrameworkElement.Visibility" /> is <see cref="Visibility.Collapsed" />.
        /// </summary>
        public static readonly DependencyProperty SizeAnimationOrientationProperty = DependencyProperty.RegisterAttached("SizeAnimationOrientation", typeof(Orientation), typeof(UIVisibilityAnimationBehaviours), new FrameworkPropertyMetadata(Orientation.Vertical, (o, args) => UIAnimationBehaviours.UpdateManager(o as FrameworkElement, SizeAnimationOrientationProperty)));

        /// <summary>
        /// Register a <see cref="DependencyProperty" />:<para/>
        /// Title: Begin time of animation for forward.<para/>
        /// Usage Description: Use this property to define the animation begin time for forward.
        /// </summary>
        public static readonly DependencyProperty EnterBeginTimeProperty = DependencyProperty.RegisterAttached("EnterBeginTime", typeof(TimeSpan?), typeof(UIVisibilityAnimationBehaviours), new FrameworkPropertyMetadata(TimeSpan.Zero, (o, args) => UIAnimationBehaviours.UpdateManager(o as FrameworkElement, EnterBeginTimeProperty)));

        /// <summary>
        /// Register a <see cref="DependencyProperty" />:<para/>
        /// Title: Begin time of animation for backward.<para/>
        /// Usage Description: Use this property to define the animation begin time for backward.
        /// </summary>
        public static readonly DependencyProperty ExitBeginTimeProperty = DependencyProperty.RegisterAttached("ExitBeginTime", typeof(TimeSpan?), typeof(UIVisibilityAnimationBehaviours), new FrameworkPropertyMetadata(TimeSpan.Zero, (o, args) => UIAnimationBehaviours.UpdateManager(o as FrameworkElement, ExitBeginTimeProperty)));

        #endregion Private Members

        #region Public / Protected Methods

        /// <summary>
        /// Wrapper used only inside this class to read and set the marker.
        /// </summary>
        double AnimationMarker
        {
            get { return (double)GetValue(AnimationMarkerProperty); }
            set { SetValue(AnimationMarkerProperty, value); }
        }

        /// <summary>
        /// Gets a duration of enter action of animation.
        /// </summary>
        [Category("UI"), Description("Gets a duration of enter action of animation.")]
        public static TimeSpan GetEnterDuration(FrameworkElement element)
        {
            // Every accessor in this group throws ArgumentNullException for a null element before
            // touching the property.
            if (element == null) throw new ArgumentNullException("element");
            // TimeSpan.Zero by default; UpdateAnimation scales it by the share of the marker range
            // still left to cover.
            return (TimeSpan)element.GetValue(EnterDurationProperty);
        }

        /// <summary>
        /// Sets a duration of enter action of animation.
        /// </summary>
        [Category("UI"), Description("Sets a duration of enter action of animation.")]
        public static void SetEnterDuration(FrameworkElement element, TimeSpan value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(EnterDurationProperty, value);
        }

        /// <summary>
        /// Gets a easing function of enter action of animation.
        /// </summary>
        [Category("UI"), Description("Gets an easing function of enter action of animation.")]
        public static EasingFunctionBase GetEnterEasingFunction(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return (EasingFunctionBase)element.GetValue(EnterEasingFunctionProperty);
        }

        /// <summary>
        /// Sets a easing function of enter action of animation.
        /// </summary>
        [Category("UI"), Description("Sets an easing function of enter action of animation.")]
        public static void SetEnterEasingFunction(FrameworkElement element, EasingFunctionBase value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(EnterEasingFunctionProperty, value);
        }

        /// <summary>
        /// Gets a duration of exit action of animation.
        /// </summary>
        [Category("UI"), Description("Gets a duration of exit action of animation.")]
        public static TimeSpan GetExitDuration(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return (TimeSpan)element.GetValue(ExitDurationProperty);
        }

        /// <summary>
        /// Sets a duration of exit action of animation.
        /// </summary>
        [Category("UI"), Description("Sets a duration of exit action of animation.")]
        public static void SetExitDuration(FrameworkElement element, TimeSpan value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(ExitDurationProperty, value);
        }

        /// <summary>
        /// Gets a easing function of exit action of animation.
        /// </summary>
        [Category("UI"), Description("Gets an easing function of exit action of animation.")]
        public static EasingFunctionBase GetExitEasingFunction(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            return (EasingFunctionBase)element.GetValue(ExitEasingFunctionProperty);
        }

        /// <summary>
        /// Sets a easing function of exit action of animation.
        /// </summary>
        [Category("UI"), Description("Sets an easing function of exit action of animation.")]
        public static void SetExitEasingFunction(FrameworkElement element, EasingFunctionBase value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(ExitEasingFunctionProperty, value);
        }

        /// <summary>
        /// Gets maximum width/height of size animation.
        /// </summary>
        [Category("UI"), Description("Gets maximum width/height of size animation.")]
        public static double GetSizeAnimationMaximum(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            // NaN by default, in which case the element's own Width or Height is taken as the full
            // size.
            return (double)element.GetValue(SizeAnimationMaximumProperty);
        }

        /// <summary>
        /// Sets maximum width/height of size animation.
        /// </summary>
        [Category("UI"), Description("Sets maximum width/height of size animation.")]
        public static void SetSizeAnimationMaximum(FrameworkElement element, double value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(SizeAnimationMaximumProperty, value);
        }

        /// <summary>
        /// Gets the orientation of size animation (from/to <see cref="Visibility.Collapsed" />).
        /// </summary>
        [Category("UI"), Description("Gets the orientation of size animation (from/to Visibility.Collapsed).")]
        public static Orientation GetSizeAnimationOrientation(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            // Vertical by default, so transitions that involve Collapsed animate Height unless
            // this is set to Horizontal.
            return (Orientation)element.GetValue(SizeAnimationOrientationProperty);
        }

        /// <summary>
        /// Sets the orientation of size animation (from/to <see cref="Visibility.Collapsed" />).
        /// </summary>
        [Category("UI"), Description("Sets the orientation of size animation (from/to Visibility.Collapsed).")]
        public static void SetSizeAnimationOrientation(FrameworkElement element, Orientation value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(SizeAnimationOrientationProperty, value);
        }

        /// <summary>
        /// Gets the start time of the animation in the storyboard for forward execution.
        /// </summary>
        [Category("UI"), Description("Gets the start time of the animation in the storyboard for forward execution.")]
        public static TimeSpan? GetEnterBeginTime(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            // Read by GetBeginTimeProperty while running Forward. The default is TimeSpan.Zero
            // even though the type allows null.
            return (TimeSpan?)element.GetValue(EnterBeginTimeProperty);
        }

        /// <summary>
        /// Sets the start time of the animation in the storyboard for forward execution.
        /// </summary>
        [Category("UI"), Description("Sets the start time of the animation in the storyboard for forward execution.")]
        public static void SetEnterBeginTime(FrameworkElement element, TimeSpan? value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(EnterBeginTimeProperty, value);
        }

        /// <summary>
        /// Gets the start time of the animation in the storyboard for backward execution.
        /// </summary>
        [Category("UI"), Description("Gets the start time of the animation in the storyboard for backward execution.")]
        public static TimeSpan? GetExitBeginTime(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            // Read by GetBeginTimeProperty for any state other than Forward.
            return (TimeSpan?)element.GetValue(ExitBeginTimeProperty);
        }

        /// <summary>
        /// Sets the start time of the animation in the storyboard for backward execution.
        /// </summary>
        [Category("UI"), Description("Sets the start time of the animation in the storyboard for backward execution.")]
        public static void SetExitBeginTime(FrameworkElement element, TimeSpan? value)
        {
            if (element == null) throw new ArgumentNullException("element");
            element.SetValue(ExitBeginTimeProperty, value);
        }

        /// <summary>
        /// CoerceVisibility looks up the instance for an element through
        /// UIAnimationBehaviours.GetManager and drives it through the element passed here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal UIVisibilityAnimationBehaviours(FrameworkElement element) : base(element)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void Update()
        {
            // A channel is chosen only while a transition is starting or running; when
            // ExecutionState is None the base update runs with no channel switched on here.
            if (ExecutionState != EUIAnimationBehavioursExecutionState.None)
            {
                // Any transition that involves Collapsed changes the layout size, so the size is
                // animated. For example, Visible to Collapsed with Vertical orientation animates
                // Height from its full value down to 0.
                if (_NewValue == Visibility.Collapsed || _OldValue == Visibility.Collapsed)
                {
                    if (GetSizeAnimationOrientation(_Element) == Orientation.Horizontal)
                    {
                        IsWidth = true;
                    }
                    else
                    {
                        IsHeight = true;
                    }
                }
                else
                {
                    // Visible to Hidden, or the reverse, keeps the layout slot, so only Opacity is
                    // faded.
                    IsOpacity = true;
                }
            }
            // The channel binding is already in place when the base update runs.
            base.Update();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override DependencyObject GetTarget()
        {
            // The storyboard animates this behaviour object, not the element, so the element's
            // Width, Height or Opacity keeps following the channel binding.
            return this;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override PropertyPath GetTargetProperty()
        {
            // Works together with GetTarget: the DoubleAnimation from CreateAnimation drives the
            // marker on this object.
            return new PropertyPath(AnimationMarkerProperty);
        }

        protected override TimeSpan? GetBeginTimeProperty()
        {
            // Begin time follows the direction: EnterBeginTime for Forward and ExitBeginTime for
            // any other state.
            return ExecutionState == EUIAnimationBehavioursExecutionState.Forward ? GetEnterBeginTime(_Element) : GetExitBeginTime(_Element);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override AnimationTimeline CreateAnimation()
        {
            // A DoubleAnimation because the marker is a double; UpdateAnimation sets it up for
            // each run.
            return new DoubleAnimation();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void UpdateAnimation(AnimationTimeline animation)
        {
            // Only a DoubleAnimation is configured; any other timeline is left unchanged.
            var dba = animation as DoubleAnimation;
            if (dba != null)
            {
                if (ExecutionState == EUIAnimationBehavioursExecutionState.Forward)
                {
                    // Forward uses only the remaining part of the enter duration. With
                    // EnterDuration 400 ms and the marker at 0.25 after a reversed exit, the
                    // duration is 400 × 0.75 = 300 ms; starting from 0 it is the full 400 ms.
                    dba.Duration = new TimeSpan((long)(GetEnterDuration(_Element).Ticks * (1.0 - AnimationMarker)));
                    dba.EasingFunction = GetEnterEasingFunction(_Element);
                    // From stays null so the animation starts at the marker's current value, and a
                    // reversal continues from midway instead of jumping.
                    dba.From = null;
                    dba.To = 1.0;
                }
                else
                {
                    // Backward scales the exit duration by the marker itself: ExitDuration 200 ms
                    // gives 200 ms when the marker is 1.0 and 100 ms when it is 0.5.
                    dba.Duration = new TimeSpan((long)(GetExitDuration(_Element).Ticks * AnimationMarker));
                    dba.EasingFunction = GetExitEasingFunction(_Element);
                    dba.From = null;
                    dba.To = 0.0;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnStoryboardCompleted(object o, EventArgs args)
        {
            // The lock makes CoerceVisibility return the value untouched, so the element really
            // takes _NewValue, for example Collapsed, instead of being held Visible again.
            _IsLockCoerceVisibility = true;
            _Element.Visibility = _NewValue;
            // The marker snaps to its resting value: 1 when the element ended Visible and 0
            // otherwise.
            AnimationMarker = _Element.Visibility == Visibility.Visible ? 1.0 : 0.0;
            // Switching the channels off stops and clears _Storyboard and restores the element's
            // saved Width, Height or Opacity. This happens while the lock is still held.
            IsWidth = false;
            IsHeight = false;
            IsOpacity = false;
            _IsLockCoerceVisibility = false;
            // The base completion runs only after the element and channels are back in their
            // resting state.
            base.OnStoryboardCompleted(o, args);
        }

        #endregion Public / Protected Methods

        #region Private Methods

        /// <summary>
        /// Coerce callback for every Visibility write on a FrameworkElement. For an element that
        /// has a manager, a change to or from Visible is held at Visible and scheduled as an
        /// animation; all other writes pass through.
        /// </summary>
        static object CoerceVisibility(DependencyObject o, object value)
        {
            if (!_IsLockCoerceVisibility)
            {
                if (value is Visibility)
                {
                    Visibility newValue = (Visibility)value;
                    var element = o as FrameworkElement;
                    // Elements that UIAnimationBehaviours reports as locked, and elements with no
                    // manager, get the requested value directly.
                    if (element != null && !UIAnimationBehaviours.GetIsLocked(element))
                    {
                        Visibility oldValue = element.Visibility;
                        var manager = UIAnimationBehaviours.GetManager<UIVisibilityAnimationBehaviours>(element);
                        if (manager != null)
                        {
                            // While an animation runs the element reads Visible, so the pending
                            // target stands in for the old value. For example, a request for
                            // Visible during a collapse compares Visible with Collapsed and
                            // reverses the transition.
                            if (manager.AnimationTo.HasValue)
                            {
                                oldValue = manager.AnimationTo.Value;
                            }
                            // Transitions between Hidden and Collapsed, where neither end is
                            // Visible, fall through and are applied directly.
                            if (newValue == Visibility.Visible || oldValue == Visibility.Visible)
                            {
                                // A repeated value while idle is not animated. While running, the
                                // request still retargets the transition even if it matches the
                                // pending target.
                                if (newValue != oldValue || manager.ExecutionState != EUIAnimationBehavioursExecutionState.None)
                                {
                                    // The current transform and opacity are captured before they
                                    // are changed, so the dispatcher callback can put them back.
                                    Transform oldLayoutTransform = element.LayoutTransform;
                                    double oldOpacity = element.Opacity;
                                    // For Collapsed to Visible, the element becomes transparent
                                    // and is scaled to 0.001, so the coerced Visible does not show
                                    // it at full size before the size channel takes over.
                                    if (oldValue == Visibility.Collapsed && newValue == Visibility.Visible)
                                    {
                                        element.SetCurrentValue(UIElement.OpacityProperty, 0.0);
                                        element.LayoutTransform = new ScaleTransform(0.001, 0.001);
                                    }
                                    // Deferred to Render priority so the value returned below
                                    // takes effect first. The lambda captures oldValue, newValue
                                    // and the saved transform and opacity.
                                    element.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                                    {
                                        if (oldValue == Visibility.Collapsed && newValue == Visibility.Visible)
                                        {
                                            element.LayoutTransform = oldLayoutTransform;
                                            double maximum = GetSizeAnimationMaximum(element);
                                            // Full size along the chosen orientation: ActualWidth
                                            // or ActualHeight if nonzero, else
                                            // SizeAnimationMaximum, else Width or Height. For
                                            // example, Horizontal with ActualWidth 0, maximum NaN
                                            // and Width NaN gives NaN.
                                            double size = GetSizeAnimationOrientation(element) == Orientation.Horizontal ?
                                                element.ActualWidth >= double.Epsilon ? element.ActualWidth : (double.IsNaN(maximum) ? element.Width : maximum) :
                                                element.ActualHeight >= double.Epsilon ? element.ActualHeight : (double.IsNaN(maximum) ? element.Height : maximum);
                                            // A NaN or zero size forces a synchronous layout pass,
                                            // so ActualWidth and ActualHeight hold a laid-out size
                                            // before ExecutionState is set below.
                                            if (double.IsNaN(size) || size < double.Epsilon)
                                            {
                                                element.UpdateLayout();
                                            }
                                        }
                                        // Starting from idle: the marker is placed at the start
                                        // point, 1 when leaving Visible and 0 when entering it.
                                        if (manager.ExecutionState == EUIAnimationBehavioursExecutionState.None)
                                        {
                                            manager._OldValue = oldValue;
                                            manager._NewValue = newValue;
                                            manager.AnimationMarker = oldValue == Visibility.Visible ? 1.0 : 0.0;
                                        }
                                        else
                                        {
                                            // Already running: the previous target becomes the old
                                            // value and the marker stays where it is, so
                                            // UpdateAnimation continues from the current point.
                                            manager._OldValue = manager._NewValue;
                                            manager._NewValue = newValue;
                                        }
                                        if (oldValue == Visibility.Collapsed && newValue == Visibility.Visible)
                                        {
                                            // Restores the opacity saved before it was set to 0,
                                            // which only happens in the Collapsed to Visible case.
                                            element.SetCurrentValue(UIElement.OpacityProperty, oldOpacity);
                                        }
                                        // Set last, after the values and marker are ready: Forward
                                        // for any move to Visible, Backward for any move away from
                                        // it.
                                        manager.ExecutionState = newValue == Visibility.Visible ? EUIAnimationBehavioursExecutionState.Forward : EUIAnimationBehavioursExecutionState.Backward;
                                    }));
                                    // The element is held Visible for the whole animation; the
                                    // requested value is applied later by OnStoryboardCompleted.
                                    return Visibility.Visible;
                                }
                                else
                                {
                                    // Idle and unchanged, so the current value is kept and nothing
                                    // is scheduled.
                                    return oldValue;
                                }
                            }
                        }
                    }
                }
            }
            // Reached when the lock is held, the value is not a Visibility, the element is locked
            // or has no manager, or neither end is Visible.
            return value;
        }

        Visibility? AnimationTo
        {
            get
            {
                // Null when no storyboard is held, otherwise the pending target; CoerceVisibility
                // uses it in place of the element's Visibility.
                return _Storyboard != null ? _NewValue : null;
            }
        }

        /// <summary>
        /// A single shared instance serves every channel binding of every element.
        /// </summary>
        static IMultiValueConverter AnimationMarkerConverter
        {
            get;
        } = new AnimationMarkerConverterInt();

        /// <summary>
        /// Multiplies the marker by the full value of the animated property and works in one
        /// direction only.
        /// </summary>
        private class AnimationMarkerConverterInt : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == DependencyProperty.UnsetValue)
                {
                    return Binding.DoNothing;
                }
                else if (values == null)
                {
                    return null;
                }
                else
                {
                    // values[0] is the marker; values[1] is the full value, taken from the
                    // original binding or from a fixed source.
                    double x = (double)values[0];
                    double y = double.NaN;
                    // A failed conversion leaves y as NaN instead of throwing.
                    try
                    {
                        y = System.Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                    // A NaN full size, such as an auto Width, falls back to the third value, the
                    // ActualWidth or ActualHeight snapshot. For example, marker 0.5, Width NaN and
                    // ActualWidth 200 give 100. Opacity bindings carry only two values, so they
                    // have no fallback.
                    if (double.IsNaN(y) && values.Length == 3)
                    {
                        y = (double)values[2];
                    }
                    // With a marker of 0 the result is 0, which shrinks or hides the element
                    // fully; with 1 it is the full value.
                    return x * y;
                }
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                // The bindings only flow from the marker to the element, so converting back is
                // rejected.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Width channel: turning it on replaces Width with the marker-scaled MultiBinding, and
        /// turning it off puts the saved Width back.
        /// </summary>
        bool IsWidth
        {
            set
            {
                // Only a real change does anything, so setting the same value again, as
                // OnStoryboardCompleted does, is harmless.
                if (_IsWidth != value)
                {
                    _IsWidth = value;
                    if (_IsWidth)
                    {
                        // Turning the other channels off first restores their property and clears
                        // the shared _OriginalValue before this channel stores its own.
                        IsHeight = false;
                        IsOpacity = false;
                        var currentBinding = BindingOperations.GetBinding(_Element, FrameworkElement.WidthProperty);
                        // Saves, in order of preference, the existing binding, UnsetValue when
                        // Width has no local value, or the local Width.
                        _OriginalValue = currentBinding != null ? currentBinding : _Element.ReadLocalValue(FrameworkElement.WidthProperty) == DependencyProperty.UnsetValue ? DependencyProperty.UnsetValue : _Element.Width;
                        double maximum = (double)_Element.GetValue(SizeAnimationMaximumProperty);
                        var animationWidth = new MultiBinding()
                        {
                            Converter = AnimationMarkerConverter,
                        };
                        animationWidth.Bindings.Add(new Binding()
                        {
                            Source = this,
                            Path = new PropertyPath(AnimationMarkerProperty),
                        });
                        // Without a previous binding, a Binding with a Source and no Path yields
                        // that source itself, fixed at this moment: SizeAnimationMaximum if set,
                        // else the current Width, which may be NaN.
                        animationWidth.Bindings.Add(currentBinding ?? new Binding()
                        {
                            Source = double.IsNaN(maximum) ? _Element.Width : maximum,
                        });
                        // Snapshot of the current ActualWidth, used by the converter when the full
                        // Width is NaN.
                        animationWidth.Bindings.Add(new Binding()
                        {
                            Source = _Element.ActualWidth,
                        });
                        // Replaces whatever Width had; the saved value is what lets it be restored
                        // later.
                        BindingOperations.SetBinding(_Element, FrameworkElement.WidthProperty, animationWidth);
                    }
                    else
                    {
                        // The storyboard is stopped before Width is restored, so the marker no
                        // longer drives a binding that is about to be replaced.
                        if (_Storyboard != null)
                        {
                            _Storyboard.Stop();
                            _Storyboard = null;
                        }
                        var originalBinding = _OriginalValue as Binding;
                        if (originalBinding != null)
                        {
                            BindingOperations.SetBinding(_Element, FrameworkElement.WidthProperty, originalBinding);
                        }
                        else if (_OriginalValue == DependencyProperty.UnsetValue)
                        {
                            // Width had no local value, so clearing it returns it to styles or its
                            // default.
                            _Element.ClearValue(FrameworkElement.WidthProperty);
                        }
                        else
                        {
                            // When no binding was saved and a local Width existed, _OriginalValue
                            // holds the double stored when the channel was turned on.
                            _Element.Width = (double)_OriginalValue;
                        }
                        // The shared slot is freed for whichever channel turns on next.
                        _OriginalValue = null;
                    }
                }
            }
        }

        /// <summary>
        /// Height channel, following the same steps as IsWidth but with Height, ActualHeight and
        /// SizeAnimationMaximum.
        /// </summary>
        bool IsHeight
        {
            set
            {
                if (_IsHeight != value)
                {
                    _IsHeight = value;
                    if (_IsHeight)
                    {
                        // Turns the other channels off first, for the same reason as in IsWidth.
                        IsWidth = false;
                        IsOpacity = false;
                        var currentBinding = BindingOperations.GetBinding(_Element, FrameworkElement.HeightProperty);
                        // Saves the existing binding, UnsetValue when Height has no local value,
                        // or the local Height.
                        _OriginalValue = currentBinding != null ? currentBinding : _Element.ReadLocalValue(FrameworkElement.HeightProperty) == DependencyProperty.UnsetValue ? DependencyProperty.UnsetValue : _Element.Height;
                        double maximum = (double)_Element.GetValue(SizeAnimationMaximumProperty);
                        var animationHeight = new MultiBinding()
                        {
                            Converter = AnimationMarkerConverter,
                        };
                        animationHeight.Bindings.Add(new Binding()
                        {
                            Source = this,
                            Path = new PropertyPath(AnimationMarkerProperty),
                        });
                        // Without a previous binding, the fixed full size is SizeAnimationMaximum
                        // if set, else the current Height.
                        animationHeight.Bindings.Add(currentBinding ?? new Binding()
                        {
                            Source = double.IsNaN(maximum) ? _Element.Height : maximum,
                        });
                        // ActualHeight snapshot used by the converter when the full Height is NaN.
                        animationHeight.Bindings.Add(new Binding()
                        {
                            Source = _Element.ActualHeight,
                        });
                        BindingOperations.SetBinding(_Element, FrameworkElement.HeightProperty, animationHeight);
                    }
                    else
                    {
                        // Stops and drops the storyboard before Height is restored.
                        if (_Storyboard != null)
                        {
                            _Storyboard.Stop();
                            _Storyboard = null;
                        }
                        var originalBinding = _OriginalValue as Binding;
                        if (originalBinding != null)
                        {
                            BindingOperations.SetBinding(_Element, FrameworkElement.HeightProperty, originalBinding);
                        }
                        else if (_OriginalValue == DependencyProperty.UnsetValue)
                        {
                            _Element.ClearValue(FrameworkElement.HeightProperty);
                        }
                        else
                        {
                            // When no binding was saved and a local Height existed, _OriginalValue
                            // holds the double stored when the channel was turned on.
                            _Element.Height = (double)_OriginalValue;
                        }
                        // The shared slot is freed for whichever channel turns on next.
                        _OriginalValue = null;
                    }
                }
            }
        }

        /// <summary>
        /// Opacity channel, used for Visible and Hidden transitions; it binds only two values, so
        /// there is no actual-size fallback.
        /// </summary>
        bool IsOpacity
        {
            set
            {
                if (_IsOpacity != value)
                {
                    _IsOpacity = value;
                    if (_IsOpacity)
                    {
                        IsWidth = false;
                        IsHeight = false;
                        // The saving logic matches the size channels, applied to Opacity.
                        var currentBinding = BindingOperations.GetBinding(_Element, UIElement.OpacityProperty);
                        _OriginalValue = currentBinding != null ? currentBinding : _Element.ReadLocalValue(UIElement.OpacityProperty) == DependencyProperty.UnsetValue ? DependencyProperty.UnsetValue : _Element.Opacity;
                        var animationOpacity = new MultiBinding()
                        {
                            Converter = AnimationMarkerConverter,
                        };
                        animationOpacity.Bindings.Add(new Binding()
                        {
                            Source = this,
                            Path = new PropertyPath(AnimationMarkerProperty),
                        });
                        // Without a previous binding, the full opacity is the element's Opacity at
                        // this moment; for example, 0.8 at marker 0.5 renders as 0.4.
                        animationOpacity.Bindings.Add(currentBinding ?? new Binding()
                        {
                            Source = _Element.Opacity,
                        });
                        BindingOperations.SetBinding(_Element, UIElement.OpacityProperty, animationOpacity);
                    }
                    else
                    {
                        // Stops and drops the storyboard before Opacity is restored.
                        if (_Storyboard != null)
                        {
                            _Storyboard.Stop();
                            _Storyboard = null;
                        }
                        var originalBinding = _OriginalValue as Binding;
                        if (originalBinding != null)
                        {
                            BindingOperations.SetBinding(_Element, UIElement.OpacityProperty, originalBinding);
                        }
                        else if (_OriginalValue == DependencyProperty.UnsetValue)
                        {
                            _Element.ClearValue(UIElement.OpacityProperty);
                        }
                        else
                        {
                            // When no binding was saved and a local Opacity existed,
                            // _OriginalValue holds the double stored when the channel was turned
                            // on.
                            _Element.Opacity = (double)_OriginalValue;
                        }
                        // The shared slot is freed for whichever channel turns on next.
                        _OriginalValue = null;
                    }
                }
            }
        }

        #endregion Private Methods

        [EditorBrowsable(EditorBrowsableState.Never)]
        static UIVisibilityAnimationBehaviours()
        {
            // Any exception from AddOwner is caught and ignored, which leaves Visibility without
            // this coercion.
            try
            {
                // Adds coercion to VisibilityProperty for FrameworkElement and its subclasses, so
                // each of their Visibility writes passes through CoerceVisibility; the default
                // stays Visible.
                UIElement.VisibilityProperty.AddOwner(
                    typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(
                        Visibility.Visible,
                        null,
                        CoerceVisibility)
                );
            }
            catch (Exception) { }
        }
    }
}
