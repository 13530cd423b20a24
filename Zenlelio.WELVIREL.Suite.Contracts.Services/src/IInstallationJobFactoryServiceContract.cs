/*
 * Creates install and uninstall jobs from the requesting service name, a run-as-admin flag, the
 * content strings and a flag saying whether the relevant data is signed.
 */
namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IInstallationJobFactoryServiceContract
    {
        IInstallationJob CreateInstallationJob(string requestingServiceName, bool runAsAdmin, string basePathToSetup, string installationFilesContent, bool isRelevantDataSigned);

        IInstallationJob CreateUninstallJob(string requestingServiceName, bool runAsAdmin, string installationFilesContent, string dependenciesContent, string softwareContent, bool isRelevantDataSigned);
    }
}
