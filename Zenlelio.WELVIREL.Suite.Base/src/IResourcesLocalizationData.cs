namespace Zenlelio.WELVIREL.Suite.Base
{
  /// <summary>
  /// Represents localization data whose text format comes from the suite's text resources.
  /// </summary>
  public interface IResourcesLocalizationData : ILocalizationData
  {
    /// <summary>
    /// Gets the resource key of the text format as string.
    /// </summary>
    string TextFormatKeyStr { get; }
  }
}
