using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using JetBrains.Annotations;
using Zenlelio.WELVIREL.UI.Properties;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    ///     UI localization method set.
    /// </summary>
    public static class UILocalization
    {
        #region Methods
        /// <summary>
        ///     Localizes, formats and returns the specified resource   
        ///     using the specified resource manager.
        /// </summary>
        /// <param name="localizationResource">
        ///     Localization key - usually an instance of string with Resources identifier 
        ///     - or string-like object that describes a localization key.
        /// </param>
        /// <param name="resourceManagerKey">
        ///     Key value describing which localization resource manager to use to localize 
        ///     <paramref name="localizationResource"/>.
        /// </param>
        /// <param name="culture">
        ///     <see cref="CultureInfo"/> describing the format of the target text. If null,
        ///     <see cref="CultureInfo.CurrentUICulture"/> will be used.
        /// </param>
        /// <param name="formatValues">
        ///     Sequence of values used to concrete localized text value into a format.
        /// </param>
        /// <param name="forceUpperCase">
        ///     If true, the result is returned completely in uppercase letters.
        /// </param>
        /// <returns>
        ///     Localized format for the specified resource, formatted with the 
        ///     specified arguments.
        /// </returns>
        [CanBeNull]
        public static string Localize(
                [CanBeNull] object localizationResource,
                string resourceManagerKey = null,
                CultureInfo culture = null,
                object[] formatValues = null,
                bool forceUpperCase = false)
        {
            // A null resource returns null without formatting, and forceUpperCase is not applied
            // to it.
            string result = null;
            if (localizationResource != null)
            {
                if (culture == null)
                {
                    culture = CultureInfo.CurrentUICulture;
                }

                // Localization data brings its own resource key and formatting, so
                // resourceManagerKey is ignored on this path. formatValues are still applied to
                // the already formatted result afterwards.
                if (localizationResource is IUILocalizationData data)
                {
                    result = data.GetLocalizedAndFormatted(culture);
                }
                else
                {
                    // DefaultResourceManagerKey starts as null. Unless it is set, a call without a
                    // key skips the resource lookup and returns the raw key text.
                    if (String.IsNullOrWhiteSpace(resourceManagerKey))
                    {
                        resourceManagerKey = DefaultResourceManagerKey;
                    }

                    result = localizationResource.ToString();

                    if (!String.IsNullOrWhiteSpace(result) &&
                        !String.IsNullOrWhiteSpace(resourceManagerKey) &&
                        ResourceManagers.TryGetValue(resourceManagerKey, out ResourceManager rm))
                    {
                        // A key missing from the resources falls back to the key text itself, so
                        // the result is not null here.
                        result = rm.GetString(result, culture) ?? result;
                    }
                }
                if (formatValues != null && formatValues.Length > 0)
                {
                    // The text is formatted with the current culture, not with the culture
                    // argument. Braces in the text that are not placeholders make String.Format
                    // throw.
                    result = String.Format(result, formatValues);
                }

                if (forceUpperCase)
                {
                    result = result.ToUpper(culture);
                }
            }
            return result;
        }
        #endregion

        #region Resource manager keys
        /// <summary>
        ///     Gets resource manager dictionary, that maps resource manager keys onto
        ///     resource managers to be used in localization process.
        /// </summary>
        public static IDictionary<string, ResourceManager> ResourceManagers { get; }

        /// <summary>
        ///     This base UI library resource manager key.
        /// </summary>
        public static string ResourceManagerUiKey { get; }

        /// <summary>
        ///     UI.Windows UI library resources manager key.
        /// </summary>
        public static string ResourceManagerUiWindowsKey { get; }

        /// <summary>
        ///     UI.WindowsCharts UI library resources manager key.
        /// </summary>
        public static string ResourceManagerUiWindowsChartsKey { get; }
        #endregion

        #region Global settings
        /// <summary>
        ///     Gets or sets the default resource manager key used for localization purposes.
        /// </summary>
        public static string DefaultResourceManagerKey { get; set; } = null;
        #endregion

        #region Construction
        /// <summary>
        ///     Initializes the static members of the UILocalization class.
        /// </summary>
        static UILocalization()
        {
            // The keys are random per process, so a caller has to read them from these properties
            // and cannot hard-code them. Only the UI key is registered at first; the other two
            // must be added to ResourceManagers before use.
            ResourceManagerUiKey = Guid.NewGuid().ToString();
            ResourceManagerUiWindowsKey = Guid.NewGuid().ToString();
            ResourceManagerUiWindowsChartsKey = Guid.NewGuid().ToString();
            ResourceManagers = new Dictionary<string, ResourceManager>() {
                { ResourceManagerUiKey, Resources.ResourceManager }
            };
        }
        #endregion
    }
}
