using System;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Describes an interval of values.
    /// </summary>
    public abstract class UIRangedInterval : UIRange, 
                                             IUIRangedInterval
    {
        /// <summary>
        /// This flag is separate from the base class's private flag. The override below clears
        /// both, because it sets this one and then calls the base method.
        /// </summary>
        private bool _IsLockChangedNotifications = true;
        /// <summary>
        /// Same tri-state rule as the base flags: false means untouched, true means deferred, null
        /// means coercion is now immediate.
        /// </summary>
        private bool? _IsDelayedSecondValueCoercion = false;


        protected UIRangedInterval()
        {
        }


        #region Dependency properties


        static UIRangedInterval()
        {
            // The SecondValue default is 0.0, the same as Value, so a new interval starts out with
            // zero width.
            SecondValueProperty = DependencyProperty.Register("SecondValue", typeof(double?),
                                                                             typeof(UIRangedInterval),
                                                                             new FrameworkPropertyMetadata(0.0,
                                                                                                           FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                                                               FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                                                           OnSecondValueChanged,
                                                                                                           CoerceSecondValue)
                                             );

            SecondValueChangedEvent = EventManager.RegisterRoutedEvent("SecondValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(UIRangedInterval));
        }


        /// <summary>
        /// Unlike Value, a null SecondValue is not stored. It is turned into NaN, which
        /// CoerceSecondValue replaces with the current SecondValue.
        /// </summary>
        private static object CoerceSecondValue(DependencyObject d, object value)
        {
            UIRangedInterval rangedInterval = d as UIRangedInterval;
            if (rangedInterval == null)
            {
                return value;
            }
            if (value == null)
            {
                rangedInterval.OnSecondValuePropertyTriedSetToNull();
            }
            return rangedInterval.CoerceSecondValue(((Nullable<double>)value).GetValueOrDefault(double.NaN));
        }


        /// <summary>
        /// Identifies the SecondValue dependency property.
        /// </summary>
        public static readonly DependencyProperty SecondValueProperty;

        #endregion
        #region Routed events


        public static readonly RoutedEvent SecondValueChangedEvent;

        #endregion
        #region Properties


        /// <summary>
        /// Gets or sets the second value assigned.
        /// </summary>
        /// <value>The second value.</value>
        public double SecondValue
        {
            // Value on a null nullable would throw, but coercion never stores null, so the
            // property is non-null here.
            get { return ((Nullable<double>)GetValue(SecondValueProperty)).Value; }
            set { SetValue(SecondValueProperty, value); }
        }
        #endregion
        #region Eventhandlers


        /// <summary>
        /// Occurs when the <see cref="SecondValue" /> property has changed.
        /// </summary>
        /// <remarks>
        /// If the <see cref="SecondValueProperty">SecondValue</see> property value 
        /// has changed, this event handler is executed.
        /// </remarks>
        public event RoutedPropertyChangedEventHandler<double> SecondValueChanged
        {
            add { AddHandler(SecondValueChangedEvent, value); }
            remove { RemoveHandler(SecondValueChangedEvent, value); }
        }


        /// <summary>
        /// This is called by the <see cref="OnStyleChanged" />
        /// method to coerce the values in the correct order.
        /// </summary>
        /// <remarks>
        /// Min, Max, Value, SecondValue can only be coerced if there
        /// is no template, otherwise the template won't update correctly. 
        /// This is accomplished by delay flags checked in the coerce methods.
        /// </remarks>
        protected override void OrderedValuesCoercion()
        {
            _IsLockChangedNotifications = false;
            // SecondValue is coerced last, after Minimum, Maximum and Value, because it is clamped
            // against the final Value.
            base.OrderedValuesCoercion();
            if (_IsDelayedSecondValueCoercion.HasValue)
            {
                var coerceSecondValue = _IsDelayedSecondValueCoercion.Value;
                _IsDelayedSecondValueCoercion = null;
                if (coerceSecondValue) CoerceValue(SecondValueProperty);
            }
        }


        /// <summary>
        /// This is called, if a value related to the property 
        /// <see cref="SecondValue" /> 
        /// is set to <code>null</code>. 
        /// In this case, <see cref="SecondValue" /> 
        /// keeps its current value.
        /// </summary>
        protected virtual void OnSecondValuePropertyTriedSetToNull()
        {
        }


        protected virtual void OnSecondValueChanged(double oldValue, double newValue)
        {
            if (!_IsLockChangedNotifications)
            {
                RaiseEvent(new RoutedPropertyChangedEventArgs<double>(oldValue, newValue, SecondValueChangedEvent));
            }
        }


        protected override void OnMinimumChanged(double oldMinimum,
                                                 double newMinimum)
        {
            if (!_IsLockChangedNotifications)
            {
                // SecondValue is re-coerced before the base method re-coerces Value, so Value is
                // checked against an already clamped SecondValue.
                CoerceValue(SecondValueProperty);
            }
            base.OnMinimumChanged(oldMinimum, newMinimum);
        }


        protected override void OnMaximumChanged(double oldMaximum,
                                                 double newMaximum)
        {
            if (!_IsLockChangedNotifications)
            {
                CoerceValue(SecondValueProperty);
            }
            base.OnMaximumChanged(oldMaximum, newMaximum);
        }


        /// <summary>
        /// Coerces the value between <see cref="UIRange.Minimum"/>
        /// and <see cref="UIRange.Maximum"/> and smaller
        /// than <see cref="SecondValue"/>.
        /// </summary>
        /// <remarks>
        /// The <paramref name="value"/> should be smaller in
        /// normal cases, but there is no guarantee.
        /// </remarks>
        /// <param name="value">The value.</param>
        protected override double CoerceValue(double value)
        {
            // After clamping to the bounds, Value must not exceed SecondValue. For example, with
            // range 0..10 and SecondValue 4, an input of 7 gives 4. If SecondValue is itself
            // outside the bounds, the bound is used instead, so with SecondValue 12 an input of 11
            // gives 10.
            double v = base.CoerceValue(value);
            if (!(v > SecondValue))
            {
                return v;
            }
            if (SecondValue < Minimum)
            {
                return Minimum;
            }
            if (SecondValue > Maximum)
            {
                return Maximum;
            }
            return SecondValue;
        }


        /// <summary>
        /// Coerces the value between three ways
        /// from <see cref="UIRange.Minimum"/>, <see cref="UIRange.Maximum"/>
        /// and <see cref="UIRange.Value"/> (the later two, only by need).
        /// </summary>
        /// <param name="value">The value to coerce.</param>
        /// <returns>The coerced value, if this property
        /// isn't updated correctly (done by
        /// <see cref="UIRangedInterval.OrderedValuesCoercion"/>), otherwise
        /// coerced by its independent way.</returns>
        /// <remarks>
        /// The <paramref name="value"/> should be greater in
        /// normal cases, but there is no guarantee.
        /// </remarks>
        protected virtual double CoerceSecondValue(double value)
        {
            if (_IsDelayedSecondValueCoercion.HasValue) //is in OrderedValuesCoercion
            {
                _IsDelayedSecondValueCoercion = true;
                return value;
            }
            // NaN, including from a null input, keeps the current SecondValue.
            if (double.IsNaN(value))
            {
                return SecondValue;
            }
            // When value is at least Value it is only clamped to the bounds. Otherwise it is
            // raised to Value, which is itself clamped. For example, with range 0..10, Value 6 and
            // an input of 3, the result is 6.
            if (!(value < Value))
            {
                if (value < Minimum)
                {
                    return Minimum;
                }
                if (value > Maximum)
                {
                    return Maximum;
                }
                return value;
            }
            //value smaller than Value
            if (Value < Minimum)
            {
                return Minimum;
            }
            else if (Value > Maximum)
            {
                return Maximum;
            }
            else
            {
                return Value;
            }
        }
        #endregion
        #region Property changed callbacks


        private static void OnSecondValueChanged(DependencyObject d,
                                                 DependencyPropertyChangedEventArgs e)
        {
            UIRangedInterval rangedInterval = d as UIRangedInterval;
            if (rangedInterval != null)
            {
                // The old and new values are unboxed as double. This holds because coercion never
                // stores null for SecondValue.
                rangedInterval.OnSecondValueChanged((double)e.OldValue, (double)e.NewValue);
            }
        }
        #endregion
    }
}
