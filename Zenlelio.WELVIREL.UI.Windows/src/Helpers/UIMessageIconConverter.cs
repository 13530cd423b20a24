/*
 * Chooses the icon a message box shows. A singleton IMultiValueConverter maps the icon kind in
 * values[0] to an internal icon value, or passes through the custom icon in values[1] when the
 * kind is CUSTOM. ProvideValue hands the same Converter instance to every XAML use after the first
 * call creates it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Multi value converter that sets the value corresponding to the icon to display in the <see cref="UIMessageBox"/> according 
    /// to the <see cref="UIMessageBox"/> type and  the <see cref="IUIMessageBox.CustomIcon"/> values
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Maintainability is acceptable in this case")]
    internal class UIMessageIconConverter : MarkupExtension
    {
        /// <summary>
        /// Created on the first ProvideValue call and shared from then on; Converter keeps no
        /// state, so sharing it across bindings does not mix results.
        /// </summary>
        private static Converter _Converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _Converter ?? (_Converter = new Converter());
        }

        /// <summary>
        /// Required since UIMessageIconConverter inherits from <see cref="MarkupExtension"/>.
        /// If not here this constructor will be made automatically since it's a derived class.
        /// </summary>
        public UIMessageIconConverter()
        {
        }

        private class Converter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Exactly two values are required; an unset source at either index leaves the
                // target value untouched.
                if (values == null || values.Length != 2
                    || values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
                {
                    return Binding.DoNothing;
                }
                // Both values are cast before the switch, so values[1] must be an Enum or null
                // even when the kind is not CUSTOM, and a null or non-enum values[0] throws here.
                var messageIcon = (EUIMessageBoxIcon)values[0];
                var customIcon = (Enum)values[1];
                switch (messageIcon)
                {
                    case EUIMessageBoxIcon.INFORMATION:
                        return Zenlelio.WELVIREL.UI.Enumerations.EUIIconsInternal.Information;
                    case EUIMessageBoxIcon.WARNING:
                        return Zenlelio.WELVIREL.UI.Enumerations.EUIIconsInternal.Warning;
                    case EUIMessageBoxIcon.ERROR:
                        return Zenlelio.WELVIREL.UI.Enumerations.EUIIconsInternal.Error;
                    case EUIMessageBoxIcon.QUESTION:
                        return Zenlelio.WELVIREL.UI.Enumerations.EUIIconsInternal.Question;
                    case EUIMessageBoxIcon.SUCCESS:
                        return Zenlelio.WELVIREL.UI.Enumerations.EUIIconsInternal.Success;
                    case EUIMessageBoxIcon.CUSTOM:
                        // The custom icon is returned as is, so a null custom icon yields null.
                        return customIcon;
                    case EUIMessageBoxIcon.NONE:
                    // NONE and any value outside the listed members fall back to the default icon.
                    default:
                        return Zenlelio.WELVIREL.UI.Enumerations.EUIIconsInternal.Default;
                }
            }

            /// <summary>
            /// Binding back throws, so the converter only supports one-way bindings.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
