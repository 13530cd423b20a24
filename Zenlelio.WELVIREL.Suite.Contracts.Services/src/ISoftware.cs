using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Defines the results of an installation prevalidation.
/// </summary>
public enum PrevalidationResult
{
    /// <summary>
    /// Only Succeeded lets the installation proceed as is. The other two both need a ZQS update and
    /// differ only in whether that update can be obtained.
    /// </summary>
    Succeeded,
    ZqsUpdateRequiredAndAvailable,
    ZqsUpdateRequiredAndNotAvailable,

    /// <summary>
    /// Names the software model uses: Valid is the success, Incompatible means a suite update that
    /// fits is available, Invalid that none is.
    /// </summary>
    Valid = Succeeded,
    Incompatible = ZqsUpdateRequiredAndAvailable,
    Invalid = ZqsUpdateRequiredAndNotAvailable
}

/// <summary>
/// Interface representing a software product or module, including its installation, activation, licensing, adaptation, and validation details.
/// </summary>
public interface ISoftware : ISoftwareItemName, INotifyPropertyChanged
{
    /// <summary>
    /// Gets the installed apps.
    /// </summary>
    Task<IReadOnlyList<ISoftwareApp>> GetAppsAsync();

    /// <summary>
    /// Installs this instance.
    /// </summary>
    Task<ISoftwareInstallation> InstallAsync();

    /// <summary>
    /// Cancels the installation.
    /// </summary>
    void CancelInstallation();

    /// <summary>
    /// Uninstalls this instance.
    /// </summary>
    void Uninstall();

    /// <summary>
    /// Gets the major version of the software as a Version object.
    /// </summary>
    Version GetMajorVersionAsVersion();

    /// <summary>
    /// This is the version used for ordering. It can differ from GetMajorVersionAsVersion, so sort
    /// by this one and display the other.
    /// </summary>
    Version GetSortingMajorVersionAsVersion();

    /// <summary>
    /// Determines whether this instance is running.
    /// </summary>
    Boolean GetIsRunning();

    /// <summary>
    /// Covers the signature of the data; IsInstallationFilesSigned covers the installation files
    /// separately, and both can differ.
    /// </summary>
    Boolean IsDataSigned();

    Boolean IsInstallationFilesSigned();

    /// <summary>
    /// Returns null when no category has that name, so check the result before using it.
    /// </summary>
    ILicenseCategory? GetLicenseCategoryOrDefault(String categoryName);

    /// <summary>
    /// Creates a new configuration.
    /// </summary>
    /// <param name="solutionId">The software ID (Software.Name).</param>
    /// <param name="displayName">The display name.</param>
    /// <param name="licenses">The software license names.</param>
    /// <param name="appIds">The software app IDs.</param>
    Task CreateConfigurationAsync(String solutionId, String displayName, IEnumerable<String> licenses, IEnumerable<String> appIds);

    /// <summary>
    /// Updates an existing configuration.
    /// </summary>
    /// <param name="solutionId">The software ID (Software.Name).</param>
    /// <param name="configuration">The solution configuration.</param>
    /// <param name="displayName">The display name.</param>
    /// <param name="licenses">The software license names.</param>
    /// <param name="appIds">The software app IDs.</param>
    Task UpdateConfigurationAsync(String solutionId, ISolutionConfiguration configuration, String displayName, IEnumerable<String> licenses, IEnumerable<String> appIds);

    /// <summary>
    /// Deletes a configuration.
    /// </summary>
    Task<Boolean> DeleteConfigurationAsync(ISolutionConfiguration configuration);

    /// <summary>
    /// Prevalidates the software installation.
    /// </summary>
    Task<(PrevalidationResult prevalidationResult, Version suiteVersion, Version newSoftwareVersion, Boolean force)> PrevalidateInstallationConditionsAsync(Boolean isUninstallation = false);

    /// <summary>
    /// Validates the metadata.
    /// </summary>
    Task<(Boolean success, Boolean forceUpdate)> ValidateMetadataAsync();

