/*
 * Supplies one shared converter that turns a FrameworkElement into a focus-visual Style drawing a
 * dashed, round-cornered rectangle stroked with the element's Foreground. Each style it creates
 * carries a marker resource. When the element's current FocusVisualStyle already has that marker,
 * that style is returned instead of a new one being built.
 */
#region Using directives

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
  /// <summary>
  /// Creates a <see cref="Style" />, which builds the focus visuals for controls based on the current
  /// <see cref="FrameworkElement.Foreground" />.
  /// </summary>
  public class UIForegroundToVisualFocusStyle : MarkupExtension
  {
    /// <summary>
    /// Created on the first access of Instance and reused afterwards.
    /// </summary>
    private static Converter _Converter;

    /// <summary>
    /// Helper class which creates a <see cref="Style" /> from the specified parameter.
    /// </summary>
    private sealed class Converter : IValueConverter
    {
      #region Private Members

      /// <summary>
      /// Marker key added to each generated style's Resources; it differs from the parameterized
      /// converter's key, so a style made by one is not reused by the other.
      /// </summary>
      private const string _ID_KEY = @"UIFocusVisualStyle_Generated_By_SpecialConverter";

      #endregion


      #region Interface implementations

      #region IValueConverter

      /// <inheritdoc />
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // Any value that is not a FrameworkElement, including null, leaves the target unchanged.
        if (value == DependencyProperty.UnsetValue || !(value is FrameworkElement RootElement))
        {
          return Binding.DoNothing;
        }

        if (RootElement.FocusVisualStyle?.Resources.Contains(_ID_KEY) == true)
        {
          return RootElement.FocusVisualStyle;
        }

        // Because the stroke is bound rather than copied, a later Foreground change recolors the
        // existing focus rectangle without needing a new style.
        Binding ForegroundBindingHelper = new Binding
                                          {
                                            Source = RootElement,
                                            Path = new PropertyPath("Foreground")
                                          };

        ControlTemplate Template = new ControlTemplate(typeof(Control));

        FrameworkElementFactory Rectangle = new FrameworkElementFactory(typeof(Rectangle));
        Rectangle.SetBinding(Shape.StrokeProperty, ForegroundBindingHelper);
        // Unlike the parameterized converter, these sizes are fixed device-independent values and
        // are not scaled by DPI.
        Rectangle.SetValue(Shape.StrokeThicknessProperty, 1.0);
        Rectangle.SetValue(Shape.StrokeDashArrayProperty,
                           new DoubleCollection
                             {
                               4.0,
                               4.0
                             });
        Rectangle.SetValue(System.Windows.Shapes.Rectangle.RadiusXProperty, 3.0);
        Rectangle.SetValue(System.Windows.Shapes.Rectangle.RadiusYProperty, 3.0);

        Template.VisualTree = Rectangle;

        Style RetVal = new Style(typeof(Control))
                       {
                         Setters = {
                                     new Setter(Control.TemplateProperty, Template)
                                   }
                       };

        RetVal.Resources.Add(_ID_KEY, true);

        return RetVal;
      } /* Convert */

      /// <inheritdoc />
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => 
        throw new NotSupportedException(@"ConvertBack is not supported");

      #endregion

      #endregion
    } /* Converter */


    #region Public methods

    /// <summary>
    /// Returns the converter instance.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider) => Instance;

    #endregion


    #region Public properties

    /// <summary>
    /// Gets the one and only <see cref="IValueConverter" /> instance.
    /// </summary>
    public static IValueConverter Instance => _Converter ??= new Converter();

    #endregion
  } /* UIForegroundToVisualFocusStyle */
} /* Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden */
