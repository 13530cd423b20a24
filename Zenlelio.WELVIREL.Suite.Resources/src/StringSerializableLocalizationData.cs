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
  /// Holds arguments for serialization of a not localized string.
  /// Includes information for serialization, like the argument types.
  /// </summary>
  public sealed class StringSerializableLocalizationData : UILocalizationData, ISerializableLocalizationData, IEquatable<StringSerializableLocalizationData>
  {
    /// <summary>
    /// The not localized text format to hold.
    /// </summary>
    public string TextFormat { get; }

    /// <summary>
    /// The not localized text format arguments to hold.
    /// </summary>
    public IReadOnlyList<string> TextFormatArgs { get; }

    #region Constructors

    /// <summary>
    /// Create new instance.
    /// </summary>
    /// <param name="text">The text to hold.</param>
    public StringSerializableLocalizationData(string text) : this(text, Enumerable.Empty<string>().ToArray())
    {
    }

    /// <summary>
    /// Create new instance.
    /// </summary>
    /// <param name="textFormat">The text format to hold.</param>
    /// <param name="textFormatArgs">The text format arguments to hold.</param>
    [JsonConstructor]
    public StringSerializableLocalizationData(string textFormat, params string[] textFormatArgs)
    {
      // The text is kept as given and never looked up, so it is shown the same in every culture.
      TextFormat = textFormat;
      // Stores the array as passed, without copying. A null array would make the format and
      // equality methods throw.
      TextFormatArgs = textFormatArgs;
    }

    #endregion

    #region ILocalizationData

    /// <inheritdoc/>
    public override Tuple<string, IReadOnlyList<object>> GetLocalized(CultureInfo culture = default)
    {
      // Ignores the culture: the format and arguments are returned unchanged.
      return new Tuple<string, IReadOnlyList<object>>(TextFormat, TextFormatArgs);
    }

    /// <inheritdoc/>
    public override string GetLocalizedAndFormatted(CultureInfo culture = default)
    {
      // Formats with the current culture's rules. A placeholder beyond the argument count, such as
      // "{1}" with one argument, throws FormatException.
      return string.Format(TextFormat, TextFormatArgs.ToArray());
    }

    /// <inheritdoc cref="IEquatable{T}.Equals(T)"/>
    public bool Equals(StringSerializableLocalizationData other)
    {
      if (other is null)
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      // Uses an ordinal-free invariant comparison for both the format and each argument, in order.
      return string.Equals(TextFormat, other.TextFormat, StringComparison.InvariantCulture) &&
        TextFormatArgs.SequenceEqual(other.TextFormatArgs, StringComparer.InvariantCulture);
    }

    /// <summary>
    /// Workaround because explicit interface implementation for Equals is obviously not possible.
    /// </summary>
    public override bool Equals(UILocalizationData other) => Equals(other as StringSerializableLocalizationData);

    /// <summary>
    /// Workaround because explicit interface implementation for Equals is obviously not possible.
    /// </summary>
    public bool Equals(ISerializableLocalizationData other) => Equals(other as StringSerializableLocalizationData);

    /// <summary>
    /// Workaround because explicit interface implementation for Equals is obviously not possible.
    /// </summary>
    public bool Equals(ILocalizationData other) => Equals(other as StringSerializableLocalizationData);

    /// <inheritdoc/>
    public override bool Equals(object obj) => Equals(obj as StringSerializableLocalizationData);

    /// <inheritdoc/>
    public override int GetHashCode() => TextFormat?.GetHashCode() ?? 0;

    /// <inheritdoc cref="object.Equals(object, object)"/>
    public static bool operator ==(StringSerializableLocalizationData left, StringSerializableLocalizationData right) => Equals(left, right);

    /// <inheritdoc cref="object.Equals(object, object)"/>
    public static bool operator !=(StringSerializableLocalizationData left, StringSerializableLocalizationData right) => !Equals(left, right);

    #endregion
  }
}
