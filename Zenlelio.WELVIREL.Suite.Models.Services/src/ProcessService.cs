/*
 * Wraps creation and lookup of System.Diagnostics.Process so callers get ISuiteProcess objects
 * that carry the shared logger factory. Each method builds new SuiteProcess wrappers. Lookup by
 * executable path narrows a lookup by name, comparing each process's main module file name with
 * the given path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Exports an instance of type <see cref="IProcessServiceContract"/> to the default container.
/// </summary>
[Export(typeof(IProcessServiceContract))]
[ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the Process class for mocking.")]
internal class ProcessService : IProcessServiceContract
{
    private readonly ILoggerFactory _LoggerFactory;
    private readonly ILogger<ProcessService> _Logger;
    
    /// <summary>
    /// Create a new instance of type <see cref="ProcessService"/>.
    /// </summary>
    [ImportingConstructor]
    public ProcessService([Import] ILoggerFactory loggerFactory)
    {
        // Every wrapper this service creates later receives this factory.
        this._LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        this._Logger = new Logger<ProcessService>(loggerFactory);
        this._Logger.LogTrace("Service is started");
    }
    
	/// <inheritdoc/>
    public ISuiteProcess Create(ProcessStartInfo startInfo)
    {
        // The start info is only attached here; the process is not started.
        return new SuiteProcess(
            new Process
            {
                StartInfo = startInfo
            }, this._LoggerFactory);
    }

    public ISuiteProcess Create(string fileName)
    {
        return new SuiteProcess(
            new Process
            {
                StartInfo = new ProcessStartInfo(fileName)
            }, this._LoggerFactory);
    }

    /// <inheritdoc/>
    public IEnumerable<ISuiteProcess> GetProcessesByName(string processName)
    {
        // The process list is taken at once, but Select is deferred, so each enumeration of the
        // result builds fresh wrappers.
        return Process.GetProcessesByName(processName).Select(process => new SuiteProcess(process, this._LoggerFactory));
    }

    /// <inheritdoc/>
    public IEnumerable<ISuiteProcess> GetProcessesByExecutable(string pathToExecutable)
    {
        // For example "C:\Tools\app.exe" gives "app", the name the system lists the process under.
        var processName = Path.GetFileNameWithoutExtension(pathToExecutable);

        // ToList fixes one set of wrappers, but the path test still runs lazily; == is an exact,
        // case-sensitive comparison, so "c:\tools\app.exe" does not match "C:\Tools\app.exe".
        return GetProcessesByName(processName).ToList().Where(p => GetMainModuleFileName(p) == pathToExecutable);
    }

    /// <summary>
    /// Returns null when the main module cannot be read, for instance for a process that has exited
    /// or one this process may not inspect, so such processes never match a non-null path.
    /// </summary>
    private static string GetMainModuleFileName(ISuiteProcess process)
    {
        try
        {
            return process.MainModule?.FileName;
        }
        catch (Win32Exception)
        {
            return null;
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    /// <inheritdoc/>
    public ISuiteProcess GetProcessById(int processId)
    {
        try
        {
            return new SuiteProcess(Process.GetProcessById(processId), this._LoggerFactory);
        }
        catch (ArgumentException)
        {
            // Process.GetProcessById throws ArgumentException when no process has the id; callers
            // get null instead.
            return null;
        }
    }

    /// <inheritdoc/>
    public ISuiteProcess GetCurrentProcess()
    {
        // Each call returns a new wrapper around the current process.
        return new SuiteProcess(Process.GetCurrentProcess(), this._LoggerFactory);
    }
}
