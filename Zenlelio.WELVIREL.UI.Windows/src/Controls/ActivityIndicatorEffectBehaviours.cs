/*
 * Attaches a shader-based progress indicator to a FrameworkElement through four attached
 * properties: IsActive, IsCancelling, IsPrimary and Percentage. A change to any of them runs
 * UpdateEffect. Under the Zui theme, UpdateEffect installs a UICapacityIndicatorEffect when
 * Percentage has a value and a UIIndeterminateProgressIndicatorEffect when it is null; it removes
 * the shader effect when the element goes inactive or the theme is not Zui. Once installed, the
 * effect is driven by bindings back to the element: colours come from UILayer bindings filtered by
 * IsPrimary and IsCancelling, geometry from the element's actual size, and the sweep from
 * Percentage. The converters are lazily created singletons, so every element shares their size
 * caches.
 */
using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using Helpers;
    using Enumerations;
    using Zui;

    /// <summary>
    /// Provides attached properties for activity status indication.
    /// </summary>
    public static class ActivityIndicatorEffectBehaviours
    {
        /// <summary>
        /// IsActive switches the indicator on or off. The change callback ignores targets that are
        /// not FrameworkElements, so setting this on another DependencyObject stores the value but
        /// never produces an effect.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.RegisterAttached("IsActive", typeof(Boolean), typeof(ActivityIndicatorEffectBehaviours), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, (o, arg) =>
            {
                if (o is FrameworkElement element)
                {
                    UpdateEffect(element);
                }
            }));

        /// <summary>
        /// Throws ArgumentNullException for a null element; every getter and setter in this class
        /// has the same guard.
        /// </summary>
        public static Boolean GetIsActive(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (Boolean)element.GetValue(IsActiveProperty);
        }

        public static void SetIsActive(FrameworkElement element, Boolean value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(IsActiveProperty, value);
        }

        /// <summary>
        /// IsCancelling never changes which effect type is installed. It only feeds the colour
        /// multibindings and, for the indeterminate effect, the period multibinding, so
        /// UpdateEffect leaves the existing effect in place and the bindings re-evaluate.
        /// </summary>
        public static readonly DependencyProperty IsCancellingProperty = DependencyProperty.RegisterAttached("IsCancelling", typeof(Boolean), typeof(ActivityIndicatorEffectBehaviours), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, (o, arg) =>
            {
                if (o is FrameworkElement element)
                {
                    UpdateEffect(element);
                }
            }));

        public static Boolean GetIsCancelling(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (Boolean)element.GetValue(IsCancellingProperty);
        }

        public static void SetIsCancelling(FrameworkElement element, Boolean value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(IsCancellingProperty, value);
        }

        /// <summary>
        /// IsPrimary only chooses between the LayerPrimary and LayerDefault colour pairs inside
        /// ColorConverter, so toggling it recolours the indicator without rebuilding the effect.
        /// </summary>
        public static readonly DependencyProperty IsPrimaryProperty = DependencyProperty.RegisterAttached("IsPrimary", typeof(Boolean), typeof(ActivityIndicatorEffectBehaviours), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, (o, arg) =>
            {
                if (o is FrameworkElement element)
                {
                    UpdateEffect(element);
                }
            }));

        public static Boolean GetIsPrimary(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (Boolean)element.GetValue(IsPrimaryProperty);
        }

        public static void SetIsPrimary(FrameworkElement element, Boolean value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(IsPrimaryProperty, value);
        }

        /// <summary>
        /// A null Percentage selects the indeterminate effect and any value selects the capacity
        /// effect. Moving between null and a number swaps the effect type, while changing one
        /// number to another only re-evaluates the Angle binding.
        /// </summary>
        public static readonly DependencyProperty PercentageProperty = DependencyProperty.RegisterAttached("Percentage", typeof(Byte?), typeof(ActivityIndicatorEffectBehaviours), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, (o, arg) =>
            {
                if (o is FrameworkElement element)
                {
                    UpdateEffect(element);
                }
            }));

        public static Byte? GetPercentage(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (Byte?)element.GetValue(PercentageProperty);
        }

        /// <summary>
        /// The change callback runs only when the stored value actually differs, so setting the
        /// same percentage twice does no extra work.
        /// </summary>
        public static void SetPercentage(FrameworkElement element, Byte? value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(PercentageProperty, value);
        }

        /// <summary>
        /// Reconciles the element's Effect with its properties in two steps: tear down a shader
        /// effect that no longer fits, then install a fresh one if the element is active and has
        /// none. Example: with IsActive true, Percentage going from 40 to null finds a capacity
        /// effect, releases it and assigns an indeterminate effect, while 40 to 60 passes both
        /// checks and keeps the effect.
        /// </summary>
        private static void UpdateEffect(FrameworkElement element)
        {
            bool isActive = GetIsActive(element);
            Byte? percentage = GetPercentage(element);

            // The theme is only consulted when one of the four properties changes, because this
            // private method is called only from their change callbacks.
            switch (ApplicationResources.Instance.ActiveThemeType)
            {
                case Zenlelio.WELVIREL.UI.Enumerations.EUITheme.Zui:
                    if (element.Effect is UIBaseShaderEffect)
                    {
                        // Releases the effect when the element is inactive or when the installed
                        // shader type does not match the mode implied by Percentage. A matching
                        // effect is kept so its live bindings go on updating it.
                        if (!isActive
                             || percentage != null && !(element.Effect is UICapacityIndicatorEffect)
                             || percentage == null && !(element.Effect is UIIndeterminateProgressIndicatorEffect))
                        {
                            ReleaseEffect(element);
                        }
                    }
                    // This check runs after the release above, so a mismatched effect is replaced
                    // within the same call. An Effect on the element that is not a
                    // UIBaseShaderEffect is overwritten here, since only UIBaseShaderEffect counts
                    // as already present.
                    if (isActive && !(element.Effect is UIBaseShaderEffect))
                    {
                        AssignZuiEffect(element, percentage);
                    }
                    break;

                default:
                    // Outside the Zui theme any UIBaseShaderEffect is removed, while effects of
                    // other types stay.
                    if (element.Effect is UIBaseShaderEffect)
                    {
                        ReleaseEffect(element);
                    }
                    break;
            }
        }

        /// <summary>
        /// Bindings are cleared before Effect is set to null, so the discarded effect no longer
        /// keeps bindings to the element. A null element or a non-shader effect makes this a no-op.
        /// </summary>
        private static void ReleaseEffect(FrameworkElement element)
        {
            if (element?.Effect is UIBaseShaderEffect effect)
            {
                ReleaseZuiEffect(effect);
                element.Effect = null;
            }
        }

        /// <summary>
        /// Layer keys handed to UILayer for the colour pair that ColorConverter uses when IsPrimary
        /// is true.
        /// </summary>
        public enum LayerPrimary
        {
            CapacityActive,
            CapacityInactive,
            CapacityHighlight,
            CapacityActiveCancel,
            CapacityInactiveCancel,
            CapacityHighlightCancel,
        }

        /// <summary>
        /// Layer keys handed to UILayer for the colour pair that ColorConverter uses when IsPrimary
        /// is false.
        /// </summary>
        public enum LayerDefault
        {
            CapacityActive,
            CapacityInactive,
            CapacityHighlight,
            CapacityActiveCancel,
            CapacityInactiveCancel,
            CapacityHighlightCancel,
            Indeterminate,
        }

        /// <summary>
        /// Creates the effect and wires each of its inputs to the element through bindings, so
        /// later size, percentage and flag changes reach the shader without another call here.
        /// Effect must be assigned first because every SetBinding below targets element.Effect.
        /// </summary>
        private static void AssignZuiEffect(FrameworkElement element, Byte? percentage)
        {
            if (percentage != null)
            {
                element.Effect = new UICapacityIndicatorEffect();

                {
                    // The order of the six bindings is the contract with ColorConverter:
                    // IsPrimary, IsCancelling, primary colour, primary cancel colour, default
                    // colour, default cancel colour.
                    MultiBinding multiBinding = new MultiBinding
                    {
                        Converter = ColorConverter
                    };

                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(IsPrimaryProperty) });
                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(IsCancellingProperty) });

                    // Each UILayer is a binding resolved through a FindAncestor search for the
                    // first FrameworkElement. ColorConverter requires all four to yield Color
                    // values; otherwise it returns Binding.DoNothing and the property keeps its
                    // previous value.
                    multiBinding.Bindings.Add(new UILayer(LayerPrimary.CapacityInactive) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });
                    multiBinding.Bindings.Add(new UILayer(LayerPrimary.CapacityInactiveCancel) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });
                    multiBinding.Bindings.Add(new UILayer(LayerDefault.CapacityInactive) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });
                    multiBinding.Bindings.Add(new UILayer(LayerDefault.CapacityInactiveCancel) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });

                    BindingOperations.SetBinding(element.Effect, UICapacityIndicatorEffect.InactiveColorProperty, multiBinding);
                }

                {
                    // Same shape as the inactive-colour binding but with the Active layer keys, so
                    // both colour properties follow IsPrimary and IsCancelling in the same way.
                    MultiBinding multiBinding = new MultiBinding
                    {
                        Converter = ColorConverter
                    };

                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(IsPrimaryProperty) });
                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(IsCancellingProperty) });

                    multiBinding.Bindings.Add(new UILayer(LayerPrimary.CapacityActive) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });
                    multiBinding.Bindings.Add(new UILayer(LayerPrimary.CapacityActiveCancel) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });
                    multiBinding.Bindings.Add(new UILayer(LayerDefault.CapacityActive) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });
                    multiBinding.Bindings.Add(new UILayer(LayerDefault.CapacityActiveCancel) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });

                    BindingOperations.SetBinding(element.Effect, UICapacityIndicatorEffect.ActiveColorProperty, multiBinding);
                }

                {
                    // InnerRadius and SmoothnessFactor both depend on the smaller of ActualWidth
                    // and ActualHeight, so they are recomputed on every resize.
                    MultiBinding multiBinding = new MultiBinding
                    {
                        Converter = InnerRadiusConverter
                    };

                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(FrameworkElement.ActualWidthProperty) });
                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(FrameworkElement.ActualHeightProperty) });

                    BindingOperations.SetBinding(element.Effect, UICapacityIndicatorEffect.InnerRadiusProperty, multiBinding);
                }

                {
                    MultiBinding multiBinding = new MultiBinding
                    {
                        Converter = SmoothnessFactorConverter
                    };

                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(FrameworkElement.ActualWidthProperty) });
                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(FrameworkElement.ActualHeightProperty) });

                    BindingOperations.SetBinding(element.Effect, UICapacityIndicatorEffect.SmoothnessFactorProperty, multiBinding);
                }

                {
                    // Angle tracks Percentage directly through AngleConverter, which maps 0 to 100
                    // onto 0.0 to 1.0.
                    BindingOperations.SetBinding(element.Effect, UICapacityIndicatorEffect.AngleProperty, new Binding { Source = element, Path = new PropertyPath(PercentageProperty), Converter = AngleConverter });
                }
            }
            else
            {
                // The indeterminate effect gets the same colour and geometry bindings as the
                // capacity effect but no Angle binding; its Period is bound instead.
                element.Effect = new UIIndeterminateProgressIndicatorEffect();

                {
                    MultiBinding multiBinding = new MultiBinding
                    {
                        Converter = ColorConverter
                    };

                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(IsPrimaryProperty) });
                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(IsCancellingProperty) });

                    multiBinding.Bindings.Add(new UILayer(LayerPrimary.CapacityInactive) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });
                    multiBinding.Bindings.Add(new UILayer(LayerPrimary.CapacityInactiveCancel) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });
                    multiBinding.Bindings.Add(new UILayer(LayerDefault.CapacityInactive) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });
                    multiBinding.Bindings.Add(new UILayer(LayerDefault.CapacityInactiveCancel) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });

                    BindingOperations.SetBinding(element.Effect, UIIndeterminateProgressIndicatorEffect.InactiveColorProperty, multiBinding);
                }

                {
                    MultiBinding multiBinding = new MultiBinding
                    {
                        Converter = ColorConverter
                    };

                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(IsPrimaryProperty) });
                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(IsCancellingProperty) });

                    multiBinding.Bindings.Add(new UILayer(LayerPrimary.CapacityActive) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });
                    multiBinding.Bindings.Add(new UILayer(LayerPrimary.CapacityActiveCancel) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });
                    multiBinding.Bindings.Add(new UILayer(LayerDefault.CapacityActive) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });
                    multiBinding.Bindings.Add(new UILayer(LayerDefault.CapacityActiveCancel) { State = EUILayerState.Enabled, IsLayerStateAsColor = true, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1) });

                    BindingOperations.SetBinding(element.Effect, UIIndeterminateProgressIndicatorEffect.ActiveColorProperty, multiBinding);
                }

                {
                    // IfElse.Instance receives IsCancelling and then two constant periods of two
                    // and one seconds, and that converter chooses between them. A Binding with a
                    // Source and no Path yields the source object itself, so these act as fixed
                    // inputs.
                    MultiBinding multiBinding = null;

                    multiBinding = new MultiBinding
                    {
                        Converter = IfElse.Instance
                    };

                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(IsCancellingProperty), });
                    multiBinding.Bindings.Add(new Binding { Source = TimeSpan.FromSeconds(2) });
                    multiBinding.Bindings.Add(new Binding { Source = TimeSpan.FromSeconds(1) });

                    BindingOperations.SetBinding(element.Effect, UIIndeterminateProgressIndicatorEffect.PeriodProperty, multiBinding);
                }

                {
                    MultiBinding multiBinding = new MultiBinding
                    {
                        Converter = InnerRadiusConverter
                    };

                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(FrameworkElement.ActualWidthProperty) });
                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(FrameworkElement.ActualHeightProperty) });

                    BindingOperations.SetBinding(element.Effect, UIIndeterminateProgressIndicatorEffect.InnerRadiusProperty, multiBinding);
                }

                {
                    MultiBinding multiBinding = new MultiBinding
                    {
                        Converter = SmoothnessFactorConverter
                    };

                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(FrameworkElement.ActualWidthProperty) });
                    multiBinding.Bindings.Add(new Binding { Source = element, Path = new PropertyPath(FrameworkElement.ActualHeightProperty) });

                    BindingOperations.SetBinding(element.Effect, UIIndeterminateProgressIndicatorEffect.SmoothnessFactorProperty, multiBinding);
                }
            }
        }

        /// <summary>
        /// Clears the bindings for each known effect type and ignores any other UIBaseShaderEffect.
        /// </summary>
        private static void ReleaseZuiEffect(UIBaseShaderEffect effect)
        {
            if (effect is UICapacityIndicatorEffect capacityIndicatorEffect)
            {
                BindingOperations.ClearBinding(capacityIndicatorEffect, UICapacityIndicatorEffect.InactiveColorProperty);
                BindingOperations.ClearBinding(capacityIndicatorEffect, UICapacityIndicatorEffect.ActiveColorProperty);
                BindingOperations.ClearBinding(capacityIndicatorEffect, UICapacityIndicatorEffect.HighlightColorProperty);
                BindingOperations.ClearBinding(capacityIndicatorEffect, UICapacityIndicatorEffect.InnerRadiusProperty);
                BindingOperations.ClearBinding(capacityIndicatorEffect, UICapacityIndicatorEffect.SmoothnessFactorProperty);
                BindingOperations.ClearBinding(capacityIndicatorEffect, UICapacityIndicatorEffect.AngleProperty);
            }
            else if (effect is UIIndeterminateProgressIndicatorEffect indeterminateProgressIndicatorEffect)
            {
                BindingOperations.ClearBinding(indeterminateProgressIndicatorEffect, UIIndeterminateProgressIndicatorEffect.ActiveColorProperty);
                BindingOperations.ClearBinding(indeterminateProgressIndicatorEffect, UIIndeterminateProgressIndicatorEffect.InactiveColorProperty);
                BindingOperations.ClearBinding(indeterminateProgressIndicatorEffect, UIIndeterminateProgressIndicatorEffect.PeriodProperty);
                BindingOperations.ClearBinding(indeterminateProgressIndicatorEffect, UIIndeterminateProgressIndicatorEffect.InnerRadiusProperty);
                BindingOperations.ClearBinding(indeterminateProgressIndicatorEffect, UIIndeterminateProgressIndicatorEffect.SmoothnessFactorProperty);
            }
        }

        /// <summary>
        /// Looks up a value for the smaller of two sizes in a table of known sizes. When no size
        /// matches, it interpolates a Lagrange polynomial through the table and appends the result,
        /// so the next lookup of that size is a direct hit. Example: width 32 and height 48 give
        /// size 32, which matches the second entry and returns its value without interpolation.
        /// </summary>
        private static double GetValueAndCache(double size1, double size2, List<double> sizes, List<double> values)
        {
            double size = Math.Min(size1, size2);
            // DoubleFloatHelpers.Compare decides equality, so any size that compares equal to a
            // cached entry reuses its value.
            int index = sizes.FindIndex(s => DoubleFloatHelpers.Compare(s, size) == 0);

            if (index >= 0)
            {
                return values[index];
            }
            else
            {
                double value = UI.MathHelpers.InterpolateLagrangePolynomial(size, sizes, values);
                // Each new distinct size adds one entry to both lists. That entry then becomes an
                // extra point for later interpolations, because the same lists are passed in each
                // time.
                sizes.Add(size);
                values.Add(value);

                return value;
            }
        }

        /// <summary>
        /// Maps element size to the shader's InnerRadius: size 16 gives 0.3125, 32 gives 0.375 and
        /// 72 gives 0.4306, and other sizes are interpolated and cached.
        /// </summary>
        private class InnerRadiusConverterInt : IMultiValueConverter
        {
            public Object Convert(Object[] values, System.Type targetType, Object parameter, CultureInfo culture)
            {
                // Returns 0.0 for a null or wrong-length value array, or for a NaN size, instead
                // of passing NaN into the interpolation.
                if (values == null || values.Length != 2 || double.IsNaN((double)values[0]) || double.IsNaN((double)values[1]))
                {
                    return 0.0;
                }

                return ActivityIndicatorEffectBehaviours.GetValueAndCache((double)values[0], (double)values[1], _Sizes, _Values);
            }

            public Object[] ConvertBack(Object value, System.Type[] targetTypes, Object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// The lists are parallel: the value at each index belongs to the size at the same
            /// index, and both must stay the same length for GetValueAndCache. They live on the
            /// shared singleton, so all elements use them.
            /// </summary>
            private readonly List<double> _Sizes = new List<double> { 16.0, 32.0, 72.0 };
            private readonly List<double> _Values = new List<double> { 0.3125, 0.375, 0.4306 };
        }

        /// <summary>
        /// Maps element size to SmoothnessFactor, which falls as the element grows: 0.060 at size
        /// 16, 0.037 at 32 and 0.018 at 72. Other sizes are interpolated and cached the same way as
        /// InnerRadius.
        /// </summary>
        private class SmoothnessFactorConverterInt : IMultiValueConverter
        {
            public Object Convert(Object[] values, System.Type targetType, Object parameter, CultureInfo culture)
            {
                if (values == null || values.Length != 2 || double.IsNaN((double)values[0]) || double.IsNaN((double)values[1]))
                {
                    return 0.0;
                }

                return ActivityIndicatorEffectBehaviours.GetValueAndCache((double)values[0], (double)values[1], _Sizes, _Values);
            }

            public Object[] ConvertBack(Object value, System.Type[] targetTypes, Object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            private readonly List<double> _Sizes = new List<double> { 16.0, 32.0, 72.0 };
            private readonly List<double> _Values = new List<double> { 0.060, 0.037, 0.018 };
        }

        /// <summary>
        /// Chooses one of four colours from the two flags. IsPrimary selects the pair at indices 2
        /// and 3, otherwise the pair at 4 and 5 is used, and IsCancelling selects the second colour
        /// of the pair. Example: IsPrimary false and IsCancelling true return values[5], which in
        /// the inactive-colour binding is the LayerDefault.CapacityInactiveCancel colour.
        /// </summary>
        private class ColorConverterInt : IMultiValueConverter
        {
            public Object Convert(Object[] values, System.Type targetType, Object parameter, CultureInfo culture)
            {
                // Any missing or mistyped flag or colour leaves the target unchanged, because the
                // method returns Binding.DoNothing.
                if (values == null || values.Length != 6
                    || !(values[0] is System.Boolean)
                    || !(values[1] is System.Boolean)
                    || !(values[2] is System.Windows.Media.Color)
                    || !(values[3] is System.Windows.Media.Color)
                    || !(values[4] is System.Windows.Media.Color)
                    || !(values[5] is System.Windows.Media.Color))
                {
                    return Binding.DoNothing;
                }
                else
                {
                    // The local names inactive and active describe slot positions, not layer
                    // types. Slots 2 and 3 hold the primary pair and slots 4 and 5 the default
                    // pair, whichever colour property the multibinding targets.
                    bool isPrimary = (bool)values[0];
                    bool isCancelling = (bool)values[1];

                    System.Windows.Media.Color inactive = (System.Windows.Media.Color)values[2];
                    System.Windows.Media.Color inactiveCancel = (System.Windows.Media.Color)values[3];
                    System.Windows.Media.Color active = (System.Windows.Media.Color)values[4];
                    System.Windows.Media.Color activeCancel = (System.Windows.Media.Color)values[5];

                    if (isPrimary && isCancelling)
                    {
                        return inactiveCancel;
                    }
                    else if (isPrimary)
                    {
                        return inactive;
                    }

                    if (isCancelling)
                    {
                        return activeCancel;
                    }

                    return active;
                }
            }

            public Object[] ConvertBack(Object value, System.Type[] targetTypes, Object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Byte % 101 lifts to a nullable int, so 50 gives 0.5 and 100 gives 1.0, while values
        /// above 100 wrap: 101 gives 0.0 and 150 gives 0.49. A null or non-byte value makes the
        /// whole expression null, and the ?? operator turns that into 0.0.
        /// </summary>
        private class AngleConverterInt : IValueConverter
        {
            public Object Convert(Object value, System.Type targetType, Object parameter, CultureInfo culture)
            {
                return (value as Byte?) % 101 / 100.0 ?? 0.0;
            }

            public Object ConvertBack(Object value, System.Type targetType, Object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Backing fields for the lazily created converter singletons below; each is built on first
        /// access and then reused by every binding in this class.
        /// </summary>
        private static IMultiValueConverter _ZuiInnerRadiusConverter = null;
        private static IMultiValueConverter _ZuiSmoothnessFactorConverter = null;
        private static IValueConverter _AngleConverter = null;
        private static IMultiValueConverter _ZuiColorConverter = null;

        /// <summary>
        /// Each of these properties hands out a single instance, so the size caches inside the
        /// InnerRadius and SmoothnessFactor converters build up across all elements for as long as
        /// the class is loaded.
        /// </summary>
        private static IValueConverter AngleConverter { get { return _AngleConverter ?? (_AngleConverter = new AngleConverterInt()); } }
        private static IMultiValueConverter InnerRadiusConverter { get { return _ZuiInnerRadiusConverter ?? (_ZuiInnerRadiusConverter = new InnerRadiusConverterInt()); } }
        private static IMultiValueConverter SmoothnessFactorConverter { get { return _ZuiSmoothnessFactorConverter ?? (_ZuiSmoothnessFactorConverter = new SmoothnessFactorConverterInt()); } }
        private static IMultiValueConverter ColorConverter { get { return _ZuiColorConverter ?? (_ZuiColorConverter = new ColorConverterInt()); } }
    }
}
