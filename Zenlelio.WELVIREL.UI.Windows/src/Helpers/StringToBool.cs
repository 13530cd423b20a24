/*
 * Supplies one shared converter that turns a bound value into a bool, true when it is a string
 * with any non-whitespace character, usable in XAML as a markup extension or in code through the
 * static Instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
   public sealed class StringToBool : MarkupExtension
   {
      private static Converter? _Converter = null;

      #region class Converter : IValueConverter
      /// <remarks>
      /// Marked private to prevent inadvertent inheritance.
      /// </remarks>
      private class Converter : IValueConverter
      {
         #region interface IValueConverter

         public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
         {
            // A value that is not a string, including null, counts as empty because the as-cast
            // yields null, so "  " gives false and "a" gives true.
            var showCanvas = string.IsNullOrWhiteSpace(value as string) == false;

            // Only the exact parameter "negate" inverts the result; any other parameter is
            // ignored.
            if (parameter as string == "negate")
            {
               return !showCanvas;
            }

            return showCanvas;
         }

         public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
         {
            throw new NotImplementedException();
         }
         #endregion
      }
      #endregion

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return Instance;
      }
      #region Instance

      public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());

      #endregion
   }
}
