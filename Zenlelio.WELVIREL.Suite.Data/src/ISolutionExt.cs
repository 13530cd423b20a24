/*
 * Solution that exposes its parent software and its license combinations; each combination pairs a
 * collection of licenses with a solution license type.
 */
using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface ISolutionExt : ISolution
    {
        ISoftwareExt ParentSoftware { get; }

        IReadOnlyCollection<(IReadOnlyCollection<ISoftwareLicense> licenses, SolutionLicenseType solutionLicenseType)> LicenseCombinations { get; }
    }
}
