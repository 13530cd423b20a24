using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Resources
{
  /// <summary>
  /// Lets callers localize a <see cref="LocalizationKey"/> or an <see cref="ILocalizationData"/> in
  /// extension form (key.Localize()), through <see cref="ResourcesLocalization"/>.
  /// </summary>
  public static class ResourcesLocalizationExtensions
  {
    /// <inheritdoc cref="ResourcesLocalization.Localize(LocalizationKey, object[])"/>
    public static string Localize(this LocalizationKey resourceKey, params object[] formatValues) => ResourcesLocalization.Localize(resourceKey, formatValues);

    /// <inheritdoc cref="ResourcesLocalization.Localize(ILocalizationData, object[])"/>
    public static string Localize(this ILocalizationData data, params object[] formatValues) => ResourcesLocalization.Localize(data, formatValues);
  }
}
