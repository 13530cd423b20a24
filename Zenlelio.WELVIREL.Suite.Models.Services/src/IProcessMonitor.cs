/*
 * Disposable process monitor: it is started asynchronously, then awaited for a given process id,
 * and yields that process's unsigned exit code.
 */
using System;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal interface IProcessMonitor : IDisposable
{
    bool EventWatcherCreated { get; }
    Task<bool> StartAsync(bool useSuiteProcessMonitorTool);
    Task<uint> WaitForExitAsync(int pid);
}
