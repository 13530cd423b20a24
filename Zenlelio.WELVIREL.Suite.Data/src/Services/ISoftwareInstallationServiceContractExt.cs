/*
 * Extends the installation service with calls keyed by ISoftwareExt: an async install enqueue, a
 * suite update enqueue, and an uninstall enqueue that also takes a software data set. It also
 * offers cancellation and an async prevalidation that returns a Boolean for either installation or
 * uninstallation.
 */
using System;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.Services
{
    internal interface ISoftwareInstallationServiceContractExt : ISoftwareInstallationServiceContract
    {
        Task<ISoftwareInstallation> EnqueueAsync(ISoftwareExt software);
        ISoftwareInstallation EnqueueSuiteUpdate(ISoftwareExt software);
        void Cancel(ISoftwareExt software);
        ISoftwareInstallation EnqueueUninstall(ISoftwareExt software, SoftwareDataSet softwareDataSet);
        Task<Boolean> PrevalidateAsync(ISoftwareExt software, Boolean isUninstallation);
    }
}
