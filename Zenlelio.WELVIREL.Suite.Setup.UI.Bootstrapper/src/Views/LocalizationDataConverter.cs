using System;
using System.Globalization;
using System.Windows.Data;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Views
{
    /// <summary>
    /// Shows an <see cref="ILocalizationData"/> of the wizard, such as a button text, as its localized text.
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
