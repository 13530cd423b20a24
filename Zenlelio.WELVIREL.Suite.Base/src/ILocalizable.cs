namespace Zenlelio.WELVIREL.Suite.Base
{
  /// <summary>
  /// Marks an object that reports its results (for example errors) as localization data.
  /// </summary>
  public interface ILocalizable
  {
  }
}
