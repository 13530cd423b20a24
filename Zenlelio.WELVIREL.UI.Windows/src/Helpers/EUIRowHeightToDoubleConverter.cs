/*
 * Turns a row height mode into a numeric height for bindings. Used in markup, the extension hands
 * out one shared converter. That converter maps each mode to a spacing layer, looks up the layer's
 * spacing in the application resources and returns the Left value of its default-scheme thickness.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Markup extension class to convert the <see cref="EUIRowHeightMode"/> into a real value.
    /// The default value for this Extension is <see cref="double.NaN"/>
    /// </summary>
    internal class EUIRowHeightToDoubleConverter : MarkupExtension
    {
        /// <summary>
        /// Converter class to convert <see cref="EUIRowHeightMode"/> into a real value.
        /// </summary>
        private class Converter : IValueConverter
        {
            /// <inheritdoc/>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                EUIRowHeightMode? mode;
                // Any value that is not an EUIRowHeightMode, including an unset value, returns
                // Binding.DoNothing, so the target keeps its current value.
                if (value != null && value != DependencyProperty.UnsetValue && value is EUIRowHeightMode)
                {
                    mode = (EUIRowHeightMode)value;
                }
                else
                {
                    return Binding.DoNothing;
                }
                Enum layer;
                switch (mode)
                {
                    case EUIRowHeightMode.XS:
                        {
                            // Each of the five modes maps to the spacing layer with the same size
                            // name.
                            layer = UICommonLayers.SpacingRowHeight.XS;
                            break;
                        }
                    case EUIRowHeightMode.S:
                        {
                            layer = UICommonLayers.SpacingRowHeight.S;
                            break;
                        }
                    case EUIRowHeightMode.M:
                        {
                            layer = UICommonLayers.SpacingRowHeight.M;
                            break;
                        }
                    case EUIRowHeightMode.L:
                        {
                            layer = UICommonLayers.SpacingRowHeight.L;
                            break;
                        }
                    case EUIRowHeightMode.XL:
                        {
                            layer = UICommonLayers.SpacingRowHeight.XL;

                            break;
                        }
                    default:
                        {
                            // Modes without a layer return the parameter when it is a boxed
                            // double, and NaN otherwise. A plain string parameter from markup is
                            // not a double, so it yields NaN.
                            return parameter as double? ?? double.NaN;
                        }
                }
                ((IUILayersStorage)ApplicationResources.Instance).TryGetLayerSpacing(layer, out UILayerSpacing spacing);
                // Only the Left value is used as the height, and a null thickness makes the
                // converter return null.
                Thickness? thickness = spacing.GetThickness(EUISpacingScheme.Default, EUILayoutAreaType.Undefined);
                return thickness?.Left;
            }

            /// <inheritdoc/>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Works one way only: converting back throws.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Created on the first read of Instance, then shared by every use of the extension.
        /// </summary>
        private static Converter _Converter;

        /// <summary>
        /// Gets the <see cref="IValueConverter"/>.
        /// </summary>
        public static IValueConverter Instance
        {
            get
            {
                return _Converter ?? (_Converter = new Converter());
            }
        }

        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every markup use gets this same instance, so the converter must keep no per-binding
            // state.
            return Instance;
        }
    }
}
