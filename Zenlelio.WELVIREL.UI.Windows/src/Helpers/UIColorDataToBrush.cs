/*
 * Two markup extensions, each handing out one lazily created shared converter, map UIColorData
 * into WPF: one yields a new SolidColorBrush, the other a Color. Both convert back from either a
 * string, passed to the UIColorData constructor, or the WPF value, passed to ToUIColorData.
 * Anything unset or of another type returns Binding.DoNothing in either direction, so the bound
 * value is left unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
   public sealed class UIColorDataToBrush : MarkupExtension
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
            // The is-check also rejects null, so only real UIColorData reaches the cast below.
            if (value == DependencyProperty.UnsetValue ||
                value is UIColorData == false)
            {
               return Binding.DoNothing;
            }
            var colorData = (UIColorData)value;
            // A new brush is built on each call, so each binding gets its own SolidColorBrush.
            return new SolidColorBrush(colorData.ToColor());
         }
         public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
         {
            // Because && binds tighter than ||, the type part reads as "neither SolidColorBrush
            // nor string". The exact GetType comparison accepts only SolidColorBrush itself, not
            // subclasses or other brush kinds.
            if (value == null ||
                value == DependencyProperty.UnsetValue ||
                value.GetType() != typeof(SolidColorBrush) &&
                value.GetType() != typeof(string))
            {
               // Binding.ConvertBack will never be called.
               return Binding.DoNothing;
            }
            if (value is string stringValue)
            {
               return new UIColorData(stringValue);
            }
            var brush = (SolidColorBrush)value;
            return brush.Color.ToUIColorData();
         }
         #endregion
      }
      #endregion
      private static Converter? _Converter = null;

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         // Uses the same field as Instance, so XAML and code get one converter object.
         return _Converter ?? (_Converter = new Converter());
      }

      #region Instance

      public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());

      #endregion
   }

   public sealed class UIColorDataToColor : MarkupExtension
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
                value is UIColorData == false)
            {
               return Binding.DoNothing;
            }
            var colorData = (UIColorData)value;
            return colorData.ToColor();
         }
         public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
         {
            // Color is a struct, so a boxed Color matches typeof(Color) exactly; a string is
            // instead passed to the UIColorData constructor below.
            if (value == null ||
                value == DependencyProperty.UnsetValue ||
                value.GetType() != typeof(Color) &&
                value.GetType() != typeof(string))
            {
               // Binding.ConvertBack will never be called.
               return Binding.DoNothing;
            }
            if (value is string stringValue)
            {
               return new UIColorData(stringValue);
            }
            // The type test above guarantees that the boxed value is a Color here.
            var color = (Color)value;
            return color.ToUIColorData();
         }
         #endregion
      }
      #endregion
      private static Converter? _Converter = null;

      public override object ProvideValue(IServiceProvider serviceProvider)
      {
         return _Converter ?? (_Converter = new Converter());
      }
      #region Instance

      public static IValueConverter Instance => _Converter ?? (_Converter = new Converter());

      #endregion
   }
}
