using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents an object that can be activated or licensed, identified by unique identifiers and metadata such as name
/// and version.
/// </summary>
/// <param name="Guid">The globally unique identifier for the activatable entity.</param>
/// <param name="ActivatableId">The identifier used to activate the entity within the licensing system.</param>
/// <param name="Id">The string identifier for the activatable entity.</param>
/// <param name="Name">The display name of the activatable entity.</param>
/// <param name="DisplayVersion">The version string to display for the activatable entity.</param>
/// <param name="LockCriteria">Defines how the license is bound to hardware or other host properties.</param>
public record Activatable(
    Guid Guid,
    ILicenseActivatableId ActivatableId,
    string Id,
    string Name,
    string DisplayVersion,
    LicenseLockCriteria LockCriteria);
