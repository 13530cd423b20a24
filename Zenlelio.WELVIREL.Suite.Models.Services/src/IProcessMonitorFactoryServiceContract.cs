/*
 * Factory contract that hands out IProcessMonitor instances to callers.
 */
namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal interface IProcessMonitorFactoryServiceContract
{
    IProcessMonitor CreateProcessMonitor();
}
