using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Describes the job execution context of a license activation information export job.
    /// </summary>
    public interface IExportActivationInformationLicenseJobContext : IActivateAndInstallLicenseJobContext
    {
        /// <summary>
        /// Gets the license lock criteria.
        /// </summary>
        LicenseLockCriteria LockCriteria { get; }

        /// <summary>
        /// Gets the target directory to export the activation request data file to.
        /// </summary>
        string ExportDirectory { get; }
    }
}