    /// <summary>
    /// Runs this software's SoftwareAdapter; await it before relying on state the adapter provides.
    /// </summary>
    Task RunSoftwareAdapterAsync();

    Common.SoftwareType Type { get; }

    /// <summary>
    /// Gets the version of the software.
    /// </summary>
    Version Version { get; }

    /// <summary>
    /// Gets the display version of the software (removing the "R" postfix, if present).
    /// </summary>
    String DisplayVersion { get; }

    /// <summary>
    /// Gets the the major version of the software.
    /// </summary>
    String MajorVersion { get; }

    /// <summary>
    /// Gets the display version of the software (removing the "R" postfix, if present).
    /// </summary>
    String DisplayMajorVersion { get; }

    /// <summary>
    /// Gets the software sorting major version.
    /// </summary>
    String SortingMajorVersion { get; }

    SoftwareReleaseState ReleaseState { get; }

    /// <summary>
    /// Keyed by culture. A culture may have no entry, so look it up with TryGetValue, because the
    /// dictionary indexer throws on a missing key.
    /// </summary>
    IReadOnlyDictionary<Common.Services.SuiteCulture, ISoftwareReleaseNotes> ReleaseNotes { get; }

    /// <summary>
    /// All available licenses for the software.
    /// </summary>
    Common.Helpers.IReadOnlyObservableCollection<ISoftwareLicense> AllLicenses { get; }

    /// <summary>
    /// Available software licenses.
    /// </summary>
    Common.Helpers.IReadOnlyObservableCollection<ISoftwareLicense> AvailableLicenses { get; }

    IReadOnlyList<String> LicenseRoles { get; }

    IReadOnlyList<ILicenseSection> LicenseSections { get; }

    IReadOnlyList<ILicenseCategory> LicenseCategories { get; }

    /// <summary>
    /// Software solutions.
    /// </summary>
    Common.Helpers.IReadOnlyObservableCollection<ISolution> Solutions { get; }

    /// <summary>
    /// All the software configurations.
    /// </summary>
    Common.Helpers.IReadOnlyObservableCollection<ISolutionConfiguration> Configurations { get; }

    /// <summary>
    /// All the software favorites.
    /// </summary>
    Common.Helpers.IReadOnlyObservableCollection<IFavorite> Favorites { get; }

    Common.Helpers.IReadOnlyObservableCollection<ISoftwareDependency> Dependencies { get; }

    Common.Helpers.IReadOnlyObservableCollection<ISoftwareConflict> Conflicts { get; }

    /// <summary>
    /// Read together with MinorUpdate, which is nullable and must be checked before use.
    /// </summary>
    Boolean IsMinorUpdateAvailable { get; }

    ISoftware? MinorUpdate { get; }

    Boolean ParallelInstallationAllowed { get; }

    /// <summary>
    /// Minimal required suite version.
    /// </summary>
    Version MinimalRequiredSuiteVersion { get; }

    /// <summary>
    /// Minimal validation suite version.
    /// </summary>
    Version MinimalValidatingSuiteVersion { get; }

    /// <summary>
    /// IsInstalled and IsAvailableInUpdateSource are independent: software can be installed but no
    /// longer offered, or offered but not installed.
    /// </summary>
    Boolean IsInstalled { get; }

    Boolean IsAvailableInUpdateSource { get; }

    /// <summary>
    /// When true, installing this software needs administrative rights.
    /// </summary>
    Boolean InstallationRequiresAdministrativeRights { get; }

    ISoftwareAdapter SoftwareAdapter { get; }

    Boolean IsConnectedQualityAvailable { get; }

    String InstallationLocation { get; }

    String LegacyInspectAddOnInstallationFolder { get; }

    Boolean CanUninstall { get; }

    /// <summary>
    /// A software ZQS is a security update if all following conditions are fulfilled:
    /// - Update Configuration has 2 Steps
    /// - First Step is a ZQS_UPDATE
    /// - ZQS Version of ZQS is 1
    /// </summary>
    public Boolean IsSecurityUpdate { get; }
}
