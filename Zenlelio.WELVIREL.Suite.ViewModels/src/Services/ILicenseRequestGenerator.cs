using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

/// <summary>
/// Base interface for a license request generator.
/// Components implementing this interface will be able to provide a module-specific upload
/// </summary>
internal interface ILicenseRequestGenerator
{
    /// <summary>
    /// Generates the request for a license.
    /// </summary>
    /// <returns>The url and payload to request a license.</returns>
    Task<LicenseExportResponse> GenerateRequestAsync();
}
