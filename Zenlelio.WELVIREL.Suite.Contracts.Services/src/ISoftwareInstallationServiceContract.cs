using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides services for installing, resuming, and manaving the state of software installations.
/// </summary>
/// <remarks>Implementations of this interface enable management of software installation workflows, including the
/// ability to resume interrupted installations and track the current installation status. All methods are designed to
/// support asynchronous operations for improved application responsiveness. Thread safety and cancellation support may
/// vary by implementation; consult the documentation for specific implementation details.</remarks>
public interface ISoftwareInstallationServiceContract : INotifyPropertyChanged
{
    /// <summary>
    /// Gets the currently active software installation, or null if no installation is in progress.
    /// </summary>
    ISoftwareInstallation? ActiveInstallation { get; }

    /// <summary>
    /// Asynchronously resumes the current operation, allowing it to continue execution from its previous state.
    /// </summary>
    /// <returns>A task that represents the asynchronous resume operation. The task completes when the operation has been successfully resumed.</returns>
    Task ResumeAsync();
}
