using System;

namespace Zenlelio.WELVIREL.Suite.Base
{
  /// <summary>
  /// Represents localization data that holds only serializable values, so it can be stored and
  /// restored (for example with notifications).
  /// </summary>
  public interface ISerializableLocalizationData : ILocalizationData, IEquatable<ISerializableLocalizationData>
  {
  }
}
