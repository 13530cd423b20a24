/*
 * Turns an EUIEffects value into a WPF Effect through UIEffects.GetAsEffect. One shared converter
 * serves XAML through the markup extension and code through the static Instance, and conversion
 * back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
   /// <summary>
   /// Converts between <see cref="EUIEffects"/> and <see cref="System.Windows.Media.Effects.Effect"/>.
   /// </summary>
   public class UIEffectToEffect : MarkupExtension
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
            // Unset or non-EUIEffects input, null included, returns Binding.DoNothing, which
            // leaves the target's current effect in place.
            if (value == DependencyProperty.UnsetValue ||
                value is EUIEffects == false)
            {
               return Binding.DoNothing;
            }
            return UIEffects.GetAsEffect((EUIEffects)value);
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
         // Returns the same object as Instance, creating it on the first call, so every XAML use
         // shares one converter.
         return Instance;
      }

      #region Instance

      public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());

      #endregion
   }
}
