using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
   /// <summary>
   /// The extension class.
   /// </summary>
   /// <remarks>
   /// Normally the Converter class would inherit from "IValueConverter"
   /// Using a ValueConversion Attribute is a better way, but as we want to use it as
   /// markup extension and as a converter we split it into a public outer class
   /// for the markup extension and a private inner class for the converter.
   /// </remarks>
   [EditorBrowsable(EditorBrowsableState.Never)]
   [Obsolete("No longer supported. (Support ends with Version 14.00)")]
   public class UriToImageSource : MarkupExtension
   {
      private static Converter? _Converter = null;

      /// <summary>
      /// ProvideValue hands back the shared converter itself, so the extension can be written
      /// directly as a Converter.
      /// </summary>
      public override object ProvideValue(IServiceProvider serviceProvider) => 
            _Converter ?? (_Converter = new Converter());

      /// <summary>
      /// The converter class.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      private class Converter : IValueConverter
      {
         public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
         {
            // Only an exact Uri type is accepted, so subclasses of Uri and plain strings give
            // null.
            if (value == DependencyProperty.UnsetValue ||
                value?.GetType() != typeof(Uri))
            {
               return null;
            }
            // WPF's ImageSource type converter loads the image from the Uri. It may throw if the
            // resource cannot be resolved.
            return TypeDescriptor.GetConverter(typeof(ImageSource)).ConvertFrom(value);
         }

         public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
         {
            // Binding.ConvertBack will never be called.
            return Binding.DoNothing;
         }
      }
   }
}
