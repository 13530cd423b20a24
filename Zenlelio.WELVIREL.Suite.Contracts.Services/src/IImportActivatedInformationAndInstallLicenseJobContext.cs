using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Describes the job execution context of an activated license information import and license installation job.
    /// </summary>
    public interface IImportActivatedInformationAndInstallLicenseJobContext : ILicenseJobContext
    {
        /// <summary>
        /// Gets a collection of license product identifiers with associated activation data file names (response files).
        /// </summary>
        IReadOnlyList<(Guid Id, string fileName)> ImportFileNames { get; }
    }
}
