using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Defines container for UI localization data. The data is held as key that represents the localized string. 
    /// It can be also held with arguments that can be bound.
    /// </summary>
    public interface IUILocalizationData
    {
        /// <summary>
        /// Get the localized string for the key. By default it returns the localized string for CultureInfo.CurrentCulture. If this string can not be found 
        /// it next returns the localized string for CultureInfo.CurrentUICulture. If this string can not be found it returns the default localized string 
        /// issued by LocalizationManager.DefaultCultureInfo
        /// </summary>
        /// <param name="culture">
        /// Defines culture that is used to look-up the resource. If this arguments equals null the CultureInfo.CurrentCulture is used. If it can not be 
        /// found it uses the CultureInfo.CurrentUICulture. If it again can not be found it result the default localized value for culture 
        /// LocalizationManager.DefaultCultureInfo.
        /// </param>
        /// <returns>Null or localized string</returns>   
        string GetLocalizedAndFormatted(CultureInfo culture = null);

        /// <summary>
        /// Get the localized string for the key. By default it returns the localized string for CultureInfo.CurrentCulture. If this string can not be found 
        /// it next returns the localized string for CultureInfo.CurrentUICulture. If this string can not be found it returns the default localized string 
        /// issued by LocalizationManager.DefaultCultureInfo
        /// </summary>
        /// <param name="culture">
        /// Defines culture that is used to look-up the resource. If this arguments equals null the CultureInfo.CurrentCulture is used. If it can not be 
        /// found it uses the CultureInfo.CurrentUICulture. If it again can not be found it result the default localized value for culture 
        /// LocalizationManager.DefaultCultureInfo.
        /// </param>
        /// <returns>Localized string together with its arguments</returns>   
        Tuple<string, IReadOnlyList<object>> GetLocalized(CultureInfo culture = null);

    } // interface IUILocalizationData

} // namespace Zenlelio.WELVIREL.UI
