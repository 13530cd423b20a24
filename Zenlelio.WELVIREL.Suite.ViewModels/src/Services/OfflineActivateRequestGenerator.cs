/*
 * Gives the request-file page of the offline activation export its generator. GenerateRequestAsync
 * has the license service export activation information for the wizard's job context and returns
 * the service's LicenseExportResponse unchanged.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using Zenlelio.WELVIREL.Suite.Contracts.Services;

internal class OfflineActivateRequestGenerator : ILicenseRequestGenerator
{
    private IExportActivationInformationLicenseJobContext _JobContext;

    private ILicenseServiceContract _LicenseService;

    public OfflineActivateRequestGenerator(IExportActivationInformationLicenseJobContext jobContext,
                                           ILicenseServiceContract licenseService)
        : base()
    {
        this._JobContext = jobContext;
        this._LicenseService = licenseService;
    }

    public async Task<LicenseExportResponse> GenerateRequestAsync()
    {
        return await this._LicenseService.ExportActivationInformationAsync(this._JobContext).ConfigureAwait(false);
    }
}
