using System;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Resources
{
  /// <summary>
  /// Represents a <see cref="ILocalizationData"/> holding a not localized string.
  /// </summary>
  [ExcludeFromCodeCoverage(Justification = "This class contains no functionality and simply wraps the functionality provided by the parent class, which has already been tested.")]
  public sealed class StringLocalizationData : UIStringLocalizationData, ILocalizationData, IEquatable<StringLocalizationData>
  {
    /// <summary>
    /// Create new instance.
    /// </summary>
    /// <param name="text">The text to hold.</param>
    public StringLocalizationData(string text) : base(text)
    { }

    /// <summary>
    /// Create new instance.
    /// </summary>
    /// <param name="textFormat">The text format to hold.</param>
    /// <param name="textFormatArgsProviders">The text format argument providers to hold.</param>
    public StringLocalizationData(string textFormat, params Func<object>[] textFormatArgsProviders) : base(textFormat, textFormatArgsProviders)
    { }

    // Workaround, because explicit interface implementation for Equals is obviously not possible
    public bool Equals(ILocalizationData other) => Equals(other as UIStringLocalizationData);

    /// <summary>
    /// Equality lives in UIStringLocalizationData; this overload only adds the typed entry point.
    /// </summary>
    public bool Equals(StringLocalizationData other) => base.Equals(other);

    /// <summary>
    /// Casting to the base type lets a UIStringLocalizationData with the same content count as
    /// equal to this class.
    /// </summary>
    public override bool Equals(object obj) => Equals(obj as UIStringLocalizationData);

    public override int GetHashCode()
    {
      #pragma warning disable S3249, S3400 // Classes directly extending "Object" should not call "base.GetHashCode()" or "base.ToString()"
      // A constant hash stays consistent with the base equality, whose fields are not visible
      // here. Every instance therefore shares one hash bucket.
      return 0;
      #pragma warning restore S3249, S3400 // Classes directly extending "Object" should not call "base.GetHashCode()" or "base.ToString()"
    }

    /// <summary>
    /// Routes through object.Equals, so two nulls are equal and a single null is not.
    /// </summary>
    public static bool operator ==(StringLocalizationData left, StringLocalizationData right) => Equals(left, right);

    public static bool operator !=(StringLocalizationData left, StringLocalizationData right) => !Equals(left, right);
  }
}
