/*
 * Supplies one shared converter that upper-cases bound strings using the current culture, usable
 * as a XAML markup extension or in code through the static Instance. The extension and the
 * property hand out the same lazily created object.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
   /// <summary>
   /// Converts a string to full capitalized string
   /// </summary>
   public class StringToCapitalizedString : MarkupExtension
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
            // Unset or non-string values, null included, return Binding.DoNothing, so the target
            // keeps its current value instead of receiving an unconverted one.
            if (value == DependencyProperty.UnsetValue ||
                value is string convertValue == false)
            {
               return Binding.DoNothing;
            }
            // string.ToUpper considers the local culture
            return convertValue.ToUpper(CultureInfo.CurrentCulture);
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
      /// Created on first access and reused by every later call, whether from XAML or from code.
      /// </summary>
      public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());
      #endregion
   }
}
