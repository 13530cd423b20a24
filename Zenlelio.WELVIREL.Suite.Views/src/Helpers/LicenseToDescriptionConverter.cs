/*
 * Maps a license's network flag and lock criteria to a localization key that describes the
 * license. It works as a multi-binding converter or as a single-value converter over a whole
 * license object. The markup extension and both properties hand out one shared converter, created
 * on first use. The single-value path packs IsNetwork and LockCriteria into an array and delegates
 * to the multi-value path, so both apply the same rules. Input that does not match yields
 * Binding.DoNothing, and converting back is not supported.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.Views.Helpers
{
    public class LicenseToDescriptionConverter : MarkupExtension
    {
        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Shared by Instance and ValueInstance, so both return the same object once it is created.
        /// </summary>
        private static Converter _Converter;

        #endregion

        #region Properties

        public static IMultiValueConverter Instance
        {
            get
            {
                return (_Converter ?? (_Converter = new Converter()));
            }
        }

        internal static IValueConverter ValueInstance
        {
            get
            {
                return (_Converter ?? (_Converter = new Converter()));
            }
        }

        #endregion

        #region Nested Types

        private class Converter : IValueConverter, IMultiValueConverter
        {
            #region Methods

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is ILicenseProductUiContract license)
                {
                    // Array order is fixed: index 0 is the network flag and index 1 the lock
                    // criteria, matching what the multi-value overload reads.
                    return Convert(new object?[] { license.IsNetwork, license.LockCriteria }, targetType, parameter, culture);
                }
                else
                {
                    return Binding.DoNothing;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Fewer than two values, or a non-bool first value, leaves the target unchanged.
                if (values != null &&
                    values.Length >= 2 &&
                    values[0] is bool isNetwork)
                {
                    // A network license wins regardless of its lock criteria, even a null one.
                    if (isNetwork)
                    {
                        return LocalizationKey.LicenseDetailsView_NetworkLicenseTextBlock;
                    }
                    else if (values[1] is LicenseLockCriteria lockCriteria)
                    {
                        // For example, Time gives the unlimited-time key; any criteria value not
                        // listed, including Volume's siblings outside these three, falls to the
                        // full-license key.
                        return lockCriteria switch
                        {
                            LicenseLockCriteria.ProductVersion => LocalizationKey.LicenseDetailsView_PartialLicenseUnlimitedVersionTextBlock,
                            LicenseLockCriteria.Time => LocalizationKey.LicenseDetailsView_PartialLicenseUnlimitedTimeTextBlock,
                            LicenseLockCriteria.Volume => LocalizationKey.LicenseDetailsView_PartialLicenseUnlimitedMeasurementsTextBlock,
                            _ => LocalizationKey.LicenseDetailsView_FullLicenseTextBlock,
                        };
                    }
                    else
                    {
                        // Reached for a non-network license whose criteria value is null or not a
                        // LicenseLockCriteria.
                        return Binding.DoNothing;
                    }
                }
                else
                {
                    return Binding.DoNothing;
                }
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }

        #endregion
    }
}
