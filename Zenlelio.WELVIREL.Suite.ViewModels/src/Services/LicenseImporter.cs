/*
 * Supplies the import operation behind the activation page in the response-file import flow. It
 * lists the chosen response files as activatable items, then imports their activation information
 * and installs the licenses through the license service.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using System.Collections.Generic;
using System.IO;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

internal class LicenseImporter : ILicenseManipulator
{
    private IImportActivatedInformationAndInstallLicenseJobContext _JobContext;

    private ILicenseServiceContract _LicenseService;

    public LicenseImporter(IImportActivatedInformationAndInstallLicenseJobContext jobContext,
                           ILicenseServiceContract licenseService)
        : base()
    {
        this._JobContext = jobContext;
        this._LicenseService = licenseService;
    }

    public IReadOnlyList<Activatable> GetActivatableItems()
    {
        var result = new List<Activatable>();
        // Each stub is a (Guid, path) pair that the import page stored on the wizard on Forward.
        // The Guid and full path go into the Activatable as given, but the shown name is only the
        // file part, so C:\lic\a.zlic yields a.zlic; the remaining fields are null or
        // LicenseLockCriteria.None.
        foreach (var stub in this._JobContext.ImportFileNames)
        {
            var filename = Path.GetFileName(stub.Item2);
            result.Add(new Activatable(stub.Item1, null, stub.Item2, filename, null, LicenseLockCriteria.None));
        }

        return result;
    }

    public async Task<bool> ManipulateAsync()
    {
        return await this._LicenseService
                         .ImportActivatedInformationAndInstallAsync(this._JobContext)
                         .ConfigureAwait(false);
    }
}
