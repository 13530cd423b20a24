using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents a software installation that provides progress and state information, and supports cancellation and status queries.
/// </summary>
public interface ISoftwareInstallation : INotifyPropertyChanged
{
    /// <summary>
    /// Gets a value indicating the overall progress from 0 to 100.
    /// </summary>
    Double OverallProgress { get; }

    /// <summary>
    /// Gets a value indicating the current state progress from 0 to 100.
    /// </summary>
    Double StateProgress { get; }

    /// <summary>
    /// Gets the current installation state.
    /// </summary>
    Common.InstallationState State { get; }

    /// <summary>
    /// Display names by culture of the software being installed; a culture can be missing.
    /// </summary>
    IReadOnlyDictionary<SuiteCulture, String> InstalledSoftware { get; }

    String InstalledFullVersion { get; }

    String InstalledMajorVersion { get; }

    String InstalledDisplayMajorVersion { get; }

    Common.SoftwareType SoftwareIndexType { get; }

    String SoftwareName { get; }

    /// <summary>
    /// IsActive, IsFinished and CanCancel are methods, not properties, so query them again after
    /// each PropertyChanged instead of caching the result.
    /// </summary>
    Boolean IsActive();

    Boolean IsFinished();

    Boolean CanCancel();
}
