namespace Zenlelio.WELVIREL.Suite.Updater.Services;

/// <summary>
/// PROVIDES access to the WELVIREL Suite updater settings
/// </summary>
public interface ISuiteUpdaterSettingsServiceContract
{
    /// <summary>
    /// Full path to the suite executable, used to restart it after an update.
    /// </summary>
    string? SuitePathToExecutable { get; }
}
