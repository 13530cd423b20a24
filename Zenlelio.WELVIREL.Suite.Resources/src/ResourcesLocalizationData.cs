/*
 * Ties localization data for a LocalizationKey to the resource manager key that
 * ResourcesLocalization registers, leaving lookup and formatting to the generic base, and adds
 * equality members and a string form of the key for IResourcesLocalizationData.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Resources
{
  /// <summary>
  /// Holds arguments for localization of a Suite <see cref="LocalizationKey"/>.
  /// </summary>
  [ExcludeFromCodeCoverage(Justification = "This class contains no functionality and simply wraps the functionality provided by the parent class, which has already been tested.")]
  public class ResourcesLocalizationData : UIResourcesLocalizationData<LocalizationKey>, IResourcesLocalizationData, IEquatable<ResourcesLocalizationData>
  {
    /// <summary>
    /// Initializing from ResourcesLocalization.ResourceManagerKey triggers that class's static
    /// constructor, which creates the key and registers the texts manager before any instance uses
    /// it.
    /// </summary>
    protected override string ResourceManagerKeyInt { get; set; } = ResourcesLocalization.ResourceManagerKey;

    public ResourcesLocalizationData(LocalizationKey textKey) : base(textKey)
    {
    }

    public ResourcesLocalizationData(LocalizationKey textFormatKey, params Func<CultureInfo, object>[] textFormatArgsProviders) : base(textFormatKey, textFormatArgsProviders)
    {
    }

    // Workaround, because explicit interface implementation for Equals is obviously not possible
    public bool Equals(ILocalizationData other) => Equals(other as UIResourcesLocalizationData<LocalizationKey>);

    public bool Equals(ResourcesLocalizationData other) => base.Equals(other);

    /// <summary>
    /// Anything not deriving from UIResourcesLocalizationData&lt;LocalizationKey&gt; becomes null
    /// after the as-cast and is passed to the base comparison as null.
    /// </summary>
    public override bool Equals(object obj) => base.Equals(obj as UIResourcesLocalizationData<LocalizationKey>);

    public override int GetHashCode()
    {
      #pragma warning disable S3249, S3400 // Classes directly extending "Object" should not call "base.GetHashCode()" or "base.ToString()"
      // A constant hash puts every instance in the same bucket, so hashed lookups are decided by
      // Equals alone.
      return 0;
      #pragma warning restore S3249, S3400 // Classes directly extending "Object" should not call "base.GetHashCode()" or "base.ToString()"
    }

    /// <summary>
    /// object.Equals settles same-reference and null operands itself, and only otherwise calls
    /// Equals(object) on left.
    /// </summary>
    public static bool operator ==(ResourcesLocalizationData left, ResourcesLocalizationData right) => Equals(left, right);

    public static bool operator !=(ResourcesLocalizationData left, ResourcesLocalizationData right) => !Equals(left, right);

    #region IResourcesLocalizationData

    string IResourcesLocalizationData.TextFormatKeyStr => TextFormatKey.ToString();

    #endregion
  }
}
