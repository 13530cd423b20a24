using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Resources
{
  /// <summary>
  /// Holds arguments for serialization of a Suite <see cref="LocalizationKey"/>.
  /// Includes information for serialization, like the argument types.
  /// </summary>
  public sealed class ResourcesSerializableLocalizationData : UILocalizationData, ISerializableLocalizationData, IResourcesLocalizationData, IEquatable<ResourcesSerializableLocalizationData>
  {
    /// <summary>
    /// The resources localization key to hold.
    /// </summary>
    public LocalizationKey TextFormatKey { get; }

    /// <summary>
    /// The resources localization key arguments to hold.
    /// </summary>
    public IReadOnlyList<ISerializableLocalizationData> TextFormatArgs { get; }

    /// <summary>
    /// Exposes the key as text for callers that use the IResourcesLocalizationData interface.
    /// </summary>
    string IResourcesLocalizationData.TextFormatKeyStr => TextFormatKey.ToString();

    #region Constructors

    /// <summary>
    /// Create new instance.
    /// </summary>
    public ResourcesSerializableLocalizationData(LocalizationKey textFormatKey) : this(textFormatKey, Enumerable.Empty<ISerializableLocalizationData>().ToArray())
    {
    }

    /// <summary>
    /// Create new instance.
    /// </summary>
    [JsonConstructor]
    public ResourcesSerializableLocalizationData(LocalizationKey textFormatKey, params ISerializableLocalizationData[] textFormatArgs)
    {
      // Arguments are themselves serializable data, so nested localized texts can round-trip
      // through JSON.
      TextFormatKey = textFormatKey;
      // Stores the array as passed, without copying. Null from JSON is kept, and the localize and
      // equality methods would then throw.
      TextFormatArgs = textFormatArgs;
    }

    #endregion

    #region ILocalizationData

    /// <inheritdoc/>
    public override Tuple<string, IReadOnlyList<object>> GetLocalized(CultureInfo culture = default)
    {
      // Without a culture, the overload without a culture is called, so the current UI culture
      // applies.
      var textFormat = culture is not null ? ResourcesLocalization.Localize(TextFormatKey, culture) : ResourcesLocalization.Localize(TextFormatKey);
      // Each argument is localized in the same culture as the format, so nested texts match the
      // outer language.
      var textFormatArgs = culture is not null ? TextFormatArgs.Select(arg => ResourcesLocalization.Localize(arg, culture)).ToArray() : TextFormatArgs.Select(arg => ResourcesLocalization.Localize(arg)).ToArray();

      return new Tuple<string, IReadOnlyList<object>>(textFormat, textFormatArgs);
    }

    /// <inheritdoc/>
    public override string GetLocalizedAndFormatted(CultureInfo culture = default)
    {
      // Arguments are localized first, then inserted into the format text.
      var textFormatArgs = culture is not null ? TextFormatArgs.Select(arg => ResourcesLocalization.Localize(arg, culture)).ToArray() : TextFormatArgs.Select(arg => ResourcesLocalization.Localize(arg)).ToArray();

      // The cast picks the culture overload on purpose; what a null culture does there is up to
      // UILocalization.
      return culture is not null ? ResourcesLocalization.Localize(TextFormatKey, culture, textFormatArgs) : ResourcesLocalization.Localize(TextFormatKey, (CultureInfo)null, textFormatArgs);
    }

    /// <inheritdoc cref="IEquatable{T}.Equals(T)"/>
    public bool Equals(ResourcesSerializableLocalizationData other)
    {
      if (other is null)
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      // Argument order matters: the same arguments in a different order are not equal.
      return Equals(TextFormatKey, other.TextFormatKey) && TextFormatArgs.SequenceEqual(other.TextFormatArgs);
    }

    /// <summary>
    /// Workaround because explicit interface implementation for Equals is obviously not possible.
    /// </summary>
    public override bool Equals(UILocalizationData other) => Equals(other as ResourcesSerializableLocalizationData);

    /// <summary>
    /// Workaround because explicit interface implementation for Equals is obviously not possible.
    /// </summary>
    public bool Equals(ISerializableLocalizationData other) => Equals(other as ResourcesSerializableLocalizationData);

    /// <summary>
    /// Workaround because explicit interface implementation for Equals is obviously not possible.
    /// </summary>
    public bool Equals(ILocalizationData other) => Equals(other as ResourcesSerializableLocalizationData);

    /// <inheritdoc/>
    public override bool Equals(object obj) => Equals(obj as ResourcesSerializableLocalizationData);

    /// <inheritdoc/>
    public override int GetHashCode() => TextFormatKey.GetHashCode();

    /// <inheritdoc cref="object.Equals(object, object)"/>
    public static bool operator ==(ResourcesSerializableLocalizationData left, ResourcesSerializableLocalizationData right) => Equals(left, right);

    /// <inheritdoc cref="object.Equals(object, object)"/>
    public static bool operator !=(ResourcesSerializableLocalizationData left, ResourcesSerializableLocalizationData right) => !Equals(left, right);

    #endregion
  }
}
