/*
 * Combines child license requirements so that all must hold. An empty set counts as Licensed, and
 * any Unlicensed child makes the whole Unlicensed. Only all-Licensed children give Licensed; any
 * other mix, such as one Licensed and one Expired child, yields Expired.
 */
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.LicenseRequirement;

internal class AndLicenseRequirement(IReadOnlyCollection<ILicenseRequirement> licenseRequirements)
    : ILicenseRequirement
{
    /// <summary>
    /// The collection is copied into an array at construction, so later changes to the caller's
    /// collection do not alter this requirement. A null collection throws immediately.
    /// </summary>
    private readonly IReadOnlyCollection<ILicenseRequirement> _LicenseRequirements = (licenseRequirements ?? throw new ArgumentNullException(nameof(licenseRequirements))).ToArray();

    public SolutionLicenseState GetSolutionLicenseState(IReadOnlyCollection<ISoftwareLicense> availableLicenses,
        IReadOnlyCollection<LicenseType>? licenseTypes)
    {
        if (_LicenseRequirements.Count == 0)
        {
            return SolutionLicenseState.Licensed;
        }

        // Each child can be asked twice per call, once here and again by the All check below.
        if (_LicenseRequirements.Any(requirement => requirement.GetSolutionLicenseState(availableLicenses, licenseTypes) == SolutionLicenseState.Unlicensed))
        {
            return SolutionLicenseState.Unlicensed;
        }

        return _LicenseRequirements.All(requirement => requirement.GetSolutionLicenseState(availableLicenses, licenseTypes) == SolutionLicenseState.Licensed) ? SolutionLicenseState.Licensed : SolutionLicenseState.Expired;

    }
}
