using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
   /// <summary>
   /// Converter between <see cref="EUIColors"/> and <see cref="System.Windows.Media.Pen"/>.
   /// </summary>
   public class UIColorToPen : MarkupExtension
   {
      #region class Converter : IValueConverter
      /// <remarks>
      /// Marked private to prevent inadvertent inheritance.
      /// </remarks>
      private sealed class Converter : IValueConverter
      {
         #region interface IValueConverter

         public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
         {
            if (value == DependencyProperty.UnsetValue ||
                value is EUIColors == false)
            {
               return Binding.DoNothing;
            }
            // get the modifier, thickness of the pen
            var thickness = parameter != DependencyProperty.UnsetValue ?
               parameter as double? ?? double.Parse(parameter as string ?? "1", CultureInfo.InvariantCulture) :
               1;
            // create a pen from our solid color brush
            return UIColorsHelpers.GetAsBrush((EUIColors)value).GetAsPen(thickness);
         }
         public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
         {
            // Binding.ConvertBack will never be called.
            // beware of one-way-to-source bindings, will return null
            if (value == DependencyProperty.UnsetValue ||
                value is System.Windows.Media.Pen == false)
            {
               return null;
            }
            var penColor = (System.Windows.Media.Pen)value;
            return penColor.Brush.GetAsEUIColors();
         }
         #endregion
      }
      #endregion
      private static Converter? _Converter = null;

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return Instance;
      }

      #region Instance

      public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());

      #endregion
   }
}
