namespace Zenlelio.WELVIREL.Suite.Updater.Resources;

/// <summary>
/// An enumeration containing icons that are used in the updater application
/// </summary>
public enum UpdaterIcons
{
    /// <summary>
    /// Application icon.
    /// </summary>
    AppIcon
}
