using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Defines the available software release states.
/// </summary>
public enum SoftwareReleaseState
{
    Beta,
    Released,
    Unknown,
    Public = Released,
    Final = Released,
    All = 5
}

/// <summary>
/// Check GetIsAccessible before OpenAsync; the Boolean from OpenAsync reports the outcome.
/// </summary>
public interface ISoftwareReleaseNotes : INotifyPropertyChanged
{
    Task<Boolean> OpenAsync();

    Boolean GetIsAccessible();
}
