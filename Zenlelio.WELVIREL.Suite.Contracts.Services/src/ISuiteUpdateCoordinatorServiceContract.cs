using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Coordinates validation processes for Suite software updates.
/// </summary>
public interface ISuiteUpdateCoordinatorServiceContract : INotifyPropertyChanged
{
    /// <summary>
    /// Validates and updates suite.
    /// </summary>
    Task<Boolean> ValidateAndUpdateSuiteAsync(ISoftware software, Boolean uninstall);

    /// <summary>
    /// Gets a value indicating whether a validation process is running.
    /// </summary>
    Boolean IsValidating { get; }
}
