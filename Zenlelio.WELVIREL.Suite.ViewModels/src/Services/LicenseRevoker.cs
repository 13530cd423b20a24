namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides basic license revocation and un-install capabilities.
/// </summary>
public class LicenseRevoker : ILicenseManipulator
{
    private IRevokeAndUninstallLicenseJobContext _JobContext;
    private ILicenseServiceContract _LicenseServiceContract;

    /// <summary>
    /// Initializes a new instance of the <see cref="LicenseRevoker"/> class.
    /// </summary>
    /// <param name="jobContext">The jobs context.</param>
    /// <param name="licenseService">A service providing licensing information.</param>
    public LicenseRevoker(IRevokeAndUninstallLicenseJobContext jobContext,
                          ILicenseServiceContract licenseService)
    {
        this._JobContext = jobContext;
        this._LicenseServiceContract = licenseService;
    }

    /// <summary>
    /// Performs the license revocation and un-installation.
    /// </summary>
    /// <returns><c>true</c> on success; otherwise <c>false</c>.</returns>
    public async Task<bool> ManipulateAsync() => await this._LicenseServiceContract
                                                            .RevokeAndUninstallAsync(this._JobContext)
                                                            .ConfigureAwait(false);

    public IReadOnlyList<Activatable> GetActivatableItems()
    {
        var result = new List<Activatable>();
        // One entry per product to revoke, in the order the job context gives them.
        foreach (var item in this._JobContext.ProductsToRevoke)
        {
            // An empty Id or the "~~~" marker falls back to the product name as display text;
            // otherwise the Id is shown.
            var text = string.IsNullOrEmpty(item.Id) || item.Id.Equals("~~~", StringComparison.InvariantCulture)
                ? item.Name
                : item.Id;
            result.Add(new Activatable(item.Guid, null, text, item.Name, item.DisplayVersion, item.LockCriteria));
        }

        return result;
    }
}
