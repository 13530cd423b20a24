using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents a dependency on a software library or framework.
/// </summary>
public interface ISoftwareDependency : INotifyPropertyChanged
{
    /// <summary>
    /// Both return null when no matching software exists, installed or available respectively, so
    /// callers must check the result.
    /// </summary>
    ISoftware? GetNewestInstalledSoftware();

    ISoftware? GetNewestAvailableSoftware();

    /// <summary>
    /// Gets a borrowed list of software' parallel installations with a compatible version range to the software dependency.
    /// </summary>
    IReadOnlyList<ISoftware> GetParallelInstalledSoftwareList();

    String Name { get; }

    IReadOnlyList<ISoftware> SoftwareList { get; }

    IReadOnlyList<IVersionRange> VersionRanges { get; }

    /// <summary>
    /// Gets the best matching software product for the the 'is_supplied_by' statement,
    /// </summary>
    /// <remarks>
    /// For services it is a user defined preferred version and for packages the latest version available.
    /// </remarks>
    Version PreferredVersion { get; }

    /// <summary>
    /// The licenses available across this dependency's software. IsLicensed needs one installed
    /// version that has all required licenses.
    /// </summary>
    IReadOnlyList<ISoftwareLicense> AvailableLicenses { get; }

    /// <summary>
    /// The dependency is licensed, if there is at least one installed software version that has all required licenses.
    /// </summary>
    Boolean IsLicensed { get; }

    /// <summary>
    /// Gets if the software dependency is enabled.
    /// </summary>
    Boolean IsEnabled { get; }
}
