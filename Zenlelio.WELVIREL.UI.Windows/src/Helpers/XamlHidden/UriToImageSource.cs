#region Using directives

using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden
{
  /// <summary>
  /// <see cref="MarkupExtension" /> used to convert an <see cref="Uri" /> to an <see cref="ImageSource" />.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class UriToImageSource : MarkupExtension
  {
    /// <summary>
    /// Created on first use and shared by every use of the extension.
    /// </summary>
    private static Converter _Converter;

    /// <summary>
    /// Helper class which converts an <see cref="Uri" /> to an <see cref="ImageSource" />.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private class Converter : IValueConverter
    {
      /// <inheritdoc />
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        // Only an exact Uri passes. A subclass of Uri, a string, null or an unset value yields
        // null, which clears the target image rather than leaving it unchanged.
        if (value == DependencyProperty.UnsetValue || value?.GetType() != typeof(Uri))
        {
          return null;
        }

        // Uses the type converter registered for ImageSource. Exceptions raised while loading are
        // not caught here and reach the binding.
        return TypeDescriptor.GetConverter(typeof(ImageSource)).ConvertFrom(value);
      } /* Convert */

      /// <inheritdoc />
      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    } /* Converter */


    #region Interface implementations

    #region MarkupExtension

    /// <inheritdoc />
    public override object ProvideValue(IServiceProvider serviceProvider) => _Converter ??= new Converter();

    #endregion

    #endregion

  } /* UriToImageSource */
} /* Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden */
