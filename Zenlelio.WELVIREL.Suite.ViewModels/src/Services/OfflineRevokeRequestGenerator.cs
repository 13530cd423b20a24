namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides basic license revocation and un-install capabilities.
/// </summary>
internal class OfflineRevokeRequestGenerator : ILicenseRequestGenerator
{
    private IExportRevocationInformationAndUninstallLicenseJobContext _JobContext;
    private ILicenseServiceContract _LicenseServiceContract;

    /// <summary>
    /// Initializes a new instance of the <see cref="OfflineRevokeRequestGenerator"/> class.
    /// </summary>
    /// <param name="jobContext">A service providing information during the job run.</param>
    /// <param name="licenseService">A service providing licensing information.</param>
    public OfflineRevokeRequestGenerator(IExportRevocationInformationAndUninstallLicenseJobContext jobContext,
                                         ILicenseServiceContract licenseService)
    {
        this._JobContext = jobContext;
        this._LicenseServiceContract = licenseService;
    }

    /// <summary>
    /// Reads information about a license revocation request.
    /// </summary>
    /// <returns>The license export response.</returns>
    public async Task<LicenseExportResponse> GenerateRequestAsync() => await this._LicenseServiceContract
                                                                                  .ExportRevocationInformationAndUninstallAsync(this._JobContext)
                                                                                  .ConfigureAwait(false);
}
