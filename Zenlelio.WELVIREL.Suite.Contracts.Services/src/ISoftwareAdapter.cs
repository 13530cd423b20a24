using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// A SoftwareAdapter provides a way to interact with a specific software. 
/// </summary>
/// <remarks>
/// As the name adapter says, it adapts a specific behavior of a software.
/// This could be reading dependencies and provided services out of an xml or it could be communitcation over named pipes or any other inter prozess communication.
/// The main mechanisms a SoftwareAdapter provides are version compatibility checks, communication for sending ZQS and responding software events like "Startup" or "Shutdown".
/// Its main proposal is to take care that a software can be updated and launched correctly and its dependencies with others are fulfilled.
/// </remarks>
public interface ISoftwareAdapter : INotifyPropertyChanged
{
    /// <summary>
    /// Gets the apps of this software.
    /// </summary>
    Task<IReadOnlyList<ISoftwareApp>> GetAppsAsync();

    /// <summary>
    /// Determines whether this instance is running.
    /// </summary>
    Boolean IsRunning { get; }
}
