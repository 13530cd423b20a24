/*
 * Builds, at run time, a focus visual style for the expander toggle button. A converter receives
 * the ToggleButton as its binding value and returns a Style whose template is a single dashed,
 * rounded Rectangle stroked with the button's Foreground. The rectangle's bottom margin is derived
 * from the button's ActualHeight and the binding's ConverterParameter. One shared converter
 * instance is created lazily and exposed through a static property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    partial class UICollapsibleArea
    {
        #region LOCAL TYPES
        private class ExpanderToggleButtonFocusVisualStyleConverterInt : IValueConverter
        {
            private const string _ID_KEY = "UIFocusVisualStyle_Generated_By_Parameterized_SpecialConverter";

            /// <summary>
            /// Each successful call builds a fresh Rectangle factory, template and Style; nothing
            /// is cached between calls.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                ToggleButton button = null;

                if (value != DependencyProperty.UnsetValue)
                {
                    button = value as ToggleButton;
                }

                // A value that is unset or not a ToggleButton yields Binding.DoNothing, leaving
                // the target's current focus visual untouched.
                if (button == null)
                {
                    return Binding.DoNothing;
                }

                var child = new FrameworkElementFactory(typeof(Rectangle));

                child.SetBinding(Shape.StrokeProperty, new Binding
                {
                    Source = button,
                    Path = new PropertyPath(Control.ForegroundProperty)
                });
                child.SetValue(Shape.StrokeThicknessProperty, 1.0d);
                child.SetValue(Shape.StrokeDashArrayProperty, new DoubleCollection(new[]
                {
                    4.0d,
                    4.0d
                }));
                child.SetValue(Rectangle.RadiusXProperty, 3.0d);
                child.SetValue(Rectangle.RadiusYProperty, 3.0d);
                // The button's ActualHeight, combined with the caller's converter parameter by the
                // Calculator converter, is stored in the rectangle's Tag so the margin binding
                // below can read it from the same element.
                child.SetBinding(Rectangle.TagProperty, new Binding
                {
                    Source = button,
                    Path = new PropertyPath(ActualHeightProperty),
                    Converter = Helpers.Calculator.Instance,
                    ConverterParameter = parameter
                });
                // The margin is built from Tag with ThicknessCreator and the pattern "0 0 0 1", so
                // a change of the button's height flows through Tag into the rectangle's margin.
                child.SetBinding(Rectangle.MarginProperty, new Binding
                {
                    RelativeSource = RelativeSource.Self,
                    Path = new PropertyPath(TagProperty),
                    Converter = Helpers.XamlHidden.ThicknessCreator.Instance,
                    ConverterParameter = "0 0 0 1"
                });

                var template = new ControlTemplate(typeof(Control))
                {
                    VisualTree = child
                };

                var style = new Style(typeof(Control));

                style.Setters.Add(new Setter(Control.TemplateProperty, template));
                // The boolean resource entry under _ID_KEY marks the style as one produced by this
                // converter.
                style.Resources.Add(_ID_KEY, true);

                return style;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
        #endregion
        #region STATIC FIELDS
        /// <summary>
        /// Created on first read of ExpanderToggleButtonFocusVisualStyleConverter and reused
        /// afterwards; the converter keeps no per-call state.
        /// </summary>
        private static IValueConverter _ExpanderToggleButtonFocusVisualStyleConverter;
        #endregion
        #region STATIC PROPERTIES
        /// <summary>
        /// Gets a value, that can be used to create a specified style at the runtime.
        /// For the <seealso cref="Rectangle"/> binding parameter, set the <see cref="BindingBase.ConverterParameter"/> property of <see cref="Binding"/> instance to double value, that defines the <seealso cref="FrameworkElement.Margin"/> in bottom.
        /// </summary>
        public static IValueConverter ExpanderToggleButtonFocusVisualStyleConverter => _ExpanderToggleButtonFocusVisualStyleConverter ?? (_ExpanderToggleButtonFocusVisualStyleConverter = new ExpanderToggleButtonFocusVisualStyleConverterInt());
        #endregion
    }
}
