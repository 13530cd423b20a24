using System;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Describes a single value and its interval.
    /// </summary>
    public abstract class UIRange : Control,
                                    IUIRange
    {
        /// <summary>
        /// Starts true so no Changed events are raised and Minimum/Maximum changes do not re-coerce
        /// Value until OrderedValuesCoercion first runs on a style change; afterwards it stays
        /// false.
        /// </summary>
        private bool _IsLockChangedNotifications = true;
        /// <summary>
        /// Tri-state delay flags: false means a coercion has not been requested yet, true means one
        /// was requested and deferred, null means OrderedValuesCoercion has run and coercion now
        /// happens immediately.
        /// </summary>
        private bool? _IsDelayedMinimumCoercion = false, _IsDelayedMaximumCoercion = false, _IsDelayedValueCoercion = false;


        protected UIRange()
        {
        }


        #region Dependency properties


        /// <summary>
        /// Value is registered as Nullable&lt;double&gt; so bindings can push null, while the CLR
        /// property exposes a plain double.
        /// </summary>
        static UIRange()
        {
            LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof(double), 
                                                                             typeof(UIRange),
                                                                             new PropertyMetadata(1.0));
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(double),
                                                                     typeof(UIRange),
                                                                     new FrameworkPropertyMetadata(double.MaxValue,
                                                                                                   FrameworkPropertyMetadataOptions.AffectsArrange,
                                                                                                   OnMaximumChanged,
                                                                                                   CoerceMaximum));
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), 
                                                                     typeof(UIRange),
                                                                     new FrameworkPropertyMetadata(double.MinValue,
                                                                                                   FrameworkPropertyMetadataOptions.AffectsArrange,
                                                                                                   OnMinimumChanged,
                                                                                                   CoerceMinimum));
            SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof(double), 
                                                                             typeof(UIRange),
                                                                             new PropertyMetadata(0.1));
            // BindsTwoWayByDefault with UpdateSourceTrigger.PropertyChanged writes each coerced
            // Value back to its binding source at once. The default 0.0 is boxed as a double,
            // which matches double? because a boxed nullable and a boxed double look the same.
            ValueProperty = DependencyProperty.Register("Value", typeof(Nullable<double>),
                                                                 typeof(UIRange),
                                                                 new FrameworkPropertyMetadata(0.0,
                                                                                               FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                                                   FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                               OnValueChanged,
                                                                                               CoerceValue,
                                                                                               false,
                                                                                               System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

            // All three events use double handlers even though Value itself is nullable; a null
            // Value never raises ValueChanged.
            ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(UIRange));
            MaximumChangedEvent = EventManager.RegisterRoutedEvent("MaximumChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(UIRange));
            MinimumChangedEvent = EventManager.RegisterRoutedEvent("MinimumChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(UIRange));
        }


        public static readonly DependencyProperty LargeChangeProperty, MaximumProperty, MinimumProperty, SmallChangeProperty,
                                                  ValueProperty;

        #endregion
        #region Routed events


        public static readonly RoutedEvent ValueChangedEvent, MaximumChangedEvent, MinimumChangedEvent;

        #endregion
        #region Properties


        /// <summary>
        /// Gets or sets the value assigned to the <see cref="LargeChangeProperty" />
        /// dependency property, which indicates the amount of change that results from clicking
        /// the scroll bar container part, between the values specified by the
        /// <see cref="Minimum" /> property and the
        /// <see cref="Maximum" /> property.
        /// </summary>
        public double LargeChange
        {
            get { return (double)GetValue(LargeChangeProperty); }
            set { SetValue(LargeChangeProperty, value); }
        }


        /// <summary>
        /// Gets or sets the value that indicates the highest possible
        /// position of the thumb within the scroll bar.
        /// </summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }


        /// <summary>
        /// Gets or sets the value that indicates the lowest possible
        /// value of the thumb within the range.
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }


        /// <summary>
        /// Gets or sets the value assigned to the <see cref="SmallChangeProperty" />
        /// dependency property, which indicates the amount of change that results from clicking
        /// an arrow button, sliding the thumb along the range within a scroll bar,
        /// or pressing an arrow key on the keyboard.
        /// </summary>
        public double SmallChange
        {
            get { return (double)GetValue(SmallChangeProperty); }
            set { SetValue(SmallChangeProperty, value); }
        }


        /// <summary>
        /// Gets or sets the value assigned to the thumb position of the
        /// range portion of a scroll bar.
        /// </summary>
        public double Value
        {
            // A null stored value is read as NaN, so callers must test with double.IsNaN rather
            // than comparing to null.
            get { return ((Nullable<double>)GetValue(ValueProperty)).GetValueOrDefault(double.NaN); }
            set { SetValue(ValueProperty, value); }
        }
        #endregion
        #region Eventhandlers


        /// <summary>
        /// Occurs when the <see cref="Value" /> or
        /// one of its bounds (<see cref="Minimum" /> or
        /// <see cref="Maximum" />) has changed.
        /// </summary>
        /// <remarks>
        /// If the <see cref="ValueProperty">Value</see>,
        /// <see cref="MinimumProperty">Minimum</see> or
        /// <see cref="MaximumProperty">Maximum</see> property value has changed,
        /// this event handler is executed.
        /// </remarks>
        public event RoutedPropertyChangedEventHandler<double> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }


        /// <summary>
        /// Occurs when the <see cref="Maximum" /> property
        /// has changed.
        /// </summary>
        /// <remarks>
        /// If the <see cref="MaximumProperty">Maximum</see>
        /// property value has changed, this event handler is executed.
        /// </remarks>
        public event RoutedPropertyChangedEventHandler<double> MaximumChanged
        {
            add { AddHandler(MaximumChangedEvent, value); }
            remove { RemoveHandler(MaximumChangedEvent, value); }
        }


        /// <summary>
        /// Occurs when the <see cref="Minimum" /> property
        /// has changed.
        /// </summary>
        /// <remarks>
        /// If the <see cref="MinimumProperty">Minimum</see>
        /// property value has changed, this event handler is executed.
        /// </remarks>
        public event RoutedPropertyChangedEventHandler<double> MinimumChanged
        {
            add { AddHandler(MinimumChangedEvent, value); }
            remove { RemoveHandler(MinimumChangedEvent, value); }
        }


        /// <summary>
        /// Null is passed through untouched and only a UIRange instance is coerced; any other owner
        /// gets the value back unchanged.
        /// </summary>
        private static object CoerceMaximum(DependencyObject d, object value)
        {
            UIRange range = d as UIRange;
            if (range == null)
            {
                return value;
            }
            if (value == null)
            {
                return value;
            }
            else
            {
                return range.CoerceMaximum((double)value);
            }
        }


        private static object CoerceMinimum(DependencyObject d, object value)
        {
            UIRange range = d as UIRange;
            if (range == null)
            {
                return value;
            }
            if (value == null)
            {
                return value;
            }
            else
            {
                return range.CoerceMinimum((double)value);
            }
        }


        private static object CoerceValue(DependencyObject d, object value)
        {
            UIRange range = d as UIRange;
            if (range == null)
            {
                return value;
            }
            if (value != null && !(value is double))
            {
                try //convert
                {
                    value = Convert.ToDouble((dynamic)value);
                }
                catch (Exception)
                {
                    value = null;
                }
            }
            // Null is stored as is, with no clamping; the override hook runs first so subclasses
            // can react.
            if (value == null)
            {
                range.OnValuePropertyTriedSetToNull();
                return null;
            }
            // At this point value is a boxed double, so the nullable unboxing always succeeds.
            return range.CoerceValue((value as Nullable<double>).GetValueOrDefault(double.NaN));
        }


        /// <summary>
        /// Called when the <see cref="Control.Style" /> property changes.
        /// </summary>
        /// <param name="oldStyle">Old value.</param>
        /// <param name="newStyle">New value.</param>
        protected override void OnStyleChanged(Style oldStyle, Style newStyle)
        {
            // Deferred coercion runs before the base style change, so the values are settled once
            // a style, and with it the template, is applied.
            OrderedValuesCoercion();
            base.OnStyleChanged(oldStyle, newStyle);
        }


        /// <summary>
        /// Returns an automation peer for use by the Microsoft UI Automation
        /// system.
        /// </summary>
        /// <returns>
        /// An automation peer for this range.
        /// </returns>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new UIRangeAutomationPeer(this);
        }


        /// <summary>
        /// This is called by the <see cref="OnStyleChanged" />
        /// method to coerce the values in the correct order.
        /// </summary>
        /// <remarks>
        /// Min, Max, Value can only be coerced if there
        /// is no template, otherwise the template won't update correctly. 
        /// This is accomplished by delay flags checked in the coerce methods.
        /// </remarks>
        protected virtual void OrderedValuesCoercion()
        {
            // From this point Changed events fire and min/max changes re-coerce the values.
            _IsLockChangedNotifications = false;
            // The order Minimum, then Maximum, then Value matters. Each bound is clamped against
            // the other one before Value is clamped into the resulting range. Each flag is set to
            // null before its CoerceValue call, so the coerce method runs for real instead of
            // deferring again.
            if (_IsDelayedMinimumCoercion.HasValue)
            {
                var coerceMinimum = _IsDelayedMinimumCoercion.Value;
                _IsDelayedMinimumCoercion = null;
                if (coerceMinimum) CoerceValue(MinimumProperty);
            }
            if (_IsDelayedMaximumCoercion.HasValue)
            {
                var coerceMaximum = _IsDelayedMaximumCoercion.Value;
                _IsDelayedMaximumCoercion = null;
                if (coerceMaximum) CoerceValue(MaximumProperty);
            }
            if (_IsDelayedValueCoercion.HasValue)
            {
                var coerceValue = _IsDelayedValueCoercion.Value;
                _IsDelayedValueCoercion = null;
                if (coerceValue) CoerceValue(ValueProperty);
            }
        }


        /// <summary>
        /// This is called, if a value related to the <see cref="Value" /> property 
        /// is set to <code>null</code>. 
        /// In this case, <see cref="Value" /> returns 
        /// <see cref="double.NaN" />.
        /// </summary>
        protected virtual void OnValuePropertyTriedSetToNull()
        {
        }


        /// <summary>
        /// Suppressed until OrderedValuesCoercion has run.
        /// </summary>
        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
            if (!_IsLockChangedNotifications)
            {
                RaiseEvent(new RoutedPropertyChangedEventArgs<double>(oldValue, newValue, ValueChangedEvent));
            }
        }


        protected virtual void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            if (!_IsLockChangedNotifications)
            {
                // Value is re-clamped before MinimumChanged is raised, so handlers see a Value
                // that is already inside the new bounds.
                CoerceValue(ValueProperty);
                RaiseEvent(new RoutedPropertyChangedEventArgs<double>(oldMinimum, newMinimum, MinimumChangedEvent));
            }
        }


        protected virtual void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            if (!_IsLockChangedNotifications)
            {
                CoerceValue(MinimumProperty);
                CoerceValue(ValueProperty);
                RaiseEvent(new RoutedPropertyChangedEventArgs<double>(oldMaximum, newMaximum, MaximumChangedEvent));
            }
        }


        /// <summary>
        /// Coerces the given value between min and max.
        /// </summary>
        /// <param name="value">The value to coerce.</param>
        /// <returns>The value between <see cref="Minimum" /> and <see cref="Maximum" />.</returns>
        protected virtual double CoerceValue(double value)
        {
            // Until OrderedValuesCoercion runs, the value is stored unclamped and only marked for
            // later coercion.
            if (_IsDelayedValueCoercion.HasValue) //is in OrderedValuesCoercion
            {
                _IsDelayedValueCoercion = true;
                return value;
            }
            // NaN keeps the current Value. If that is null, the getter also gives NaN back.
            if (double.IsNaN(value))
            {
                return Value;
            }
            // If Minimum is greater than Maximum, Maximum wins because it is checked first. For
            // example, with Minimum 5 and Maximum 3, a value of 4 gives 3.
            if (value > Maximum)
            {
                return Maximum;
            }
            if (value < Minimum)
            {
                return Minimum;
            }
            return value;
        }


        /// <summary>
        /// Coerces the given value to be lower than the maximum.
        /// </summary>
        /// <param name="value">The value to coerce.</param>
        /// <returns>The value between min-value and <see cref="Maximum" />.</returns>
        protected virtual double CoerceMinimum(double value)
        {
            if (_IsDelayedMinimumCoercion.HasValue) //is in OrderedValuesCoercion
            {
                _IsDelayedMinimumCoercion = true;
                return value;
            }
            if (double.IsNaN(value))
            {
                return Minimum;
            }
            // The negated test lets a value equal to Maximum pass, and any value passes while
            // Maximum is NaN.
            if (!(value > Maximum))
            {
                return value;
            }
            return Maximum;
        }


        /// <summary>
        /// Coerces the given value to be higher than the minimum.
        /// </summary>
        /// <param name="value">The value to coerce.</param>
        /// <returns>The value between<see cref="Minimum" /> and max-value.</returns>
        protected virtual double CoerceMaximum(double value)
        {
            if (_IsDelayedMaximumCoercion.HasValue) //is in OrderedValuesCoercion
            {
                _IsDelayedMaximumCoercion = true;
                return value;
            }
            if (double.IsNaN(value))
            {
                return Maximum;
            }
            // The negated test keeps a value equal to Minimum. For example, with Minimum 2, a
            // value of 1 gives 2 and a value of 2 stays 2.
            if (!(value < Minimum))
            {
                return value;
            }
            return Minimum;
        }
        #endregion
        #region Property changed callbacks


        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIRange range = d as UIRange;
            // Null new values raise nothing; the old value reads as NaN when it was null.
            if (range == null || e.NewValue == null) return;
            double oldValue = ((Nullable<double>)e.OldValue).GetValueOrDefault(double.NaN); //conversion from null to double
            double value = (double)e.NewValue;
            range.OnValueChanged(oldValue, value);
        }


        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIRange range = d as UIRange;
            if (range != null)
            {
                range.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
            }
        }


        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIRange range = d as UIRange;
            if (range != null)
            {
                range.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
            }
        }
        #endregion


        #region Automation


        private class UIRangeAutomationPeer : UIFrameworkElementAutomationPeer
        {
            public UIRangeAutomationPeer(UIRange owner)
                : base(owner)
            {
            }
        }
        #endregion
    }
}
