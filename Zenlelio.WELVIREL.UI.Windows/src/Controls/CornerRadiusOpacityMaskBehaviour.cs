/*
 * Clips a framework element to rounded corners through two attached properties. When CornerRadius
 * changes on an element whose HasCornerRadius flag is already true, the element gets an opacity
 * mask drawn from a black rounded Border sized to the element. Only the CornerRadius change
 * triggers this, so the flag must be set first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public static class CornerRadiusOpacityMaskBehaviour
    {
        /// <summary>
        /// The registered name becomes "HasCornerRadius", which matches the GetHasCornerRadius and
        /// SetHasCornerRadius accessors that WPF pairs with an attached property.
        /// </summary>
        public static readonly DependencyProperty HasCornerRadiusProperty =
            DependencyProperty.RegisterAttached(nameof(HasCornerRadiusProperty).Replace("Property", ""),
                typeof(bool), typeof(CornerRadiusOpacityMaskBehaviour), new PropertyMetadata(false));

        public static bool GetHasCornerRadius(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (bool)element.GetValue(HasCornerRadiusProperty);
        }

        public static void SetHasCornerRadius(FrameworkElement element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(HasCornerRadiusProperty, value);
        }

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached(nameof(CornerRadiusProperty).Replace("Property", ""),
                typeof(CornerRadius), typeof(CornerRadiusOpacityMaskBehaviour), new FrameworkPropertyMetadata(new CornerRadius(),
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    (d, e) =>
                    {
                        var value = (CornerRadius)e.NewValue;
                        var element = d as FrameworkElement;
                        // The flag is only read here, so turning it on later builds no mask.
                        // Setting a radius equal to the current value raises no change callback
                        // either.
                        if (element != null && (bool)element.GetValue(HasCornerRadiusProperty))
                        {
                            // An opacity mask uses only the brush's alpha, so the opaque black
                            // fill keeps the element visible inside the rounded border and
                            // transparent outside its corners.
                            var border = new Border
                            {
                                Background = Brushes.Black,
                                CornerRadius = value
                            };

                            // These bindings keep the border, and so the mask, at the element's
                            // actual size as it resizes.
                            border.SetBinding(FrameworkElement.WidthProperty, new Binding("ActualWidth") { Source = element });
                            border.SetBinding(FrameworkElement.HeightProperty, new Binding("ActualHeight") { Source = element });

                            // Each radius change replaces whatever OpacityMask the element had
                            // before.
                            element.OpacityMask = new VisualBrush
                            {
                                Visual = border
                            };
                        }
                    }));

        public static CornerRadius GetCornerRadius(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (CornerRadius)element.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(FrameworkElement element, CornerRadius value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(CornerRadiusProperty, value);
        }
    }
}
