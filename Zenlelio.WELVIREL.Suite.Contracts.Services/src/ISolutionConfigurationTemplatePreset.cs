using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents a software solution template with licensing and basic information.
/// </summary>
public interface ISolutionConfigurationTemplatePreset : ISoftwareItemName, INotifyPropertyChanged
{
    /// <summary>
    /// The licenses this preset selects for a new configuration.
    /// </summary>
    IReadOnlyList<ISoftwareLicense> Licenses { get; }
}
