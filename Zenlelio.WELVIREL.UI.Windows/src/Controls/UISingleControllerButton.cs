/*
 * A WPF control that wraps a templated repeat button and turns presses on it into Start and End
 * calls on a typed Command. Left mouse button and Space key presses both drive these calls. The
 * static constructor registers the dependency properties, and Delay and Interval take their
 * defaults from the system keyboard settings. Icon and IconAppearance are copied onto the template
 * part as attached UIIconControl values. Initialize and Release are reached through
 * IUILifeCycleManagedControl. Initialize applies deferred values, finds the part, hooks its
 * preview events and re-sends icon values set before the part existed, and Release unhooks those
 * events.
 */
using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Templates must contain a UIRepeatButton with this name, because Initialize throws
    /// InvalidOperationException when the part is missing.
    /// </summary>
    [TemplatePart(Name = RepeatButtonName, Type = typeof(UIRepeatButton))]
    public class UISingleControllerButton : Control, IUILifeCycleManagedControl
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string RepeatButtonName = "PART_RepeatButton";
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerDefault
        {
            BgFill,
            BgStroke,
            Icn,
            Warning,
            Error
        };

        /// <summary>
        /// Stays null until Initialize finds the template part, so the icon callbacks and event
        /// handlers all check it before use.
        /// </summary>
        private UIRepeatButton _RepeatButton;

        public static readonly DependencyProperty IconProperty;

        public static readonly DependencyProperty IconAppearanceProperty;

        public static readonly DependencyProperty DelayProperty;
        public static readonly DependencyProperty IntervalProperty;
        public static readonly DependencyProperty SeverityProperty;

        public static readonly DependencyProperty CommandProperty;

        /// <summary>
        /// Registers every dependency property once per type; the Icon change callback only
        /// forwards the value through OnIconChanged.
        /// </summary>
        static UISingleControllerButton()
        {
            /// public properties

            IconProperty =
                DependencyProperty.Register(
                    "Icon", typeof(UIIconBase), typeof(UISingleControllerButton),
                    new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure,
                    (d, args) => ( d as UISingleControllerButton)?.OnIconChanged(args.NewValue as UIIconBase)));

            // AffectsRender asks for a redraw on change, and the callback forwards the new
            // appearance to the template part.
            IconAppearanceProperty =
                DependencyProperty.Register(
                    "IconAppearance", typeof(UIIconAppearanceBase), typeof(UISingleControllerButton),
                    new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
                    (d, args) => (d as UISingleControllerButton)?.OnIconAppearanceChanged(args.NewValue as UIIconAppearanceBase)));

            // The validator accepts zero and rejects negative values, so a zero delay is legal.
            DelayProperty = 
                DependencyProperty.Register(
                    "Delay", typeof(int), typeof(UISingleControllerButton), 
                    new FrameworkPropertyMetadata(GetKeyboardDelay()),
                    new ValidateValueCallback((value) => ((int)value) >= 0));

            // Unlike Delay, the validator requires a strictly positive Interval, so zero is
            // rejected.
            IntervalProperty = 
                DependencyProperty.Register(
                    "Interval", typeof(int), typeof(UISingleControllerButton), 
                    new FrameworkPropertyMetadata(GetKeyboardSpeed()),
                    new ValidateValueCallback((value) => ((int)value) > 0));

            SeverityProperty =
                DependencyProperty.Register(
                    "Severity", typeof(EUISeverity), typeof(UISingleControllerButton),
                    new PropertyMetadata(EUISeverity.None));

            // Each value passes through CoerceCommand, so the stored value is whatever the
            // lifecycle management returns for it.
            CommandProperty =
                DependencyProperty.Register(
                    "Command", typeof(ICommand<EUICommandType>), typeof(UISingleControllerButton),
                    new PropertyMetadata(null, null, CoerceCommand));

            // Lets the theme style keyed by this type supply the template that holds
            // PART_RepeatButton.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(UISingleControllerButton),
                new FrameworkPropertyMetadata(
                    typeof(UISingleControllerButton)));
        }

        public UISingleControllerButton()
        {
            // Created before any property can be coerced, since CoerceCommand reaches the instance
            // through LifeCycleManagement.
            this.LifeCycleManagement = new UILifeCycleManagement<UISingleControllerButton>(this);
        }

        public UIIconBase Icon
        {
            get { return (UIIconBase)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets a preset for the icon appearance
        /// </summary>
        [Category("UI"), Description("Gets or sets a preset for the icon appearance")]
        public UIIconAppearanceBase IconAppearance
        {
            get { return (UIIconAppearanceBase)GetValue(IconAppearanceProperty); }
            set { SetValue(IconAppearanceProperty, value); }
        }

        public int Delay
        {
            get { return (int)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        public int Interval
        {
            get { return (int)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        public EUISeverity Severity
        {
            get { return (EUISeverity)GetValue(SeverityProperty); }
            set { SetValue(SeverityProperty, value); }
        }

        public ICommand<EUICommandType> Command
        {
            get { return (ICommand<EUICommandType>)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        #region overrides for IUILifeCycleManagedControl
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new UIFrameworkElementAutomationPeer(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            (LifeCycleManagement as UILifeCycleManagement<UISingleControllerButton>)?.OnApplyTemplate();
        }
        #endregion region

        /// <summary>
        /// Deferred values are applied before the part lookup. The icon values are re-sent at the
        /// end because OnIconChanged and OnIconAppearanceChanged drop changes while _RepeatButton
        /// is null. Only values whose source is not Default are re-sent, so an unset property does
        /// not push null onto the button.
        /// </summary>
        protected virtual void Initialize()
        {
            LifeCycleManagement.ApplyAndPopAllDeferredValues();

            _RepeatButton = GetTemplateChild(RepeatButtonName) as UIRepeatButton;

            if (_RepeatButton == null)
            {
                throw new InvalidOperationException("The part control PART_RepeatButton could not be found in the template.");
            }

            _RepeatButton.PreviewMouseLeftButtonDown += OnRepeatButtonMouseLeftButtonDown;
            _RepeatButton.PreviewMouseLeftButtonUp += OnRepeatButtonMouseLeftButtonUp;
            _RepeatButton.PreviewKeyDown += OnRepeatButtonPreviewKeyDown;
            _RepeatButton.PreviewKeyUp += OnRepeatButtonPreviewKeyUp;

            if (DependencyPropertyHelper.GetValueSource(this, IconProperty).BaseValueSource !=
                BaseValueSource.Default)
            {
                OnIconChanged(Icon);
            }

            if (DependencyPropertyHelper.GetValueSource(this, IconAppearanceProperty).BaseValueSource !=
                BaseValueSource.Default)
            {
                OnIconAppearanceChanged(IconAppearance);
            }
        }

        /// <summary>
        /// Only detaches the handlers; _RepeatButton keeps its reference, so icon changes after
        /// Release still reach the button.
        /// </summary>
        protected virtual void Release()
        {
            if (_RepeatButton != null)
            {
                _RepeatButton.PreviewMouseLeftButtonDown -= OnRepeatButtonMouseLeftButtonDown;
                _RepeatButton.PreviewMouseLeftButtonUp -= OnRepeatButtonMouseLeftButtonUp;
                _RepeatButton.PreviewKeyDown -= OnRepeatButtonPreviewKeyDown;
                _RepeatButton.PreviewKeyUp -= OnRepeatButtonPreviewKeyUp;
            }
        }

        void IUILifeCycleManagedControl.Initialize()
        {
            this.Initialize();
        }

        void IUILifeCycleManagedControl.Release()
        {
            this.Release();
        }

        #region event handlers

        /// <summary>
        /// Space release ends the action only while the repeat button holds keyboard focus, and End
        /// runs without a CanExecute check.
        /// </summary>
        private void OnRepeatButtonPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Space) { return; }

            if (_RepeatButton != null && _RepeatButton.IsKeyboardFocused)
            {
                Command?.Execute(EUICommandType.End);
            }
        }

        private void OnRepeatButtonPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Auto-repeated key-down events are ignored, so holding Space sends Start once per
            // physical press.
            if (e.Key != Key.Space || ((e.KeyStates & KeyStates.Down) != KeyStates.Down) || e.IsRepeat) { return; }

            if (_RepeatButton != null && _RepeatButton.IsEnabled)
            {
                if (Command?.CanExecute(EUICommandType.Start) == true)
                {
                    Command.Execute(EUICommandType.Start);
                }
            }
        }

        #endregion events

        /// <summary>
        /// Returns null when d is not this control; otherwise the value returned by
        /// PushDeferredValue becomes the coerced Command.
        /// </summary>
        private static object CoerceCommand(DependencyObject d, object baseValue)
        {
            return (d as UISingleControllerButton)?.LifeCycleManagement.PushDeferredValue<object>(CommandProperty, baseValue, -1);
        }

        /// <summary>
        /// A null icon is replaced with this control's own attached UIIconControl icon when the
        /// button's current value is inherited. Otherwise null is set on the button as a local
        /// value.
        /// </summary>
        private void OnIconChanged(UIIconBase newValue)
        {
            if (_RepeatButton != null)
            {
                if(newValue == null)
                {
                    if (DependencyPropertyHelper.GetValueSource(_RepeatButton, UIIconControl.IconProperty).BaseValueSource ==
                    BaseValueSource.Inherited)
                    {
                        newValue = UIIconControl.GetIcon(this);
                    }
                }

                UIIconControl.SetIcon(_RepeatButton, newValue);
            }
        }

        /// <summary>
        /// Follows the same rule as OnIconChanged: null becomes this control's attached appearance
        /// only when the button's appearance is currently inherited.
        /// </summary>
        private void OnIconAppearanceChanged(UIIconAppearanceBase newValue)
        {
            if(_RepeatButton != null)
            {
                if(newValue == null)
                {
                    if (DependencyPropertyHelper.GetValueSource(_RepeatButton, UIIconControl.IconAppearanceProperty).BaseValueSource ==
                    BaseValueSource.Inherited)
                    {
                        newValue = UIIconControl.GetIconAppearance(this);
                    }
                }

                UIIconControl.SetIconAppearance(_RepeatButton, newValue);
            }
        }

        /// <summary>
        /// Start requires both an enabled button and a CanExecute result of true; a null Command
        /// does nothing.
        /// </summary>
        private void OnRepeatButtonMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_RepeatButton?.IsEnabled == true)
            {
                if (Command?.CanExecute(EUICommandType.Start) == true)
                {
                    Command.Execute(EUICommandType.Start);
                }
            }
        }

        /// <summary>
        /// End is sent only while the button holds mouse capture, so releasing the button over it
        /// after a press elsewhere sends nothing.
        /// </summary>
        private void OnRepeatButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_RepeatButton?.IsMouseCaptured == true)
            {
                Command?.Execute(EUICommandType.End);
            }
        }

        /// <summary>
        /// Maps the system setting 0 to 3 onto 250 to 1000 milliseconds, and treats out-of-range
        /// values as 0. For example, a setting of 1 gives (1+1)*250 = 500.
        /// </summary>
        internal static int GetKeyboardDelay()
        {
            var delay = SystemParameters.KeyboardDelay;
            if (delay < 0 || delay > 3)
            {
                delay = 0;
            }

            return (delay + 1) * 250;
        }

        /// <summary>
        /// Maps the system setting 0 to 31 onto 400 down to 33 milliseconds, and treats
        /// out-of-range values as 31. For example, 15 gives (16*367)/31 = 189 in integer division,
        /// plus 33, which is 222.
        /// </summary>
        internal static int GetKeyboardSpeed()
        {
            var speed = SystemParameters.KeyboardSpeed;
            if (speed < 0 || speed > 31)
            {
                speed = 31;
            }

            return ((31 - speed) * 367) / 31 + 33;
        }

        /// <summary>
        /// Set only in the constructor, so it is never null once construction completes.
        /// </summary>
        protected IUILifeCycleManagement LifeCycleManagement { get; private set; }
    }
}
