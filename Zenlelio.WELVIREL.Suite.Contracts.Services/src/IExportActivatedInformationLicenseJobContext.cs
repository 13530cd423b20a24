namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Describes the job execution context of an activated information export job.
    /// </summary>
    public interface IExportActivatedInformationLicenseJobContext : ILicenseJobContext
    {
        /// <summary>
        /// Gets the license product to export.
        /// </summary>
        ILicenseProduct ProductToExport { get; }

        /// <summary>
        /// Gets the path of the activation request to export (e.g. Output/ActivationRequest_20250407_142600.json).
        /// </summary>
        string ExportFilePath { get; }
    }
}
