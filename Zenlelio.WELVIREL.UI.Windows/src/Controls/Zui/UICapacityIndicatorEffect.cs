/*
 * Feeds a pixel shader with seven constants, registers 0 to 6, and runs an endless highlight
 * sweep. The private HighlightAngle moves from -0.2 to 1.2 over Period with a quartic ease, and
 * the private CurrentDelayTicks then counts down from Delay.Ticks to 0 over Delay. The two
 * animations start each other again when they finish, so the cycle repeats. Changing Period or
 * Delay calls StartAnimation, which resumes the cycle from the current values of the two private
 * properties. A static weak reference to one live instance lets a new instance on the same thread
 * with equal settings copy that instance's phase, so their highlights move together.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace Zenlelio.WELVIREL.UI.Windows.Controls.Zui
{
    internal class UICapacityIndicatorEffect : UIBaseShaderEffect
    {
        /// <summary>
        /// PixelShaderConstantCallback(n) sends the value to shader register n, so the indexes 0 to
        /// 6 must match the registers the shader reads.
        /// </summary>
        public static readonly DependencyProperty InnerRadiusProperty =
            DependencyProperty.Register("InnerRadius", typeof(double), typeof(UICapacityIndicatorEffect),
            new PropertyMetadata(0.45, PixelShaderConstantCallback(0)));

        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }

        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(UICapacityIndicatorEffect),
            new PropertyMetadata(0.0, PixelShaderConstantCallback(1)));

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public static readonly DependencyProperty ActiveColorProperty =
            DependencyProperty.Register("ActiveColor", typeof(Color), typeof(UICapacityIndicatorEffect),
            new PropertyMetadata(Colors.Blue, PixelShaderConstantCallback(2)));

        public Color ActiveColor
        {
            get { return (Color)GetValue(ActiveColorProperty); }
            set { SetValue(ActiveColorProperty, value); }
        }

        public static readonly DependencyProperty HighlightColorProperty =
            DependencyProperty.Register("HighlightColor", typeof(Color), typeof(UICapacityIndicatorEffect),
            new PropertyMetadata(Colors.LightBlue, PixelShaderConstantCallback(3)));

        public Color HighlightColor
        {
            get { return (Color)GetValue(HighlightColorProperty); }
            set { SetValue(HighlightColorProperty, value); }
        }

        public static readonly DependencyProperty InactiveColorProperty =
            DependencyProperty.Register("InactiveColor", typeof(Color), typeof(UICapacityIndicatorEffect),
            new PropertyMetadata(Colors.Blue, PixelShaderConstantCallback(4)));

        public Color InactiveColor
        {
            get { return (Color)GetValue(InactiveColorProperty); }
            set { SetValue(InactiveColorProperty, value); }
        }

        /// <summary>
        /// This property is driven by the sweep animation and stays private; it goes to register 5.
        /// </summary>
        private static readonly DependencyProperty HighlightAngleProperty =
            DependencyProperty.Register("HighlightAngle", typeof(double), typeof(UICapacityIndicatorEffect),
            new PropertyMetadata(-0.2, PixelShaderConstantCallback(5)));

        private double HighlightAngle
        {
            get { return (double)GetValue(HighlightAngleProperty); }
            set { SetValue(HighlightAngleProperty, value); }
        }

        public static readonly DependencyProperty SmoothnessFactorProperty =
            DependencyProperty.Register("SmoothnessFactor", typeof(double), typeof(UICapacityIndicatorEffect),
            new PropertyMetadata(0.01, PixelShaderConstantCallback(6)));

        public double SmoothnessFactor
        {
            get { return (double)GetValue(SmoothnessFactorProperty); }
            set { SetValue(SmoothnessFactorProperty, value); }
        }

        /// <summary>
        /// A zero Period, the default, makes StartAnimation return without starting anything.
        /// </summary>
        public static readonly DependencyProperty PeriodProperty =
            DependencyProperty.Register("Period", typeof(TimeSpan), typeof(UICapacityIndicatorEffect), new PropertyMetadata(TimeSpan.Zero, (o, args) => ((UICapacityIndicatorEffect)o).StartAnimation()));

        public TimeSpan Period
        {
            get { return (TimeSpan)GetValue(PeriodProperty); }
            set { SetValue(PeriodProperty, value); }
        }

        public static readonly DependencyProperty DelayProperty =
            DependencyProperty.Register("Delay", typeof(TimeSpan), typeof(UICapacityIndicatorEffect), new PropertyMetadata(new TimeSpan(0, 0, 0, 2), (o, args) => ((UICapacityIndicatorEffect)o).StartAnimation()));

        public TimeSpan Delay
        {
            get { return (TimeSpan)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        /// <summary>
        /// Register 5 carries the sweep, while this property has no shader callback and only
        /// records how much delay remains. Its default is 2 seconds, which is 20,000,000 ticks.
        /// </summary>
        private static readonly DependencyProperty CurrentDelayTicksProperty =
            DependencyProperty.Register("CurrentDelayTicks", typeof(Int64), typeof(UICapacityIndicatorEffect), new PropertyMetadata(new TimeSpan(0, 0, 0, 2).Ticks));

        private long CurrentDelayTicks
        {
            get { return (long)GetValue(CurrentDelayTicksProperty); }
            set { SetValue(CurrentDelayTicksProperty, value); }
        }

        /// <summary>
        /// The weak reference does not keep the master alive; once it is collected, the next new
        /// instance becomes the master.
        /// </summary>
        private static System.WeakReference<UICapacityIndicatorEffect> _MasterEffectReference = null;

        public UICapacityIndicatorEffect()
            : base("Zenlelio.WELVIREL.UI.Windows.Internal.Themes.Zui.Effects.UICapacityIndicatorEffect_PS2.ps",
                   "Zenlelio.WELVIREL.UI.Windows.Internal.Themes.Zui.Effects.UICapacityIndicatorEffect_PS3.ps")
        {
            // The callbacks run only when a value changes, so the defaults are pushed to the
            // shader here.
            UpdateShaderValue(InnerRadiusProperty);
            UpdateShaderValue(AngleProperty);
            UpdateShaderValue(ActiveColorProperty);
            UpdateShaderValue(HighlightColorProperty);
            UpdateShaderValue(InactiveColorProperty);
            UpdateShaderValue(HighlightAngleProperty);
            UpdateShaderValue(SmoothnessFactorProperty);

            UICapacityIndicatorEffect effect = null;
            // If no master is alive, this instance becomes the master and starts with the full
            // delay.
            if (_MasterEffectReference?.TryGetTarget(out effect) != true)
            {
                CurrentDelayTicks = Delay.Ticks;
                _MasterEffectReference = new WeakReference<UICapacityIndicatorEffect>(this);
            }
            else
            {
                // CheckAccess makes sure the master is read only from its own dispatcher thread.
                // Inside the constructor, Period and Delay still hold their defaults, so they are
                // compared with the master's current values.
                if (effect.Dispatcher.CheckAccess() && (Period == effect.Period) && (Delay == effect.Delay))
                {
                    HighlightAngle = effect.HighlightAngle;
                    CurrentDelayTicks = effect.CurrentDelayTicks;
                }
            }
        }

        private void StartAnimation()
        {
            if (!IsAnimationEnabled)
            {
                return;
            }

            if (Period == TimeSpan.Zero)
            {
                return;
            }

            // Both animations are built once, and the Completed handlers reuse them, so each cycle
            // restarts the same objects.
            Int64Animation delayAnimation = new Int64Animation(Delay.Ticks, 0, new Duration(Delay));
            DoubleAnimation highlightAnimation = new DoubleAnimation(-0.2, 1.2, new Duration(Period));
            highlightAnimation.EasingFunction = new QuarticEase() { EasingMode = EasingMode.EaseInOut };

            delayAnimation.Completed += (sender, args) => BeginAnimation(HighlightAngleProperty, highlightAnimation);
            highlightAnimation.Completed += (sender, args) => BeginAnimation(CurrentDelayTicksProperty, delayAnimation);


            // If the delay countdown is part-way done, only the rest is played, starting from the
            // current value. For example, with Delay at 2 s and 5,000,000 ticks left, the
            // countdown runs 0.5 s and then the sweep begins.
            if ((CurrentDelayTicks > 0) && (CurrentDelayTicks < Delay.Ticks))
            {
                Int64Animation restDelayAnimation = new Int64Animation(0, new Duration(new TimeSpan(CurrentDelayTicks)));
                restDelayAnimation.Completed += (sender, args) => BeginAnimation(HighlightAngleProperty, highlightAnimation);
                BeginAnimation(CurrentDelayTicksProperty, restDelayAnimation);
            }
            else
            {
                // If the sweep is part-way done, it finishes without easing over the remaining
                // share of Period. For example, with Period at 1 s and HighlightAngle at 0.5, (0.5
                // + 0.2) / 1.4 = 0.5 is done, so the rest takes 0.5 s, followed by the full delay.
                if (Math.Abs(HighlightAngle - (-0.2)) > double.Epsilon)
                {
                    DoubleAnimation restHighlightAnimation = new DoubleAnimation(1.2, new Duration(new TimeSpan((long)(Period.Ticks * (1 - ((HighlightAngle - (-0.2)) / 1.4))))));
                    restHighlightAnimation.Completed += (sender, args) => BeginAnimation(CurrentDelayTicksProperty, delayAnimation);
                    BeginAnimation(HighlightAngleProperty, restHighlightAnimation);                    
                }
                else
                {
                    // With the highlight at its start and no partial delay, the cycle begins with
                    // a full delay.
                    BeginAnimation(CurrentDelayTicksProperty, delayAnimation);
                }
            }
        }
    }
}
