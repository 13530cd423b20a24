/*
 * Draws an indeterminate progress ring as a pixel-shader effect. Each visual dependency property
 * is fed into a shader constant register, numbered 0 to 5, through PixelShaderConstantCallback.
 * The constructor pushes the initial values to the shader. It then either registers itself as the
 * shared reference instance or copies that instance's current phase, and starts animating
 * RelativeStartAngle from 0 to 1 over Period, repeating forever. Setting Period runs the same
 * animation start again, so the ring always turns at the current speed.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls.Zui
{
    internal class UIIndeterminateProgressIndicatorEffect : UIBaseShaderEffect
    {
        /// <summary>
        /// The index passed to each PixelShaderConstantCallback must match the register the shader
        /// reads; giving two properties the same index, or shifting one, would feed a value into
        /// the wrong shader input.
        /// </summary>
        public static readonly DependencyProperty InnerRadiusProperty = DependencyProperty.Register("InnerRadius", typeof(double), typeof(UIIndeterminateProgressIndicatorEffect), new PropertyMetadata(0.45, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(UIIndeterminateProgressIndicatorEffect), new PropertyMetadata(0.333, PixelShaderConstantCallback(1)));

        /// <summary>
        /// Private and changed only by the animations below; its default of 1 tells StartAnimation
        /// that no partial loop is pending, so the endless 0-to-1 loop can start at once.
        /// </summary>
        private static readonly DependencyProperty RelativeStartAngleProperty = DependencyProperty.Register("RelativeStartAngle", typeof(double), typeof(UIIndeterminateProgressIndicatorEffect), new PropertyMetadata(1d, PixelShaderConstantCallback(2)));

        public static readonly DependencyProperty ActiveColorProperty = DependencyProperty.Register("ActiveColor", typeof(Color), typeof(UIIndeterminateProgressIndicatorEffect), new PropertyMetadata(Colors.Blue, PixelShaderConstantCallback(3)));
        public static readonly DependencyProperty InactiveColorProperty = DependencyProperty.Register("InactiveColor", typeof(Color), typeof(UIIndeterminateProgressIndicatorEffect), new PropertyMetadata(Colors.Blue, PixelShaderConstantCallback(4)));
        public static readonly DependencyProperty SmoothnessFactorProperty = DependencyProperty.Register("SmoothnessFactor", typeof(double), typeof(UIIndeterminateProgressIndicatorEffect), new PropertyMetadata(0.01, PixelShaderConstantCallback(5)));

        /// <summary>
        /// The change callback restarts the animation on RelativeStartAngle, replacing the running
        /// one, so a new Period takes effect without recreating the effect.
        /// </summary>
        public static readonly DependencyProperty PeriodProperty = DependencyProperty.Register("Period", typeof(TimeSpan), typeof(UIIndeterminateProgressIndicatorEffect), new PropertyMetadata(new TimeSpan(0, 0, seconds: 1), (o, args) => ((UIIndeterminateProgressIndicatorEffect)o).StartAnimation()));

        /// <summary>
        /// Weakly holds one reference instance whose phase later instances copy, so rings created
        /// later turn in step with it; being weak, it does not keep that effect alive, and once it
        /// is collected the next new instance becomes the reference.
        /// </summary>
        private static WeakReference<UIIndeterminateProgressIndicatorEffect> _MasterEffectReference = null;

        public double InnerRadius
        {
            get => (double)GetValue(InnerRadiusProperty);
            set => SetValue(InnerRadiusProperty, value);
        }

        public double Angle
        {
            get => (double)GetValue(AngleProperty);
            set => SetValue(AngleProperty, value);
        }

        private double RelativeStartAngle
        {
            get => (double)GetValue(RelativeStartAngleProperty);
            set => SetValue(RelativeStartAngleProperty, value);
        }

        public Color ActiveColor
        {
            get => (Color)GetValue(ActiveColorProperty);
            set => SetValue(ActiveColorProperty, value);
        }
        public Color InactiveColor
        {
            get => (Color)GetValue(InactiveColorProperty);
            set => SetValue(InactiveColorProperty, value);
        }
        public double SmoothnessFactor
        {
            get => (double)GetValue(SmoothnessFactorProperty);
            set => SetValue(SmoothnessFactorProperty, value);
        }

        public TimeSpan Period
        {
            get => (TimeSpan)GetValue(PeriodProperty);
            set => SetValue(PeriodProperty, value);
        }

        public UIIndeterminateProgressIndicatorEffect()
            : base("Zenlelio.WELVIREL.UI.Windows.Internal.Themes.Zui.Effects.UIIndeterminateProgressIndicatorEffect_PS2.ps",
                   "Zenlelio.WELVIREL.UI.Windows.Internal.Themes.Zui.Effects.UIIndeterminateProgressIndicatorEffect_PS3.ps")
        {
            // Property-changed callbacks do not fire for default values, so each register is
            // pushed here once to give the shader its starting values.
            UpdateShaderValue(InnerRadiusProperty);

            UpdateShaderValue(RelativeStartAngleProperty);
            UpdateShaderValue(ActiveColorProperty);
            UpdateShaderValue(InactiveColorProperty);
            UpdateShaderValue(SmoothnessFactorProperty);

            UpdateShaderValue(AngleProperty);

            UIIndeterminateProgressIndicatorEffect effectRef = null;

            // With no reference, or a collected one, this instance becomes the reference.
            // Otherwise the phase is copied only when the reference's dispatcher belongs to the
            // current thread, since reading its dependency property from another thread throws,
            // and only when both Periods are equal, since the same fraction would drift apart at a
            // different speed.
            if (!(_MasterEffectReference?.TryGetTarget(out effectRef) ?? false))
                _MasterEffectReference = new WeakReference<UIIndeterminateProgressIndicatorEffect>(this);
            else
                if (effectRef.Dispatcher.CheckAccess() && this.Period == effectRef.Period)
                this.RelativeStartAngle = effectRef.RelativeStartAngle;

            StartAnimation();
        }

        private void StartAnimation()
        {
            // With animations disabled, RelativeStartAngle keeps its current value and the ring is
            // drawn still.
            if (!IsAnimationEnabled)
                return;
            else if (Math.Abs(this.RelativeStartAngle - 1) < Double.Epsilon)
            {
                // The comparison is true only for exactly 1, which is the default or a copied
                // phase at the end of a loop; then the endless loop can start directly.
                BeginAnimation(RelativeStartAngleProperty, new DoubleAnimation(0, 1, Period) { RepeatBehavior = RepeatBehavior.Forever });
            }
            else
            {
                // Finishes the partial loop first, taking the fraction of Period still left; for
                // example, Period 1 s and RelativeStartAngle 0.25 give 0.75 s, so the value runs
                // from 0.25 to 1 in step with the copied instance.
                TimeSpan durationLeft = new TimeSpan((long)(this.Period.Ticks * (1 - this.RelativeStartAngle)));

                // This animation gives only a To value, so it starts from the current, copied
                // value rather than from 0.
                var animationStep1 = new DoubleAnimation(1, durationLeft);
                animationStep1.Completed += (object sender, EventArgs args) =>
                {
                    // Runs once, when the partial loop ends; starting the repeating loop at 0 here
                    // continues smoothly from 1, because the ring position wraps around at a full
                    // turn.
                    BeginAnimation(RelativeStartAngleProperty, new DoubleAnimation(0, 1, this.Period) { RepeatBehavior = RepeatBehavior.Forever });
                };
                BeginAnimation(RelativeStartAngleProperty, animationStep1);
            }
        }
    }
}
