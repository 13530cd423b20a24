/*
 * Combines child requirements so that one suffices. An empty set or any Licensed child gives
 * Licensed. Otherwise any Expired child gives Expired, so {Expired, Unlicensed} yields Expired,
 * and only all-Unlicensed children give Unlicensed.
 */
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.LicenseRequirement;

internal class OrLicenseRequirement(IReadOnlyCollection<ILicenseRequirement> licenseRequirements)
    : ILicenseRequirement
{
    /// <summary>
    /// Copied to an array at construction; a null collection throws ArgumentNullException.
    /// </summary>
    private readonly IReadOnlyCollection<ILicenseRequirement> _LicenseRequirements = (licenseRequirements ?? throw new ArgumentNullException(nameof(licenseRequirements))).ToArray();

    public SolutionLicenseState GetSolutionLicenseState(IReadOnlyCollection<ISoftwareLicense> availableLicenses,
        IReadOnlyCollection<LicenseType>? licenseTypes)
    {
        if (_LicenseRequirements.Count == 0 || _LicenseRequirements.Any(requirement => requirement.GetSolutionLicenseState(availableLicenses, licenseTypes) == SolutionLicenseState.Licensed))
        {
            return SolutionLicenseState.Licensed;
        }

        return _LicenseRequirements.Any(requirement => requirement.GetSolutionLicenseState(availableLicenses, licenseTypes) == SolutionLicenseState.Expired) ? SolutionLicenseState.Expired : SolutionLicenseState.Unlicensed;


    }
}
