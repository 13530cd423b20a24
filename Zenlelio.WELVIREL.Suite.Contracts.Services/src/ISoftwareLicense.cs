using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents a software license as defined by the software metadata.
/// </summary>
public interface ISoftwareLicense : IBaseLicense, ISoftwareItemName, INotifyPropertyChanged
{
    /// <summary>
    /// Gets the license category.
    /// </summary>
    ILicenseCategory? Category { get; }

    /// <summary>
    /// Gets the license section for the general grouping.
    /// </summary>
    ILicenseSection? Section { get; }
}
