using System;
using System.Globalization;
using System.Windows.Data;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Views.Helpers
{
    /// <summary>
    /// Shows an <see cref="ILocalizationData"/> of a view model, such as a message or a description, as its
    /// localized text (Resources/Styles.xaml holds it under the key LocalizationDataConverter).
    /// </summary>
    public class LocalizationDataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ILocalizationData data ? ResourcesLocalization.Localize(data) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
