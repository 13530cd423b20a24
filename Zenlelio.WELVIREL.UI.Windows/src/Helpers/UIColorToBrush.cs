using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
   /// <summary>
   /// Converter between <see cref="EUIColors"/> and <see cref="Brush"/>.   
   /// </summary>
   /// <remarks>
   /// ConverterParameter is a Rect, i.e. from:to, which is optional and if not provided 
   /// is 0,0:1,1.
   /// </remarks>
   public class UIColorToBrush : MarkupExtension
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
            // Unknown input gives Transparent instead of DoNothing, so the target never keeps a
            // stale brush.
            if (value == DependencyProperty.UnsetValue ||
                value is EUIColors uiColor == false)
            {
               return Brushes.Transparent;
            }
            // parameter
            var fromTo = parameter as Rect? ??
                         new Rect(new Point(0, 0), new Point(1, 1));

            // try get a value that shouldn't be converted with a gradient plus opacity plus start & end location as brush
            if (uiColor.GetAsColor() == null)
            {
               return uiColor.GetAsBrush(fromTo.TopLeft, fromTo.BottomRight);
            }
            // or just get a simple brush
            return uiColor.GetAsBrush();
         }
         public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
         {
            // Binding.ConvertBack will never be called.
            // beware of one-way-to-source bindings, will return null
            if (value == DependencyProperty.UnsetValue ||
                value is Brush == false)
            {
               return null;
            }
            var brushColor = (Brush)value;
            return brushColor.GetAsEUIColors();
         }
         #endregion
      }
      #endregion
      private static Converter? _Converter = null;

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return Instance;
      }

      /// <summary>
      /// Get the static instance of the <see cref="Converter"/>.
      /// </summary>
      public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());
   }
}
