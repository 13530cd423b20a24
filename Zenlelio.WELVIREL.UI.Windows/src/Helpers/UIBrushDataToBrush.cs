using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
   /// <summary>
   /// The converter class.
   /// </summary>
   /// <remarks>
   /// Normally the Converter class would inherit from "IValueConverter"
   /// Using a ValueConversion attribute is a better way, but as we want to use it as
   /// markup extension and as a converter we split it into a public outer class
   /// for the markup extension and a private inner class for the converter.
   /// </remarks>
   public class UIBrushDataToBrush : MarkupExtension
   {
      #region class Converter : IValueConverter
      /// <remarks>
      /// Marked private to prevent inadvertent inheritance.
      /// </remarks>
      private class Converter : IValueConverter
      {
         #region interface IValueConverter

         public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
         {
            if (value == DependencyProperty.UnsetValue ||
                value is UIBrushData == false)
            {
               return Binding.DoNothing;
            }
            var uiBrushData = (UIBrushData)value;
            var brush = uiBrushData.ToBrush();
            // good idea, thumb won't become transparent after control is left
            if (brush is SolidColorBrush solidBrush &&
                string.Equals(parameter as string, "solid", StringComparison.InvariantCultureIgnoreCase))
            {
               // The "solid" parameter forces full opacity while keeping fully transparent brushes
               // transparent. For example, alpha 128 becomes 255, and alpha 0 stays 0.
               if (solidBrush.Color.A != 0)
               {
                  brush = new SolidColorBrush(Color.FromArgb(255, solidBrush.Color.R, solidBrush.Color.G, solidBrush.Color.B));
               }
            }
            return brush;
         }
         public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
         {
            if (value == DependencyProperty.UnsetValue ||
                value is Brush == false)
            {
               // Binding.ConvertBack will never be called.
               return Binding.DoNothing;
            }
            // Any non-null parameter throws, because a brush made opaque has lost the original
            // alpha and cannot be turned back faithfully.
            if (parameter == DependencyProperty.UnsetValue ||
                parameter != null)
            {
               throw new ArgumentException("Can not convert back brush with removed transparency information.");
            }
            var brush = (Brush)value;
            return brush.ToUIBrushData();
         }
         #endregion
      }
      #endregion
      private static Converter? _Converter = null;

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return Instance;
      }
      // NOTE: Provides a static member for backward compatibility ...
      #region Instance

      public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());

      #endregion
   }
}
