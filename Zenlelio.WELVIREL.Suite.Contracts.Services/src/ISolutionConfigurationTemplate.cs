using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Defines the available solution configuration template license visibility types.
/// </summary>
public enum SolutionConfigurationTemplateLicenseVisibility
{
    /// <summary>
    /// The numbers are given explicitly; keep them fixed when values are stored or compared as
    /// numbers.
    /// </summary>
    All = 0,
    Solution = 1,
    Hybrid = 2,
    InternalUseOnly = 3,
    Activeable = Hybrid,
    ConditionalExpertMode = Hybrid,
    ConfiguredAndInstalled = Solution,
    ConfiguredLicenses = All,
    Hidden = Solution,
    Visible = All
}

/// <summary>
/// A configuration template is sent by the software developer to create solution configuration instances.
/// </summary>
public interface ISolutionConfigurationTemplate : INotifyPropertyChanged
{
    /// <summary>
    /// Each license carries its own flag for end-user visibility; LicenseVisibility governs how
    /// these flags are used.
    /// </summary>
    IReadOnlyList<(ISoftwareLicense License, Boolean IsVisibleOnEndUser)> Licenses { get; }

    IReadOnlyObservableCollection<ISolutionConfigurationTemplatePreset> Presets { get; }

    SolutionConfigurationTemplateLicenseVisibility LicenseVisibility { get; }

    ISolution Solution { get; }

    IReadOnlyList<String> ProjectExtensions { get; }
}
