/*
 * Declares a two-step contract: the asynchronous call returns a list of string-keyed dictionaries,
 * and the synchronous call takes that list and three strings to produce a SoftwareRegistryInfo.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.FileVerification;

internal interface IRegistrySoftwareServiceContract
{
    Task<IReadOnlyList<IReadOnlyDictionary<string, string>>> GetInstalledSoftwareRegistryInfoAsync();
    SoftwareRegistryInfo GetRegistryInstallationVersionAndInstallationLocation(IReadOnlyList<IReadOnlyDictionary<string, string>> installedSoftwareRegistryInfo, string majorVersion, string installerDisplayName, string versionInformationInRegistry);
}
