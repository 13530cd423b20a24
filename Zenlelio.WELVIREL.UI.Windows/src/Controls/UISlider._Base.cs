/*
 * Extends the WPF Slider with labels, a read-only flag, a read-only IsValueChanging state and
 * routed events for Minimum and Maximum changes. Range coercion and change notifications stay
 * suspended from construction until the first style change calls OrderedValuesCoercion. That call
 * coerces Minimum, Maximum and Value in order and lets later changes clamp immediately.
 * OnApplyTemplate wires the track's repeat buttons to two shared commands that take the large or
 * small step depending on Shift, and the constructor's key bindings map arrow keys in a similar
 * way. Dispose runs the OnUnloaded hook on the dispatcher thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UISlider : System.Windows.Controls.Slider, IUIRange, IDisposable
    {
        #region constants

        public const string AUTOMATIONID_DECREASE_BUTTON = "UISliderDecreaseButton";
        public const string AUTOMATIONID_INCREASE_BUTTON = "UISliderIncreaseButton";
        public const string AUTOMATIONID_THUMB = "UISliderThumb";

        #endregion

        #region fields

        /// <summary>
        /// Shared by every instance. Each button receives its own control through CommandParameter,
        /// and the static handlers below act on that control.
        /// </summary>
        private static readonly RelayCommand<UISlider> _IncreaseCommand = new RelayCommand<UISlider>(OnIncreaseExecute, OnIncreaseCanExecute);
        private static readonly RelayCommand<UISlider> _DecreaseCommand = new RelayCommand<UISlider>(OnDecreaseExecute, OnDecreaseCanExecute);
        /// <summary>
        /// Kept so the next OnApplyTemplate can detach the commands from the previous template's
        /// repeat buttons.
        /// </summary>
        private Track _Track;

        #endregion

        #region routed events

        /// <summary>
        /// Raised only from OnMinimumChanged and OnMaximumChanged, and only after
        /// OrderedValuesCoercion has unlocked notifications.
        /// </summary>
        public static readonly RoutedEvent MinimumChangedEvent = EventManager.RegisterRoutedEvent("MinimumChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(UISlider));
        public static readonly RoutedEvent MaximumChangedEvent = EventManager.RegisterRoutedEvent("MaximumChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(UISlider));

        #endregion

        #region dependency properties

        /// <summary>
        /// AffectsMeasure makes new label content trigger a layout pass, since its size can change
        /// the control's desired size.
        /// </summary>
        public static readonly DependencyProperty BottomLeftLabelProperty = DependencyProperty.Register("BottomLeftLabel", typeof(object), typeof(UISlider), new FrameworkPropertyMetadata(default(object), FrameworkPropertyMetadataOptions.AffectsMeasure));
        [Category("UI")]
        [Description("Defines generic bottom or left label.")]
        public object BottomLeftLabel
        {
            get { return GetValue(BottomLeftLabelProperty); }
            set { SetValue(BottomLeftLabelProperty, value); }
        }

        public static readonly DependencyProperty BottomLeftLabelPaddingProperty = DependencyProperty.Register("BottomLeftLabelPadding", typeof(Thickness), typeof(UISlider), new FrameworkPropertyMetadata(new Thickness(0.0), FrameworkPropertyMetadataOptions.AffectsMeasure));
        [Category("UI")]
        [Description("Defines padding of bottom or left label.")]
        public Thickness BottomLeftLabelPadding
        {
            get { return (Thickness)GetValue(BottomLeftLabelPaddingProperty); }
            set { SetValue(BottomLeftLabelPaddingProperty, value); }
        }

        /// <summary>
        /// The three static coercion callbacks forward to the virtual instance overloads. A null
        /// value, or an object that is not a UISlider, passes through unchanged.
        /// </summary>
        private static object CoerceMaximum(DependencyObject d, object value)
        {
            var c = d as UISlider;
            if (c == null || value == null) return value;
            return c.CoerceMaximum((double)value);
        }

        private static object CoerceMinimum(DependencyObject d, object value)
        {
            var c = d as UISlider;
            if (c == null || value == null) return value;
            return c.CoerceMinimum((double)value);
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var c = d as UISlider;
            if (c == null || value == null) return value;
            return c.CoerceValue((double)value);
        }

        /// <summary>
        /// AffectsRender only requests a redraw when the flag changes.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(UISlider), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
        [Category("UI")]
        [Description("Defines whether the control is read-only.")]
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Plain PropertyMetadata, so toggling it invalidates no layout or rendering by itself.
        /// </summary>
        public static readonly DependencyProperty IsTickLabelVisibleProperty = DependencyProperty.Register("IsTickLabelVisible", typeof(bool), typeof(UISlider), new PropertyMetadata(false));
        public bool IsTickLabelVisible
        {
            get { return (bool)GetValue(IsTickLabelVisibleProperty); }
            set { SetValue(IsTickLabelVisibleProperty, value); }
        }

        /// <summary>
        /// The coercion callback returns the current value whenever _IsValueChangingLocked is true,
        /// so a SetValue from outside is reverted. Only SetIsValueChanging, which opens the lock
        /// around its own SetValue, gets a new value through.
        /// </summary>
        public static readonly DependencyProperty IsValueChangingProperty = DependencyProperty.Register("IsValueChanging", typeof(bool), typeof(UISlider), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null, (d, value) => ((UISlider)d)._IsValueChangingLocked ? ((UISlider)d).IsValueChanging : value));
        [Category("UI")]
        [Description("Gets a value that determines whether value is currently changing or not.")]
        public bool IsValueChanging
        {
            get { return (bool)GetValue(IsValueChangingProperty); }
            // Setting through the CLR property always throws. The value is driven only by the
            // mouse capture handlers.
            set { throw new Exception("An attempt to modify read-only property IsValueChanging"); }
        }

        public static readonly DependencyProperty MaximumTickLabelProperty = DependencyProperty.Register("MaximumTickLabel", typeof(string), typeof(UISlider), new PropertyMetadata(null));
        public string MaximumTickLabel
        {
            get { return (string)GetValue(MaximumTickLabelProperty); }
            set { SetValue(MaximumTickLabelProperty, value); }
        }

        public static readonly DependencyProperty MinimumTickLabelProperty = DependencyProperty.Register("MinimumTickLabel", typeof(string), typeof(UISlider), new PropertyMetadata(null));
        public string MinimumTickLabel
        {
            get { return (string)GetValue(MinimumTickLabelProperty); }
            set { SetValue(MinimumTickLabelProperty, value); }
        }

        public static readonly DependencyProperty TopRightLabelProperty = DependencyProperty.Register("TopRightLabel", typeof(object), typeof(UISlider), new FrameworkPropertyMetadata(default(object), FrameworkPropertyMetadataOptions.AffectsMeasure));
        [Category("UI")]
        [Description("Defines generic top or right label.")]
        public object TopRightLabel
        {
            get { return GetValue(TopRightLabelProperty); }
            set { SetValue(TopRightLabelProperty, value); }
        }

        public static readonly DependencyProperty TopRightLabelPaddingProperty = DependencyProperty.Register("TopRightLabelPadding", typeof(Thickness), typeof(UISlider), new FrameworkPropertyMetadata(new Thickness(0.0), FrameworkPropertyMetadataOptions.AffectsMeasure));
        [Category("UI")]
        [Description("Defines padding of top or right label.")]
        public Thickness TopRightLabelPadding
        {
            get { return (Thickness)GetValue(TopRightLabelPaddingProperty); }
            set { SetValue(TopRightLabelPaddingProperty, value); }
        }

        #endregion

        #region events

        public event RoutedPropertyChangedEventHandler<double> MinimumChanged
        {
            add { AddHandler(MinimumChangedEvent, value); }
            remove { RemoveHandler(MinimumChangedEvent, value); }
        }
        public event RoutedPropertyChangedEventHandler<double> MaximumChanged
        {
            add { AddHandler(MaximumChangedEvent, value); }
            remove { RemoveHandler(MaximumChangedEvent, value); }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Replaces the base metadata for this type. Value defaults to 0 and binds two-way by
        /// default. The range starts at double.MinValue to double.MaxValue, so nothing is clamped
        /// before real bounds arrive. All three properties get the deferrable coercion callbacks
        /// below.
        /// </summary>
        static UISlider()
        {
            ValueProperty.OverrideMetadata(typeof(UISlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, new CoerceValueCallback(CoerceValue)));
            MinimumProperty.OverrideMetadata(typeof(UISlider), new FrameworkPropertyMetadata(double.MinValue, FrameworkPropertyMetadataOptions.AffectsArrange, null, new CoerceValueCallback(CoerceMinimum)));
            MaximumProperty.OverrideMetadata(typeof(UISlider), new FrameworkPropertyMetadata(double.MaxValue, FrameworkPropertyMetadataOptions.AffectsArrange, null, new CoerceValueCallback(CoerceMaximum)));
        }

        /// <summary>
        /// Arrow keys without modifiers take the large step, and Shift or Control takes the small
        /// step. Left and Down decrease; Right and Up increase.
        /// </summary>
        public UISlider()
        {
            Unloaded += OnUnloaded;

            InputBindings.Add(new KeyBinding(DecreaseLarge, Key.Left, ModifierKeys.None));
            InputBindings.Add(new KeyBinding(DecreaseSmall, Key.Left, ModifierKeys.Shift));
            InputBindings.Add(new KeyBinding(DecreaseSmall, Key.Left, ModifierKeys.Control));

            InputBindings.Add(new KeyBinding(DecreaseLarge, Key.Down, ModifierKeys.None));
            InputBindings.Add(new KeyBinding(DecreaseSmall, Key.Down, ModifierKeys.Shift));
            InputBindings.Add(new KeyBinding(DecreaseSmall, Key.Down, ModifierKeys.Control));

            InputBindings.Add(new KeyBinding(IncreaseLarge, Key.Right, ModifierKeys.None));
            InputBindings.Add(new KeyBinding(IncreaseSmall, Key.Right, ModifierKeys.Shift));
            InputBindings.Add(new KeyBinding(IncreaseSmall, Key.Right, ModifierKeys.Control));

            InputBindings.Add(new KeyBinding(IncreaseLarge, Key.Up, ModifierKeys.None));
            InputBindings.Add(new KeyBinding(IncreaseSmall, Key.Up, ModifierKeys.Shift));
            InputBindings.Add(new KeyBinding(IncreaseSmall, Key.Up, ModifierKeys.Control));
        }

        /// <summary>
        /// Empty hook for subclasses. It runs when the control is unloaded and once from Dispose,
        /// where the event args are null.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Gets the text label canvas position converter.
        /// </summary>
        /// <value>The text label canvas position converter.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter TextLabelCanvasPositionConverter { get; } = new TextLabelCanvasPosition();
        /// <summary>
        /// Gets the text label precision converter.
        /// </summary>
        /// <value>The text label precision converter.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter TextLabelPrecisionConverter { get; } = new TextLabelPrecision();

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispatcher.Invoke runs the body synchronously on the control's thread. The handler is
        /// detached first so a later Unloaded event cannot run the hook again. When Dispatcher is
        /// null, nothing happens.
        /// </summary>
        public void Dispose()
        {
            Dispatcher?.Invoke(new Action(() =>
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            }));
        }

        #endregion

        #region base overrides

        /// <summary>
        /// Re-applying a template first clears the old track's button commands, so the previous
        /// buttons stop targeting this control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (_Track != null)
            {
                _Track.IncreaseRepeatButton.Command = null;
                _Track.IncreaseRepeatButton.CommandParameter = null;
                _Track.DecreaseRepeatButton.Command = null;
                _Track.DecreaseRepeatButton.CommandParameter = null;
                _Track = null;
            }
            base.OnApplyTemplate();
            _Track = GetTemplateChild("PART_Track") as Track;
            // A template without a Track named PART_Track is rejected, because the repeat button
            // wiring below needs it.
            if (_Track == null) throw new NullReferenceException("Unsuitable template. PART_Track control is missing.");
            // CommandParameter is set before Command because assigning Command makes the button
            // query CanExecute at once, and that query must already receive this control.
            _Track.IncreaseRepeatButton.CommandParameter = this;
            _Track.IncreaseRepeatButton.Command = _IncreaseCommand;
            _Track.DecreaseRepeatButton.CommandParameter = this;
            _Track.DecreaseRepeatButton.Command = _DecreaseCommand;
        }

        /// <summary>
        /// Applying a style ends the initialization phase: the deferred coercions run, and change
        /// notifications stay unlocked from then on.
        /// </summary>
        protected override void OnStyleChanged(Style oldStyle, Style newStyle)
        {
            OrderedValuesCoercion();
            base.OnStyleChanged(oldStyle, newStyle);
        }

        /// <summary>
        /// GotMouseCapture bubbles, so capture taken by this control or an element inside it, such
        /// as a dragged thumb, marks the value as changing until capture is lost.
        /// </summary>
        protected override void OnGotMouseCapture(MouseEventArgs e)
        {
            base.OnGotMouseCapture(e);
            SetIsValueChanging(true);
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            SetIsValueChanging(false);
        }

        #endregion

        #region slider logic methods

        /// <summary>
        /// Suppresses ValueChanged, MinimumChanged and MaximumChanged until OrderedValuesCoercion
        /// first runs.
        /// </summary>
        private bool _IsLockChangedNotifications = true;
        /// <summary>
        /// Three-state flags shared by the coerce methods and OrderedValuesCoercion. False means
        /// coercion is deferred and nothing is pending. True means a coercion was skipped and must
        /// be redone. Null means the deferral phase is over and coercion clamps at once.
        /// </summary>
        private bool? _IsDelayedMinimumCoercion = false;
        private bool? _IsDelayedMaximumCoercion = false;
        private bool? _IsDelayedValueCoercion = false;

        /// <summary>
        /// Notifications are unlocked first, so changes made here already raise their events.
        /// Minimum is settled first (lowered to Maximum), then Maximum (raised to Minimum), then
        /// Value into the resulting range. Each flag becomes null before CoerceValue, so the
        /// instance method clamps instead of deferring again. For example, Minimum 10, Maximum 100
        /// and a pending Value of 150 end as 10, 100 and 100. Later calls find every flag null and
        /// change nothing more.
        /// </summary>
        protected virtual void OrderedValuesCoercion()
        {
            _IsLockChangedNotifications = false;
            if (_IsDelayedMinimumCoercion.HasValue)
            {
                bool isDelayed = _IsDelayedMinimumCoercion.Value;
                _IsDelayedMinimumCoercion = null;
                if (isDelayed) CoerceValue(MinimumProperty);
            }
            if (_IsDelayedMaximumCoercion.HasValue)
            {
                bool isDelayed = _IsDelayedMaximumCoercion.Value;
                _IsDelayedMaximumCoercion = null;
                if (isDelayed) CoerceValue(MaximumProperty);
            }
            if (_IsDelayedValueCoercion.HasValue)
            {
                bool isDelayed = _IsDelayedValueCoercion.Value;
                _IsDelayedValueCoercion = null;
                if (isDelayed) CoerceValue(ValueProperty);
            }
        }
        /// <summary>
        /// The base implementation is not called. The routed ValueChanged event is raised here
        /// directly, and not at all while notifications are locked.
        /// </summary>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            if (!_IsLockChangedNotifications) RaiseEvent(new RoutedPropertyChangedEventArgs<double>(oldValue, newValue, ValueChangedEvent));
        }
        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            if (!_IsLockChangedNotifications) RaiseEvent(new RoutedPropertyChangedEventArgs<double>(oldMinimum, newMinimum, MinimumChangedEvent));
        }
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            if (!_IsLockChangedNotifications)
            {
                // Minimum is clamped to Maximum, so it is coerced again to get back a value that
                // was held down by the old Maximum.
                CoerceValue(MinimumProperty);
                RaiseEvent(new RoutedPropertyChangedEventArgs<double>(oldMaximum, newMaximum, MaximumChangedEvent));
            }
        }

        /// <summary>
        /// While deferral is active, the value is kept as it is and the pending flag is set.
        /// Afterwards it is clamped to Minimum..Maximum; for example, with range 0..10, 12 becomes
        /// 10 and -3 becomes 0.
        /// </summary>
        protected virtual double CoerceValue(double value)
        {
            if (_IsDelayedValueCoercion.HasValue)
            {
                _IsDelayedValueCoercion = true;
                return value;
            }
            return value > Maximum ? Maximum : value < Minimum ? Minimum : value;
        }

        /// <summary>
        /// Only an upper bound applies: a Minimum above Maximum is lowered to it. For example, 8
        /// with Maximum 5 becomes 5.
        /// </summary>
        protected virtual double CoerceMinimum(double value)
        {
            if (_IsDelayedMinimumCoercion.HasValue)
            {
                _IsDelayedMinimumCoercion = true;
                return value;
            }
            return value > Maximum ? Maximum : value;
        }

        /// <summary>
        /// Only a lower bound applies: a Maximum below Minimum is raised to it. For example, 2 with
        /// Minimum 5 becomes 5.
        /// </summary>
        protected virtual double CoerceMaximum(double value)
        {
            if (_IsDelayedMaximumCoercion.HasValue)
            {
                _IsDelayedMaximumCoercion = true;
                return value;
            }
            return value < Minimum ? Minimum : value;
        }

        /// <summary>
        /// True except inside SetIsValueChanging. The IsValueChanging coercion callback reads it.
        /// </summary>
        private bool _IsValueChangingLocked = true;
        /// <summary>
        /// The coercion callback runs synchronously inside SetValue, so it sees the lock open and
        /// accepts the new value; then the lock closes again.
        /// </summary>
        private void SetIsValueChanging(bool value)
        {
            _IsValueChangingLocked = false;
            SetValue(IsValueChangingProperty, value);
            _IsValueChangingLocked = true;
        }

        #endregion

        #region command implementations

        /// <summary>
        /// Shift held at click time selects the small step, otherwise the large one. Control is not
        /// checked here, unlike in the key bindings. The routed command runs with the control as
        /// its target, so Slider's own command handlers move the value.
        /// </summary>
        private static void OnIncreaseExecute(UISlider control)
        {
            RoutedCommand command = (Keyboard.Modifiers & ModifierKeys.Shift) == 0 ? IncreaseLarge : IncreaseSmall;
            command.Execute(null, control);
        }

        /// <summary>
        /// Uses the same Shift test, so the button's enabled state matches the command it would
        /// run. The modifier state is read whenever WPF requeries.
        /// </summary>
        private static bool OnIncreaseCanExecute(UISlider control)
        {
            RoutedCommand command = (Keyboard.Modifiers & ModifierKeys.Shift) == 0 ? IncreaseLarge : IncreaseSmall;
            return command.CanExecute(null, control);
        }

        private static void OnDecreaseExecute(UISlider control)
        {
            RoutedCommand command = (Keyboard.Modifiers & ModifierKeys.Shift) == 0 ? DecreaseLarge : DecreaseSmall;
            command.Execute(null, control);
        }

        private static bool OnDecreaseCanExecute(UISlider control)
        {
            RoutedCommand command = (Keyboard.Modifiers & ModifierKeys.Shift) == 0 ? DecreaseLarge : DecreaseSmall;
            return command.CanExecute(null, control);
        }

        #endregion

        #region explicit interface implementations

        /// <summary>
        /// These explicit members forward to the Slider members, so values set through IUIRange
        /// pass through the same coercion and events.
        /// </summary>
        event RoutedPropertyChangedEventHandler<double> IUIRange.ValueChanged
        {
            add { ValueChanged += value; }
            remove { ValueChanged -= value; }
        }

        double IUIRange.LargeChange
        {
            get { return LargeChange; }
            set { LargeChange = value; }
        }

        double IUIRange.SmallChange
        {
            get { return SmallChange; }
            set { SmallChange = value; }
        }

        double IUIRange.Maximum
        {
            get { return Maximum; }
            set { Maximum = value; }
        }

        double IUIRange.Minimum
        {
            get { return Minimum; }
            set { Minimum = value; }
        }

        double IUIRange.Value
        {
            get { return Value; }
            set { Value = value; }
        }

        #endregion

        #region nested types

        public enum LayerDefault
        {
            BgFill = 0,
            BgKnobFill = 1,
            BgKnobStroke = 2,
            Txt = 3
        }

        public enum Spacing
        {
            MinHeight = 0
        }

        #endregion
    }
}
