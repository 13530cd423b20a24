/*
 * Contract that wraps System.Diagnostics process creation and lookup behind ISuiteProcess: create
 * one from a ProcessStartInfo or a file name, or find processes by name, id or executable path, or
 * get the current one.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface IProcessServiceContract
    {
        #region Methods

        ISuiteProcess Create(ProcessStartInfo startInfo);

        ISuiteProcess Create(string fileName);

        IEnumerable<ISuiteProcess> GetProcessesByName(string processName);
        ISuiteProcess GetProcessById(int processId);
        ISuiteProcess GetCurrentProcess();
        IEnumerable<ISuiteProcess> GetProcessesByExecutable(string pathToExecutable);
        #endregion Methods
    }
}
