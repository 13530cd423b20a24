namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Describes the job execution context of a license revocation information export job.
    /// </summary>
    public interface IExportRevocationInformationAndUninstallLicenseJobContext : IRevokeAndUninstallLicenseJobContext
    {
        /// <summary>
        /// Gets the target directory to export the revocation request data file to.
        /// </summary>
        string ExportDirectory { get; }
    }
}
