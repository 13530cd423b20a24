/*
 * Checks a single named license against the available licenses and reports Unlicensed, Expired or
 * Licensed based on the newest matching one.
 */
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.LicenseRequirement;

internal class SimpleLicenseRequirement(string? licenseName) : ILicenseRequirement
{
    public SolutionLicenseState GetSolutionLicenseState(IReadOnlyCollection<ISoftwareLicense> availableLicenses, IReadOnlyCollection<LicenseType>? licenseTypes)
    {
        // Name matching uses InvariantCulture, and a null licenseTypes accepts any type. Only the
        // latest ExpiryDate counts, so an expired license alongside a valid one of the same name
        // still gives Licensed. Matching licenses must implement IBaseLicense, or the cast throws.
        var license = availableLicenses.Where(license =>
            string.Equals(license?.Name, licenseName, StringComparison.InvariantCulture) &&
            (licenseTypes == null || licenseTypes.Any(type => ((IBaseLicense?)license)?.Type == type))).MaxBy(license => ((IBaseLicense)license).ExpiryDate);

        if (license == null)
        {
            return SolutionLicenseState.Unlicensed;
        }

        // DateTime.Now is local time, so the expiry is compared against the local clock.
        if (((IBaseLicense)license).ExpiryDate < DateTime.Now)
        {
            return SolutionLicenseState.Expired;
        }

        return SolutionLicenseState.Licensed;
    }
}
