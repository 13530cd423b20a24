/*
 * Groups a conflict's name with the software it concerns and their version ranges, and raises
 * property change notifications.
 */
using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// A software conflict.
/// </summary>
public interface ISoftwareConflict : INotifyPropertyChanged
{
    String Name { get; }

    IReadOnlyList<ISoftware> SoftwareList { get; }

    IReadOnlyList<IVersionRange> VersionRanges { get; }
}
