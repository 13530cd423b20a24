using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Helper to get the possibility of simple brush animations via XAML
    /// </summary>
    /// <example>
    /// <TextBlock>
    ///     <local:UIAnimatedBrushBehaviour.AnimatedBrushSettings>
    ///         <local:UIBrushAnimationSettings PropertyToAnimate="Foreground" AnimationDuration="0:0:8" /> 
    ///     </local:UIAnimatedBrushBehaviour.AnimatedBrushSettings>
    /// </TextBlock>
    internal static class UIAnimatedBrushBehaviour
    {
        /// <summary>
        /// Backing property on XAML
        /// </summary>
        public static readonly DependencyProperty AnimatedBrushSettingsProperty = DependencyProperty.RegisterAttached("AnimatedBrushSettings",
            typeof(IEnumerable<UIBrushAnimationSettings>), typeof(UIAnimatedBrushBehaviour),
            new PropertyMetadata(null, (obj, args) =>
            {
                // Only framework elements have the Loaded and Unloaded events the animations rely
                // on, so other objects are ignored.
                var sender = obj as FrameworkElement;
                if (sender == null)
                    return;

                // Clearing the settings to null returns before disposal, so the animations already
                // registered keep running.
                var settings = args.NewValue as IEnumerable<UIBrushAnimationSettings>;
                if (settings == null)
                    return;

                // Old animations are disposed before new ones are built. Otherwise, each old one
                // would keep its value-changed handler and start a second animation for the same
                // property.
                DisposeAnimations(sender);
                RegisterAnimations(sender, settings);
            }));

        /// <summary>
        /// Backing internal property for BrushAnimations property
        /// </summary>
        private static readonly DependencyProperty BrushAnimationsProperty = DependencyProperty.RegisterAttached("BrushAnimations",
            typeof(Dictionary<DependencyProperty, UIBrushAnimation>), typeof(UIAnimatedBrushBehaviour),
            new PropertyMetadata(null));
        
        /// <summary>
        /// Returns settings to animate
        /// </summary>
        /// <param name="element">Element to get settings from</param>
        /// <returns>List of settings</returns>
        public static IEnumerable<UIBrushAnimationSettings> GetAnimatedBrushSettings(DependencyObject element)
        {
            var result = (IEnumerable<UIBrushAnimationSettings>)element.GetValue(AnimatedBrushSettingsProperty);
            return result;
        }

        /// <summary>
        /// Sets settings to animate
        /// </summary>
        /// <param name="element">Element to set settings to</param>
        /// <param name="value">Value to set</param>
        public static void SetAnimatedBrushSettings(DependencyObject element, IEnumerable<UIBrushAnimationSettings> value)
        {
            element.SetValue(AnimatedBrushSettingsProperty, value);
        }

        /// <summary>
        /// Returns a list of brush animations depending on the elements settings
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static Dictionary<DependencyProperty, UIBrushAnimation> GetBrushAnimations(DependencyObject element)
        {
            var result = (Dictionary<DependencyProperty, UIBrushAnimation>)element.GetValue(BrushAnimationsProperty);
            return result;
        }

        /// <summary>
        /// Sets a list of brush animations to the target object
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        private static void SetBrushAnimations(DependencyObject element, Dictionary<DependencyProperty, UIBrushAnimation> value)
        {
            element.SetValue(BrushAnimationsProperty, value);
        }

        /// <summary>
        /// Registers a list of animations depending on the settings
        /// </summary>
        /// <param name="target">Target to be animated</param>
        /// <param name="settings">Settings</param>
        private static void RegisterAnimations(FrameworkElement target, IEnumerable<UIBrushAnimationSettings> settings)
        {
            // The dictionary is created once per element and then reused, because
            // DisposeAnimations only clears it.
            var brushAnimations = GetBrushAnimations(target);

            if (brushAnimations == null)
            {
                brushAnimations = new Dictionary<DependencyProperty, UIBrushAnimation>();
                SetBrushAnimations(target, brushAnimations);
            }

            foreach (var setting in settings)
            {
                // A property listed twice keeps only the last setting. The earlier animation is
                // replaced without being disposed, so its handlers stay attached.
                brushAnimations[setting.PropertyToAnimate] = new UIBrushAnimation(target, setting);
            }
        }

        /// <summary>
        /// Disposes all animaitons for the given target
        /// </summary>
        /// <param name="target"></param>
        private static void DisposeAnimations(DependencyObject target)
        {
            var brushAnimations = GetBrushAnimations(target);
            if (brushAnimations != null)
            {
                // Each animation is disposed before Clear, so the handlers it added to the target
                // are removed before its reference is lost.
                foreach (var kvp in brushAnimations)
                {
                    kvp.Value.Dispose();
                }
                brushAnimations.Clear();
            }
        }
    }

    /// <summary>
    /// Collection implementation for XAML use only
    /// </summary>
    internal class UIAnimatedBrushCollection : List<UIBrushAnimationSettings>
    { }

    /// <summary>
    /// Helper to get the possibility of simple brush animations via XAML
    /// </summary>
    /// <example>
    /// <TextBlock>
    ///     <local:UIAnimatedBrushBehaviour.AnimatedBrushSettings>
    ///         <local:UIBrushAnimationSettings PropertyToAnimate="Foreground" AnimationDuration="0:0:8" /> 
    ///     </local:UIAnimatedBrushBehaviour.AnimatedBrushSettings>
    /// </TextBlock>
    internal class UIBrushAnimation : IDisposable
    {
        private readonly UIBrushAnimationSettings _Settings;
        private IDisposable _ChangeRegistration;
        private FrameworkElement _Target;
        private System.Windows.Media.SolidColorBrush _LastBrush;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="target">Target</param>
        /// <param name="settings">Settings</param>
        public UIBrushAnimation(FrameworkElement target, UIBrushAnimationSettings settings)
        {
            // The constructor registers straight away, so both arguments must be non-null before
            // Register runs.
            _Target = target ?? throw new ArgumentNullException(nameof(target));
            _Settings = settings ?? throw new ArgumentNullException(nameof(settings));

            Register();
        }

        /// <summary>
        /// Dtor
        /// </summary>
        ~UIBrushAnimation()
        {
            // The finalizer also calls Dispose. That runs the unregister action on the finalizer
            // thread, while the target may still be set.
            Dispose();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Dispose can be called more than once: the registration is nulled, and a null target
            // makes Unregister return early.
            _ChangeRegistration?.Dispose();
            _ChangeRegistration = null;
            if (_Target != null)
            {
                _Target.Loaded -= SourceOnLoaded;
                _Target.Unloaded -= SourceOnUnloaded;
            }
            _Target = null;
        }

        /// <summary>
        /// Enables the animating event and starts animating
        /// </summary>
        private void Register()
        {
            // Before the element loads, only the Loaded hook is set. The value-changed handler is
            // attached on the first load.
            if (!_Target.IsLoaded)
            {
                _Target.Loaded += SourceOnLoaded;
                return;
            }

            var propertyDescriptor = DependencyPropertyDescriptor.FromProperty(_Settings.PropertyToAnimate, _Target.GetType());
            propertyDescriptor.AddValueChanged(_Target, PropertyToAnimateChanged);
            _Target.Unloaded += SourceOnUnloaded;
            // This brush is where the first fade starts. A non-solid brush leaves it null, so the
            // next change only records the new brush.
            _LastBrush = _Target.GetValue(_Settings.PropertyToAnimate) as System.Windows.Media.SolidColorBrush;

            // Disposing this runs Unregister, which removes the value-changed handler. Unload and
            // Dispose both go through it.
            _ChangeRegistration = new Disposable(Unregister);
        }

        /// <summary>
        /// Event handler to listen to unload events() of the RoutedEvent.
        /// If the given VisualElement gets unloaded, the event must be 
        /// removed. Otherwise a memory leak occours, because the garbage collector
        /// could not delete the event handler.
        /// </summary>
        /// <param name="_1">_1</param>
        /// <param name="_2">_2</param>
        private void SourceOnUnloaded(object _1, RoutedEventArgs _2)
        {
            // Handlers are swapped so that reloading the element calls Register again, which
            // attaches the value-changed handler anew.
            _Target.Unloaded -= SourceOnUnloaded;
            _Target.Loaded += SourceOnLoaded;

            _ChangeRegistration?.Dispose();
            _ChangeRegistration = null;
        }

        /// <summary>
        /// Event handler to listen to load events of the RoutedEvent.
        /// </summary>
        /// <param name="_1">_1</param>
        /// <param name="_2">_2</param>
        private void SourceOnLoaded(object _1, RoutedEventArgs _2)
        {
            // Register adds Unloaded again when the element is loaded, so no Unloaded handler is
            // attached here and it runs only once on the next unload.
            _Target.Unloaded -= SourceOnUnloaded;
            _Target.Loaded -= SourceOnLoaded;

            Register();
        }

        /// <summary>
        /// Disables the animating event
        /// </summary>
        private void Unregister()
        {
            // Dispose nulls the target, so this returns when the animation has been disposed.
            if (_Target == null)
                return;

            var propertyDescriptor = DependencyPropertyDescriptor.FromProperty(_Settings.PropertyToAnimate, _Target.GetType());
            propertyDescriptor.RemoveValueChanged(_Target, PropertyToAnimateChanged);
            // Clearing the brush makes the first change after a reload record the brush without
            // animating.
            _LastBrush = null;
        }

        /// <summary>
        /// Callback for the PropertyChanged to animate
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="a">Event args</param>
        private void PropertyToAnimateChanged(object sender, EventArgs a)
        {
            var target = sender as DependencyObject;
            if (target == null)
                return;

            // A null value is ignored. Any brush other than a SolidColorBrush throws from inside
            // the change notification.
            var currentTargetBrush = target.GetValue(_Settings.PropertyToAnimate);
            if (currentTargetBrush is System.Windows.Media.SolidColorBrush brush)
            {
                AnimateSolidColorBrush(brush, target);
            }
            else if(currentTargetBrush != null)
            {
                throw UIExceptions.ThrowUINotSupportedTypeForAnimationException(_Settings.PropertyToAnimate);
            }
        }

        /// <summary>
        /// Animates <see cref="System.Windows.Media.SolidColorBrush"/>es
        /// </summary>
        /// <param name="currentTargetBrush">The current target color</param>
        /// <param name="target">The target object</param>
        private void AnimateSolidColorBrush(System.Windows.Media.SolidColorBrush currentTargetBrush, DependencyObject target)
        {
            //-----------------------------------------------------------?
            // This is the first set. Last one does not exist, so exit. ?
            //-----------------------------------------------------------?
            if (currentTargetBrush == null)
                return;

            //---------------------------------------------------?
            // This is only reachable if already changed before. ?
            //---------------------------------------------------?
            if (_LastBrush == null)
            {
                // With no previous brush there is no start colour, so this change is only
                // recorded.
                _LastBrush = currentTargetBrush;
                return;
            }

            //---------------------------?
            // Sets up the new animation. ?
            //---------------------------?
            if (_Settings.AnimationDuration.TotalMilliseconds > 0 && _LastBrush.Color != currentTargetBrush.Color)
            {
                //------------------------------------------------?
                // Create new temp brush based on the last brush. ?
                //------------------------------------------------?
                var tempBrush = new System.Windows.Media.SolidColorBrush(_LastBrush.Color);

                //--------------------------------------------------------------------?
                // Create animation to animate temp brush from the last to the new?
                // color.                                                            ?
                //--------------------------------------------------------------------?
                var animation = new System.Windows.Media.Animation.ColorAnimation(_LastBrush.Color, currentTargetBrush.Color, _Settings.AnimationDuration);
                // BeginTime is set to a 10 ms delay, so the fade from the old to the new colour
                // starts just after the property is set. Freezing the animation makes it
                // unchangeable before use.
                animation.EasingFunction = _Settings.AnimationEasingFunction;
                // For example, with a duration of 0:0:8, the colour starts changing 10 ms after
                // this point and reaches the new colour 8 s later.
                animation.BeginTime = TimeSpan.FromMilliseconds(10);
                // A frozen animation can't be changed later, so the settings must be final at this
                // point.
                animation.Freeze();

                //-------------------------------------------------------------------------?
                // Set the temp brush to the target to avoid endless animation-call-loop  ?
                // by setting the property.                                               ?
                //-------------------------------------------------------------------------?
                target.SetCurrentValue(_Settings.PropertyToAnimate, tempBrush);
                
                //----------------------------------------?
                // Sets the new last brush to the tempo.  ?
                // The last brush will be replaced at the ?
                // end of this animation.                 ?
                //----------------------------------------?
                _LastBrush = tempBrush;

                //---------------------?
                // Start the animation ?
                //---------------------?
                tempBrush.BeginAnimation(System.Windows.Media.SolidColorBrush.ColorProperty, animation);
            }
            else 
            {
                //------------------------?
                // Do not start animation ?
                //------------------------?
                _LastBrush = currentTargetBrush;
            }
        }

        /// <summary>
        /// Implementation of the dispose pattern for <see cref="Register"/>
        /// </summary>
        private class Disposable : IDisposable
        {
            /// <summary>
            /// <see cref="Action"/> to execute as Dispose()
            /// </summary>
            private readonly Action _DisposeAction;

            /// <summary>
            /// Ctor
            /// </summary>
            /// <param name="disposeAction">Action to execute</param>
            public Disposable(Action disposeAction)
            {
                // A null action is rejected here, so Dispose never calls a null delegate.
                _DisposeAction = disposeAction ?? throw new ArgumentNullException(nameof(disposeAction));
            }

            /// <inheritdoc />
            public void Dispose() => _DisposeAction();
        }
    }
}
