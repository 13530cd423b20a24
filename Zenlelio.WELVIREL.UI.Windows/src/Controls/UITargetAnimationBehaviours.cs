using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    ///     Represents an abstract animation behaviour for an element that animates a DependencyProperty.
    /// </summary>
    public abstract class UITargetAnimationBehaviours : UIPrimitiveAnimationBehaviours
    {
        /// <summary>
        /// Shared by every element that uses these behaviours, with at most one notifier per
        /// element. The TargetProperty callback keeps that count by disposing and removing the old
        /// entry before adding a new one. Entries whose Source is null are pruned at the same time.
        /// </summary>
        private static readonly List<DependencyPropertyChangedNotifier<FrameworkElement, object>>
            _TargetNotifiers = new List<DependencyPropertyChangedNotifier<FrameworkElement, object>>();

        /// <summary>
        ///     Initializes the <see cref="UITargetAnimationBehaviours" /> class.
        /// </summary>
        /// <param name="element">The associated element.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected UITargetAnimationBehaviours(FrameworkElement element) :
            base(element)
        {
        }

        /// <summary>
        ///     Gets a duration of enter action of animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The duration.</returns>
        [Category(@"UI")]
        [Description(@"Gets a duration of enter action of animation.")]
        public static TimeSpan GetEnterDuration(FrameworkElement element)
        {
            // All the Get and Set accessors reject a null element, because the value lives on that
            // element.
            if (element == null) throw new ArgumentNullException(nameof(element));

            return (TimeSpan) element.GetValue(EnterDurationProperty);
        }

        /// <summary>
        ///     Sets a duration of enter action of animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The duration.</param>
        [Category(@"UI")]
        [Description(@"Sets a duration of enter action of animation.")]
        public static void SetEnterDuration(FrameworkElement element, TimeSpan value)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            element.SetValue(EnterDurationProperty, value);
        }

        /// <summary>
        ///     Identifies the EnterDuration attached property.
        /// </summary>
        public static readonly DependencyProperty EnterDurationProperty =
            DependencyProperty.RegisterAttached(
                @"EnterDuration",
                typeof(TimeSpan),
                typeof(UITargetAnimationBehaviours),
                new FrameworkPropertyMetadata(
                    TimeSpan.Zero,
                    (o, args) =>
                    {
                        FrameworkElement element = o as FrameworkElement;
                        // GetManager returns null while no behaviour is attached, so a value set
                        // early is stored on the element and is only acted on when a later Update
                        // reads it.
                        if (element != null) GetManager<UITargetAnimationBehaviours>(element)?.Update();
                    }
                )
            );

        /// <summary>
        ///     Gets an easing function of enter action of animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The easing function.</returns>
        [Category(@"UI")]
        [Description(@"Gets an easing function of enter action of animation.")]
        public static EasingFunctionBase GetEnterEasingFunction(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            return (EasingFunctionBase) element.GetValue(EnterEasingFunctionProperty);
        }

        /// <summary>
        ///     Sets an easing function of enter action of animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The easing function.</param>
        [Category(@"UI")]
        [Description(@"Sets an easing function of enter action of animation.")]
        public static void SetEnterEasingFunction(FrameworkElement element, EasingFunctionBase value)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            element.SetValue(EnterEasingFunctionProperty, value);
        }

        /// <summary>
        ///     Identifies the EnterEasingFunction attached property.
        /// </summary>
        public static readonly DependencyProperty EnterEasingFunctionProperty =
            DependencyProperty.RegisterAttached(
                @"EnterEasingFunction",
                typeof(EasingFunctionBase),
                typeof(UITargetAnimationBehaviours),
                new FrameworkPropertyMetadata(
                    null,
                    (o, args) =>
                    {
                        if (o is FrameworkElement element)
                            GetManager<UITargetAnimationBehaviours>(element)?.Update();
                    }
                )
            );

        /// <summary>
        ///     Gets the animation's execution state.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The execution state.</returns>
        [Category(@"UI")]
        [Description(@"Gets the animation's execution state.")]
        public static EUIAnimationBehavioursExecutionState GetExecutionState(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            return (EUIAnimationBehavioursExecutionState) element.GetValue(ExecutionStateProperty);
        }

        /// <summary>
        ///     Sets the animation's execution state.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The execution state.</param>
        [Category(@"UI")]
        [Description(@"Sets the animation's execution state.")]
        public static void SetExecutionState(FrameworkElement element, EUIAnimationBehavioursExecutionState value)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            element.SetValue(ExecutionStateProperty, value);
        }

        /// <summary>
        ///     Identifies the ExecutionState attached property.
        /// </summary>
        public static readonly DependencyProperty ExecutionStateProperty =
            DependencyProperty.RegisterAttached(
                @"ExecutionState",
                typeof(EUIAnimationBehavioursExecutionState),
                typeof(UITargetAnimationBehaviours),
                new FrameworkPropertyMetadata(
                    EUIAnimationBehavioursExecutionState.None,
                    (o, args) =>
                    {
                        if (o is FrameworkElement element)
                        {
                            var behaviours = GetManager<UITargetAnimationBehaviours>(element);
                            // The new value is read as a nullable enum. GetValueOrDefault gives
                            // the enum's default when the value cannot be read that way. The
                            // property registration makes None the attached default.
                            if (behaviours != null)
                                behaviours.ExecutionState =
                                    (args.NewValue as EUIAnimationBehavioursExecutionState?).GetValueOrDefault();
                        }
                    }
                )
            );

        /// <summary>
        ///     Gets a duration of exit action of animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The duration.</returns>
        [Category(@"UI")]
        [Description(@"Gets a duration of exit action of animation.")]
        public static TimeSpan GetExitDuration(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            return (TimeSpan) element.GetValue(ExitDurationProperty);
        }

        /// <summary>
        ///     Sets a duration of exit action of animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The duration.</param>
        [Category(@"UI")]
        [Description(@"Sets a duration of exit action of animation.")]
        public static void SetExitDuration(FrameworkElement element, TimeSpan value)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            element.SetValue(ExitDurationProperty, value);
        }

        /// <summary>
        ///     Identifies the ExitDuration attached property.
        /// </summary>
        public static readonly DependencyProperty ExitDurationProperty =
            DependencyProperty.RegisterAttached(
                @"ExitDuration",
                typeof(TimeSpan),
                typeof(UITargetAnimationBehaviours),
                new FrameworkPropertyMetadata(
                    TimeSpan.Zero,
                    (o, args) =>
                    {
                        if (o is FrameworkElement element)
                            GetManager<UITargetAnimationBehaviours>(element)?.Update();
                    }
                )
            );

        /// <summary>
        ///     Gets an easing function of exit action of animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The easing function.</returns>
        [Category(@"UI")]
        [Description(@"Gets an easing function of exit action of animation.")]
        public static EasingFunctionBase GetExitEasingFunction(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            return (EasingFunctionBase) element.GetValue(ExitEasingFunctionProperty);
        }

        /// <summary>
        ///     Sets an easing function of exit action of animation.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The easing function.</param>
        [Category(@"UI")]
        [Description(@"Sets an easing function of exit action of animation.")]
        public static void SetExitEasingFunction(FrameworkElement element, EasingFunctionBase value)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            element.SetValue(ExitEasingFunctionProperty, value);
        }

        /// <summary>
        ///     Identifies the ExitEasingFunction attached property.
        /// </summary>
        public static readonly DependencyProperty ExitEasingFunctionProperty =
            DependencyProperty.RegisterAttached(
                @"ExitEasingFunction",
                typeof(EasingFunctionBase),
                typeof(UITargetAnimationBehaviours),
                new FrameworkPropertyMetadata(
                    null,
                    (o, args) =>
                    {
                        if (o is FrameworkElement element)
                            GetManager<UITargetAnimationBehaviours>(element)?.Update();
                    }
                )
            );

        /// <summary>
        ///     Gets the target initializer.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The target initializer.</returns>
        [Category(@"UI")]
        [Description(@"Gets the target initializer.")]
        public static UIAnimationBehavioursTargetInitializerType GetTargetInitializer(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            return (UIAnimationBehavioursTargetInitializerType) element.GetValue(TargetInitializerProperty);
        }

        /// <summary>
        ///     Sets the target initializer.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The target initializer.</param>
        [Category(@"UI")]
        [Description(@"Sets the target initializer.")]
        public static void SetTargetInitializer(FrameworkElement element, UIAnimationBehavioursTargetInitializerType value)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            element.SetValue(TargetInitializerProperty, value);
        }

        /// <summary>
        ///     Identifies the TargetInitializer attached property.
        /// </summary>
        public static readonly DependencyProperty TargetInitializerProperty =
            DependencyProperty.RegisterAttached(
                @"TargetInitializer",
                typeof(UIAnimationBehavioursTargetInitializerType),
                typeof(UITargetAnimationBehaviours),
                new FrameworkPropertyMetadata(
                    null,
                    (o, args) =>
                    {
                        // Changing the initializer after the start does not rerun it. It is
                        // invoked only in OnElementLoaded.
                        if (o is FrameworkElement element)
                            GetManager<UITargetAnimationBehaviours>(element)?.Update();
                    }
                )
            );

        /// <summary>
        ///     Gets a path that describe the dependency property to be animated.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The property path.</returns>
        [Category(@"UI")]
        [Description(@"Gets a path that describe the dependency property to be animated.")]
        public static PropertyPath GetTargetProperty(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            return (PropertyPath) element.GetValue(TargetPropertyProperty);
        }

        /// <summary>
        ///     Sets a path that describe the dependency property to be animated.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The property path.</param>
        [Category(@"UI")]
        [Description(@"Sets a path that describe the dependency property to be animated.")]
        public static void SetTargetProperty(FrameworkElement element, PropertyPath value)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            element.SetValue(TargetPropertyProperty, value);
        }

        /// <summary>
        ///     Identifies the TargetProperty attached property.
        /// </summary>
        public static readonly DependencyProperty TargetPropertyProperty =
            DependencyProperty.RegisterAttached(
                @"TargetProperty",
                typeof(PropertyPath),
                typeof(UITargetAnimationBehaviours),
                new FrameworkPropertyMetadata(
                    null,
                    (o, args) =>
                    {
                        // Any change to TargetProperty, including one to null, rebuilds this
                        // element's notifier, so the list never keeps a notifier bound to a stale
                        // path.
                        if (o is FrameworkElement element)
                        {
                            // Unregister removed targets.
                            _TargetNotifiers
                                .Select((cn, i) => new {cn, i})
                                .Where(p => p.cn.Source == null || p.cn.Source == element)
                                .OrderByDescending(p => p.i)
                                .ToList()
                                .ForEach(
                                    p =>
                                    {
                                        // The matches are materialized with ToList and walked in
                                        // descending index order. That way each RemoveAt leaves
                                        // the indices still waiting to be removed unchanged.
                                        // Walking in ascending order would shift later entries and
                                        // remove the wrong ones.
                                        p.cn.Dispose();
                                        _TargetNotifiers.RemoveAt(p.i);
                                    }
                                );

                            // Register added targets.
                            if (args.NewValue is PropertyPath propertyPath)
                                _TargetNotifiers.Add(
                                    new DependencyPropertyChangedNotifier<FrameworkElement, object>(
                                        element, propertyPath, BindingMode.TwoWay));
                            // Update runs only after the new notifier is registered, so the
                            // manager sees the new path and its TryGet/TrySet calls find the
                            // current notifier.
                            GetManager<UITargetAnimationBehaviours>(element)?.Update();
                        }
                    }
                )
            );

        /// <summary>
        ///     Gets the start time of the animation in the storyboard for forward execution.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The start time.</returns>
        [Category(@"UI")]
        [Description(@"Gets the start time of the animation in the storyboard for forward execution.")]
        public static TimeSpan? GetEnterBeginTime(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            return (TimeSpan?) element.GetValue(EnterBeginTimeProperty);
        }

        /// <summary>
        ///     Sets the start time of the animation in the storyboard for forward execution.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The start time.</param>
        [Category(@"UI")]
        [Description(@"Sets the start time of the animation in the storyboard for forward execution.")]
        public static void SetEnterBeginTime(FrameworkElement element, TimeSpan? value)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            element.SetValue(EnterBeginTimeProperty, value);
        }

        /// <summary>
        ///     Identifies the EnterBeginTime attached property.
        /// </summary>
        public static readonly DependencyProperty EnterBeginTimeProperty =
            DependencyProperty.RegisterAttached(
                @"EnterBeginTime",
                typeof(TimeSpan?),
                typeof(UITargetAnimationBehaviours),
                new FrameworkPropertyMetadata(
                    TimeSpan.Zero,
                    (o, args) =>
                    {
                        FrameworkElement element = o as FrameworkElement;
                        // EnterBeginTime and ExitBeginTime are nullable but default to
                        // TimeSpan.Zero, so an unset begin time reads as zero. A null value
                        // appears only when it is set explicitly.
                        if (element != null) GetManager<UITargetAnimationBehaviours>(element)?.Update();
                    }
                )
            );

        /// <summary>
        ///     Gets the start time of the animation in the storyboard for backward execution.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The start time.</returns>
        [Category(@"UI")]
        [Description(@"Gets the start time of the animation in the storyboard for backward execution.")]
        public static TimeSpan? GetExitBeginTime(FrameworkElement element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            return (TimeSpan?) element.GetValue(ExitBeginTimeProperty);
        }

        /// <summary>
        ///     Sets the start time of the animation in the storyboard for backward execution.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The start time.</param>
        [Category(@"UI")]
        [Description(@"Sets the start time of the animation in the storyboard for backward execution.")]
        public static void SetExitBeginTime(FrameworkElement element, TimeSpan? value)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));

            element.SetValue(ExitBeginTimeProperty, value);
        }

        /// <summary>
        ///     Identifies the ExitBeginTime attached property.
        /// </summary>
        public static readonly DependencyProperty ExitBeginTimeProperty =
            DependencyProperty.RegisterAttached(
                @"ExitBeginTime",
                typeof(TimeSpan?),
                typeof(UITargetAnimationBehaviours),
                new FrameworkPropertyMetadata(
                    TimeSpan.Zero,
                    (o, args) =>
                    {
                        if (o is FrameworkElement element)
                            GetManager<UITargetAnimationBehaviours>(element)?.Update();
                    }
                )
            );

        /// <summary>
        /// Records that Loaded has already been subscribed. It is guarded in Update.
        /// </summary>
        private bool _IsInit;

        /// <summary>
        ///     Gets whether the animation behaviour is ready to be started and initialized.
        /// </summary>
        /// <returns>Returns whether the animation behaviour is ready to be started and initialized.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected abstract bool GetIsReadyToStart();

        /// <summary>
        /// The first call that finds the behaviour ready and TargetProperty set only arms the
        /// Loaded handler and skips base.Update. Every other call, before or after that one, goes
        /// to base.Update.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override void Update()
        {
            // Allow animation to start?
            if (!_IsInit && GetIsReadyToStart() && GetTargetProperty(_Element) != null)
            {
                // This flag is set once and never cleared, so Loaded is subscribed at most once
                // per behaviour instance, however often Update runs.
                _IsInit = true;
                _Element.Loaded += OnElementLoaded;
            }
            else
            {
                base.Update();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override DependencyObject GetTarget()
        {
            // The element itself is the animation target. The animated property comes from its
            // TargetProperty path.
            return _Element;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override PropertyPath GetTargetProperty()
        {
            // Reads the attached TargetProperty of the associated element. While it is null,
            // Update never arms the Loaded start.
            return GetTargetProperty(_Element);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override TimeSpan? GetBeginTimeProperty()
        {
            // Only Forward uses the enter begin time. Every other state, including None, uses the
            // exit begin time.
            return ExecutionState == EUIAnimationBehavioursExecutionState.Forward
                ? GetEnterBeginTime(_Element)
                : GetExitBeginTime(_Element);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool TryGetTargetValue<T>(out T value)
        {
            value = default(T);
            // The notifier for this element is found by its Source. When TargetProperty was never
            // set or was cleared to null, no notifier exists and the method returns false.
            var tn = _TargetNotifiers.FirstOrDefault(cn => cn.Source == _Element);
            if (tn != null)
            {
                // True means a notifier exists, not that the value has type T. If the current
                // value is null or another type, value stays default(T) and the method still
                // returns true.
                if (tn.Value is T targetValue) value = targetValue;
                return true;
            }

            return false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool TrySetTargetValue<T>(T value)
        {
            // Returns false when this element has no notifier, or when writing through the two-way
            // notifier throws. The exception is swallowed, so a caller learns of the failure only
            // from the false result.
            var tn = _TargetNotifiers.FirstOrDefault(cn => cn.Source == _Element);
            if (tn != null)
                try
                {
                    tn.Value = value;
                    return true;
                }
                catch (Exception)
                {
                    // Ignore...
                }

            return false;
        }

        /// <summary>
        ///     Starts animation when the associated element is loaded.
        /// </summary>
        /// <param name="sender">The associated element (sender) is invoking this handler.</param>
        /// <param name="args">The event data.</param>
        private void OnElementLoaded(object sender, RoutedEventArgs args)
        {
            // The handler unsubscribes itself, so the initial start runs only on the first Loaded.
            // Reloading the element, for example after it is re-parented, does not start it again.
            _Element.Loaded -= OnElementLoaded;

            // The attached state is read at load time. A value set before loading, while the
            // manager could not start yet, takes effect here.
            var executionState = GetExecutionState(_Element);
            // The initializer runs before ExecutionState is assigned, so it can set the target's
            // starting value before any animation begins. When no initializer is set, this step is
            // skipped.
            GetTargetInitializer(_Element)?.Invoke(_Element, GetTargetProperty(_Element), executionState);
            // Assigning the state starts the animation. It must come after the initializer step
            // above.
            ExecutionState = executionState;
        }
    }
}
