/*
 * Maps an EUICursors value to a WPF Cursor by looking it up in UICursors.Dictionary. One shared
 * converter serves both as a markup extension and as the static Instance, and conversion back is
 * not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
   public class UICursorsToCursor : MarkupExtension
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
            // Unset or non-EUICursors input, null included, yields Cursors.None, so the element
            // shows no cursor rather than keeping its previous one.
            if (value == DependencyProperty.UnsetValue ||
                value is EUICursors == false)
            {
               return Cursors.None;
            }
            return UICursors.Dictionary[(EUICursors)value];
         }
         public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
         {
            throw new NotImplementedException();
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

      /// <summary>
      /// Created on first use and reused afterwards.
      /// </summary>
      public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());

      #endregion
   }
}
