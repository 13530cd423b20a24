/*
 * Adapts the wizard's activation job context to the ILicenseManipulator shape used by the
 * activation page. It lists the items to activate from that context and activates and installs
 * them through the license service in one call.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

internal class LicenseActivation : ILicenseManipulator
{
    private IActivateAndInstallLicenseJobContext _JobContext;

    private ILicenseServiceContract _LicenseService;

    public LicenseActivation(IActivateAndInstallLicenseJobContext jobContext, ILicenseServiceContract licenseService)
        : base()
    {
        this._JobContext = jobContext;
        this._LicenseService = licenseService;
    }

    public IReadOnlyList<Activatable> GetActivatableItems()
    {
        return this._JobContext.GetActivatableItems();
    }

    public async Task<bool> ManipulateAsync()
    {
        // The service's success flag is returned unchanged; ConfigureAwait(false) lets the
        // continuation run off the UI context.
        return await this._LicenseService.ActivateAndInstallAsync(this._JobContext).ConfigureAwait(false);
    }
}
