/*
 * Contract that works out a solution license state from the available licenses and an optional
 * collection of license types, which defaults to null.
 */
using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.LicenseRequirement
{
    internal interface ILicenseRequirement
    {
        SolutionLicenseState GetSolutionLicenseState(IReadOnlyCollection<ISoftwareLicense> availableLicenses, IReadOnlyCollection<LicenseType> licenseTypes = null);
    }
}
