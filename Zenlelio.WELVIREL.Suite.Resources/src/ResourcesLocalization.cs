using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Resources
{
  /// <summary>
  /// Utility class to handle strings for localization.
  /// </summary>
  /// <remarks>This class provides method to localize strings without knowing the related resource manager.</remarks>
  [ExcludeFromCodeCoverage(Justification = "This class contains no functionality and simply wraps the functionality provided by the UILocalization class, which has already been tested.")]
  public static class ResourcesLocalization
  {
    /// <summary>
    /// Holds a fresh random GUID in each process, so the key is unique but never stable across
    /// runs; do not persist it.
    /// </summary>
    public static string ResourceManagerKey { get; }

    #region Constructor

    /// <summary>
    /// This runs once, on first use of the class. The binding and data classes read
    /// ResourceManagerKey in their field initializers, and that read triggers the registration
    /// below.
    /// </summary>
    static ResourcesLocalization()
    {
      ResourceManagerKey = Guid.NewGuid().ToString();

      // Makes this library's texts the default for UILocalization lookups that name no manager.
      UILocalization.DefaultResourceManagerKey = ResourceManagerKey;
      // Registers Texts under the new key; the Localize overloads below pass that key.
      UILocalization.ResourceManagers.Add(ResourceManagerKey, Texts.ResourceManager);
    }

    #endregion

    /// <summary>
    /// Localize a string for the current UI culture.
    /// </summary>
    /// <param name="resourceKey">Key of the string to localize.</param>
    /// <param name="formatValues">Values for string formatting.</param>
    /// <returns>The localized and maybe formatted string.</returns>
    public static string Localize(LocalizationKey resourceKey, params object[] formatValues)
    {
      // Uses the current UI culture at call time, so the result follows culture changes made after
      // startup.
      return UILocalization.Localize(resourceKey, ResourceManagerKey, CultureInfo.CurrentUICulture, formatValues);
    }

    /// <inheritdoc cref="ResourcesLocalization.Localize(LocalizationKey, object[])"/>
    public static string Localize(ILocalizationData data, params object[] formatValues)
    {
      return UILocalization.Localize(data, ResourceManagerKey, CultureInfo.CurrentUICulture, formatValues);
    }

    /// <inheritdoc cref="ResourcesLocalization.Localize(LocalizationKey, object[])"/>
    public static string Localize(LocalizationKey resourceKey, CultureInfo culture, params object[] formatValues)
    {
      return UILocalization.Localize(resourceKey, ResourceManagerKey, culture, formatValues);
    }

    /// <inheritdoc cref="ResourcesLocalization.Localize(LocalizationKey, CultureInfo, object[])"/>
    public static string Localize(ILocalizationData data, CultureInfo culture, params object[] formatValues)
    {
      return UILocalization.Localize(data, ResourceManagerKey, culture, formatValues);
    }
  }
}
