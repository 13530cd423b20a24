/*
 * Extends UISlider for saturation. Values are rounded to whole numbers before the base coercion,
 * IsValueChanging reports whether mouse capture is held, and OutshiningRange is clamped into
 * Minimum..Maximum. Clamping only starts once OrderedValuesCoercion has set the deferral flag to
 * null. Before that, coercion passes values through unclamped and records that a coercion was
 * requested. From then on, Minimum and Maximum changes also re-coerce OutshiningRange. The static
 * OutshiningWidthCalculator turns width, bounds and range into the pixel width of the outshining
 * indicator for use in a style binding.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Special port of UISlider for cover the needs of the Saturation.
    /// </summary>
    public sealed class UISaturationSlider : UISlider
    {
        #region Constructor

        public UISaturationSlider()
        {
        }


        /// <summary>
        /// Stays true until OrderedValuesCoercion runs. While it is true, Minimum and Maximum
        /// changes do not re-coerce OutshiningRange.
        /// </summary>
        private bool _IsLockChangedNotifications = true;
        /// <summary>
        /// Has three states. False means no OutshiningRange coercion has happened yet. True means
        /// one was requested while the hold was on. Null means the hold is over and coercion goes
        /// on to clamp.
        /// </summary>
        private bool? _IsDelayedOutshiningRangeCoercion = false;

        #endregion Constructor

        #region Properties

        public enum LayerSaturationDefault
        {
            BgStroke,
            Txt,
            Outshining,
            GradientStart,
            GradientEnd,
        }

        public enum SpacingSaturation
        {
            Height,
            BoxWidth,
        }

        /// <summary>
        /// Defines AmbiguousStateLabel generic content.
        /// </summary>
        [Category("UI")]
        [Description("Defines generic content to be shown if control is in ambiguous state.")]
        public object AmbiguousStateLabel
        {
            get { return GetValue(AmbiguousStateLabelProperty); }
            set { SetValue(AmbiguousStateLabelProperty, value); }
        }

        /// <summary>
        /// The default content is the string ---. AffectsMeasure makes a new label trigger a new
        /// measure pass.
        /// </summary>
        public static readonly DependencyProperty AmbiguousStateLabelProperty = DependencyProperty.Register(
            "AmbiguousStateLabel",
            typeof(object),
            typeof(UISaturationSlider),
            new FrameworkPropertyMetadata(
                "---",
                FrameworkPropertyMetadataOptions.AffectsMeasure
            )
        );

        /// <summary>
        /// Gets or sets a start color for the color indicator gradient
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a start color for the color indicator gradient")]
        public Color ColorIndicatorFrom
        {
            get { return (Color)GetValue(ColorIndicatorFromProperty); }
            set { SetValue(ColorIndicatorFromProperty, value); }
        }

        /// <summary>
        /// The default Color() has every channel, alpha included, at zero.
        /// </summary>
        public static readonly DependencyProperty ColorIndicatorFromProperty = DependencyProperty.Register(
            "ColorIndicatorFrom",
            typeof(Color),
            typeof(UISaturationSlider),
            new PropertyMetadata(new Color())
        );

        /// <summary>
        /// Gets or sets an end color value for the color indicator gradient
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets an end color value for the color indicator gradient")]
        public Color ColorIndicatorTo
        {
            get { return (Color)GetValue(ColorIndicatorToProperty); }
            set { SetValue(ColorIndicatorToProperty, value); }
        }

        public static readonly DependencyProperty ColorIndicatorToProperty = DependencyProperty.Register(
            "ColorIndicatorTo",
            typeof(Color),
            typeof(UISaturationSlider),
            new PropertyMetadata(new Color())
        );

        /// <summary>
        /// Gets or sets a color name for the saturation
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a color name for the saturation")]
        public string ColorLabel
        {
            get { return (string)GetValue(ColorLabelProperty); }
            set { SetValue(ColorLabelProperty, value); }
        }

        public static readonly DependencyProperty ColorLabelProperty = DependencyProperty.Register(
            "ColorLabel",
            typeof(string),
            typeof(UISaturationSlider),
            new PropertyMetadata(string.Empty)
        );

        /// <summary>
        /// Defines, if control is in ambiguous state.
        /// </summary>
        [Category("UI")]
        [Description("Defines, if control is in ambiguous state.")]
        public bool IsAmbiguousState
        {
            get { return (bool)GetValue(IsAmbiguousStateProperty); }
            set { SetValue(IsAmbiguousStateProperty, value); }
        }

        /// <summary>
        /// Bindings on this property are two-way unless they set a Mode, so a plain binding writes
        /// changes back to its source.
        /// </summary>
        public static readonly DependencyProperty IsAmbiguousStateProperty = DependencyProperty.Register(
            "IsAmbiguousState",
            typeof(bool),
            typeof(UISaturationSlider),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
            )
        );

        /// <summary>
        /// Gets a value that determines whether value is currently changing or not.
        /// </summary>
        [Category("UI")]
        [Description("Gets a value that determines whether value is currently changing or not.")]
        public bool IsValueChanging
        {
            get { return (bool)GetValue(IsValueChangingProperty); }
            // Setting this from code throws. The value changes only through SetIsValueChanging.
            set { throw new System.Exception("An attempt to modify read-only property IsValueChanging"); }
        }

        /// <summary>
        /// While _IsValueChangingLocked is true, the coerce callback returns the current value, so
        /// an outside SetValue or binding cannot change it. SetIsValueChanging clears the lock for
        /// its single write.
        /// </summary>
        public static readonly DependencyProperty IsValueChangingProperty = DependencyProperty.Register(
            "IsValueChanging",
            typeof(bool),
            typeof(UISaturationSlider),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.None,
                null,
                (o, value) => ((UISaturationSlider)o)._IsValueChangingLocked
                    ? ((UISaturationSlider)o).IsValueChanging
                    : value
            )
        );

        private bool _IsValueChangingLocked = true;

        /// <summary>
        /// Multi-value-converter used internally to calculate additional width of outshining indicator that is required to make
        /// this indicator symmetrical relatively current value. Intended for defining in XAML style.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public static IMultiValueConverter OutshiningWidthCalculator
        {
            // One shared converter instance serves every slider. It has no fields, so sharing it
            // carries no per-slider state.
            get;
        } = new OutshiningWidthCalculatorInt();

        /// <summary>
        /// Gets or sets brush of outshining indicator.
        /// </summary>
        [Category( "UI" )]
        [Description( "Gets or sets brush of outshining indicator." )]
        public Brush OutshiningBrush
        {
            get { return (Brush)GetValue( OutshiningBrushProperty ); }
            set { SetValue( OutshiningBrushProperty, value ); }
        }

        /// <summary>DependencyProperty of OutshiningBrush property</summary>
        public static readonly DependencyProperty OutshiningBrushProperty = DependencyProperty.Register(
            "OutshiningBrush",
            typeof(Brush),
            typeof(UISaturationSlider),
            new FrameworkPropertyMetadata(
                new SolidColorBrush( Colors.Red ),
                FrameworkPropertyMetadataOptions.AffectsRender
            )
        );

        /// <summary>
        /// Gets or sets range of outshining indicators.
        /// </summary>
        [Category( "UI" )]
        [Description( "Gets or sets range of outshining indicators." )]
        public double OutshiningRange
        {
            get { return (double)GetValue( OutshiningRangeProperty ); }
            set { SetValue( OutshiningRangeProperty, value ); }
        }

        /// <summary>DependencyProperty of OutshiningRange property</summary>
        public static readonly DependencyProperty OutshiningRangeProperty = DependencyProperty.Register(
            "OutshiningRange",
            typeof(double),
            typeof(UISaturationSlider),
            new FrameworkPropertyMetadata(
                double.NaN,
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                null,
                CoerceOutshiningRange
            )
        );

        private static object CoerceOutshiningRange( DependencyObject d, object value )
        {
            var instance = d as UISaturationSlider;
            if ( instance is null ) {
                return value;
            }

            // An unset value is replaced by the slider's current Value.
            if ( value == DependencyProperty.UnsetValue ) {
                return instance.Value;
            }

            // While the flag is still a bool (false or true), the value is returned unclamped and
            // the flag is set to true to record the request.
            if ( instance._IsDelayedOutshiningRangeCoercion is bool ) {
                instance._IsDelayedOutshiningRangeCoercion = true;
                return value;
            }

            if ( double.IsNaN( (double)value ) ) {
                return value;
            }

            // Clamps into the bounds. With Minimum 0 and Maximum 100, 150 becomes 100, -5 becomes
            // 0 and 40 stays 40.
            if ( instance.Maximum < (double)value ) {
                return instance.Maximum;
            }

            if ( (double)value < instance.Minimum ) {
                return instance.Minimum;
            }

            return value;
        }

        #endregion Properties

        #region Implementation

        #region OverriddenMethods
        protected override void OrderedValuesCoercion()
        {
            // The base coercion runs first. If a coercion was requested earlier, it is triggered
            // again here. The flag then becomes null, so this block never runs again and later
            // coercions go on to the NaN check and clamping.
            base.OrderedValuesCoercion();

            _IsLockChangedNotifications = false;
            if ( !(_IsDelayedOutshiningRangeCoercion is null) ) {
                if ( _IsDelayedOutshiningRangeCoercion.Value ) {
                    CoerceValue( OutshiningRangeProperty );
                }
                _IsDelayedOutshiningRangeCoercion = null;
            }
        }

        protected override void OnMinimumChanged( double oldMinimum, double newMinimum )
        {
            base.OnMinimumChanged( oldMinimum, newMinimum );

            // WPF coerces from the stored base value. A range of 80 that is clamped to 50 when
            // Maximum drops to 50 returns to 80 if Maximum is raised back to 100.
            if ( !_IsLockChangedNotifications ) {
                CoerceValue( OutshiningRangeProperty );
            }
        }

        protected override void OnMaximumChanged( double oldMaximum, double newMaximum )
        {
            base.OnMaximumChanged( oldMaximum, newMaximum );

            if ( !_IsLockChangedNotifications ) {
                CoerceValue( OutshiningRangeProperty );
            }
        }

        /// <summary>
        /// Math.Round with no mode rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        protected override double CoerceValue( double value )
        {
            // rounding is here for case if value is coerced with Round Function.
            return base.CoerceValue( System.Math.Round( value ) );
        }

        protected override void OnGotMouseCapture( MouseEventArgs e )
        {
            base.OnGotMouseCapture( e );
            // IsValueChanging stays true from capture until release, for example for the length of
            // a mouse drag.
            SetIsValueChanging( true );
        }

        protected override void OnLostMouseCapture( MouseEventArgs e )
        {
            base.OnLostMouseCapture( e );
            SetIsValueChanging( false );
        }
        #endregion OverriddenMethods

        /// <summary>
        /// Expects exactly four doubles in binding order: actual width, Maximum, Minimum,
        /// OutshiningRange. The result is the width per unit times the span from the range to
        /// Maximum. For example, width 200, bounds 0..100 and range 70 give 2 × 30 = 60.
        /// </summary>
        private sealed class OutshiningWidthCalculatorInt : IMultiValueConverter
        {
            public object Convert( object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture )
            {
                // Any missing, unset or non-double input, or a count other than four, returns
                // Binding.DoNothing, which leaves the target's current value in place.
                if ( values is null || values.Any( i => i == DependencyProperty.UnsetValue || !(i is double) ) || values.Length != 4 ) {
                    return Binding.DoNothing;
                }

                var actualWidth = (double)values[0];
                var maximum = (double)values[1];
                var minimum = (double)values[2];
                var range = (double)values[3];

                if ( double.IsNaN( range ) ) {
                    return 0.0;
                }

                return actualWidth / ( maximum - minimum ) * ( maximum - range );
            }

            public object[] ConvertBack( object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
            {
                // The converter works one way only, so a two-way binding through it throws here.
                throw new System.NotSupportedException();
            }
        }

        private void SetIsValueChanging( bool value )
        {
            // Opens the lock for exactly one write so the coerce callback accepts the new value,
            // then closes it again.
            _IsValueChangingLocked = false;
            SetValue( IsValueChangingProperty, value );
            _IsValueChangingLocked = true;
        }
        #endregion Implementation
    }
}
