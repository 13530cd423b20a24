/*
 * Exports the installed-software registry lookups by forwarding each call to RegistryInfoHelpers,
 * together with the injected read-only registry service and a logger.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.FileVerification;

[Export(typeof(IRegistrySoftwareServiceContract))]
[ExcludeFromCodeCoverage]
internal class RegistrySoftwareService : IRegistrySoftwareServiceContract
{
    private readonly IReadOnlyRegistryServiceContract _ReadOnlyRegistryService;
    /// <summary>
    /// The logger category is FileVerificationService, not this class, so its entries appear under
    /// that category.
    /// </summary>
    private readonly Logger<FileVerificationService> _Logger;

    [ImportingConstructor]
    public RegistrySoftwareService([Import] ILoggerFactory loggerFactory, [Import] IReadOnlyRegistryServiceContract readOnlyRegistryServiceContract)
    {
        _ReadOnlyRegistryService = readOnlyRegistryServiceContract;
        _Logger = new Logger<FileVerificationService>(loggerFactory);
        _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Returns one dictionary per installed-software entry, as built by the helper from the
    /// registry service.
    /// </summary>
    public Task<IReadOnlyList<IReadOnlyDictionary<string, string?>>> GetInstalledSoftwareRegistryInfoAsync()
    {
        return RegistryInfoHelpers.GetInstalledSoftwareRegistryInfoAsync(_ReadOnlyRegistryService, _Logger);
    }

    /// <summary>
    /// A pure pass-through: picking the version and installation location from the supplied entries
    /// happens entirely in the helper.
    /// </summary>
    public SoftwareRegistryInfo GetRegistryInstallationVersionAndInstallationLocation(IReadOnlyList<IReadOnlyDictionary<string, string?>> installedSoftwareRegistryInfo,
        string majorVersion, string installerDisplayName, string versionInformationInRegistry)
    {
        return RegistryInfoHelpers.GetRegistryInstallationVersionAndInstallationLocation(installedSoftwareRegistryInfo, majorVersion, installerDisplayName,
            versionInformationInRegistry, _Logger);
    }
}
