/*
 * Maps a license's network flag, lock criteria and active state to a SuiteIcons value. It can be
 * used as a multi-binding converter or as a single-value converter over a whole license object.
 * Both properties and the markup extension return one shared converter, created on first use. The
 * single-value path packs the three license values into an array and delegates to the multi-value
 * path. Input that does not match yields Binding.DoNothing, and converting back is not supported.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.Views.Helpers
{
    public class LicenseToIconEnumConverter : MarkupExtension
    {
        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        #endregion

        #region Fields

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

            /// <summary>
            /// For ProductVersion both this and GetActiveIcon return ActivateVersionLockCycle, so
            /// the active state does not change that icon. Volume and any other value fall to the
            /// default.
            /// </summary>
            private static Enum GetInActiveIcon(LicenseLockCriteria? lockCriteria)
            {
                return lockCriteria switch
                {
                    LicenseLockCriteria.ProductVersion => SuiteIcons.ActivateVersionLockCycle,
                    LicenseLockCriteria.Time => SuiteIcons.ActivateTimeLockCycle,
                    _ => SuiteIcons.ActivateLockCycle,
                };
            }

            private static Enum GetActiveIcon(LicenseLockCriteria? lockCriteria)
            {
                return lockCriteria switch
                {
                    LicenseLockCriteria.ProductVersion => SuiteIcons.ActivateVersionLockCycle,
                    LicenseLockCriteria.Time => SuiteIcons.ActivatedTimeLockCycle,
                    _ => SuiteIcons.ActivatedLockCycle,
                };
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is ILicenseProductUiContract license)
                {
                    // Array order is fixed: 0 network flag, 1 lock criteria, 2 active flag.
                    return Convert(new object?[] { license.IsNetwork, license.LockCriteria, license.IsActive }, targetType, parameter, culture);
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
                // Both flags must be bools, so a license with no bool active state gets no icon
                // even when it is a network license.
                if (values != null &&
                    values.Length >= 3 &&
                    values[0] is bool isNetwork &&
                    values[2] is bool isActive)
                {
                    if (isNetwork)
                    {
                        // Network licenses always show the globe, whatever their criteria or
                        // active state.
                        return SuiteIcons.Globe;
                    }
                    else if (values[1] is LicenseLockCriteria lockCriteria)
                    {
                        // Example: Time and active gives ActivatedTimeLockCycle, while Time and
                        // inactive gives ActivateTimeLockCycle.
                        return isActive ? GetActiveIcon(lockCriteria) : GetInActiveIcon(lockCriteria);
                    }
                    else
                    {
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
