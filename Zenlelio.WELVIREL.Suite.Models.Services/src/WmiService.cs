/*
 * Answers questions about the machine and its processes through WMI. Hardware and OS facts are
 * read from a WMI class's instances on first access and cached in the service instance. Process
 * queries enumerate Win32_Process, and child processes come back as SuiteProcess objects built
 * with the shared logger factory. MSI uninstaller lookup scans Win32_Product inside a started
 * task. Process start and stop watchers are created on demand and are not tracked by the service.
 */
using System.Diagnostics;
using System.Globalization;
using System.Management;
using System.Text.RegularExpressions;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[ExcludeFromCodeCoverage(Justification = "Each system would deliver different values.")]
[Export(typeof(IWmiServiceContract))]
internal class WmiService : IWmiServiceContract
{
    #region Fields

    /// <summary>
    /// Kept so it can be passed to each SuiteProcess created in GetAllChildProcesses.
    /// </summary>
    private readonly ILoggerFactory _LoggerFactory;
    private string _Manufacturer;
    private string _Model;
    /// <summary>
    /// Nullable so that a cached 0 differs from not yet read. A failed parse also gives 0 and is
    /// cached. The parsed number is cast to ComputerSystemType without checking that it is defined.
    /// </summary>
    private ComputerSystemType? _PcSystemType;
    private string _OperatingSystemCaption;
    private string _BiosSerialNumber;
    private readonly ILogger<WmiService> _Logger;

    #endregion

    #region Construction

    [ImportingConstructor]
    public WmiService([Import] ILoggerFactory loggerFactory)
    {
        _LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        _Logger = new Logger<WmiService>(loggerFactory);
        _Logger.LogTrace("Service is started");
    }

    #endregion

    #region Methods

    public async Task<string> GetMsiUninstallerAsync(string softwareName, string installerDisplayName)
    {
        // Both null and empty raise ArgumentNullException. softwareName is not checked and only
        // appears in the log message.
        if (string.IsNullOrEmpty(installerDisplayName))
        {
            throw new ArgumentNullException(nameof(installerDisplayName));
        }

        // The blocking WMI scan runs inside a started task, and its return value or rethrown
        // exception comes through the await.
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                ManagementObjectCollection collection = new ManagementClass("Win32_Product").GetInstances();
                // installerDisplayName is a regular expression matched anywhere in the product
                // Name, not a literal. For example, "App (x64)" treats the parentheses as a group
                // and so matches "App x64".
                Regex regex = new(installerDisplayName);
                // Only the first matching product in enumeration order is used. Instances whose
                // Name is not a string are skipped.
                ManagementObject foundObject = collection.OfType<ManagementObject>().FirstOrDefault(o => o.GetPropertyValue("Name") is string name && regex.IsMatch(name));
                if (foundObject is not null)
                {
                    // A LocalPackage that is not a string comes back as null, the same as when
                    // nothing matches.
                    return foundObject.GetPropertyValue("LocalPackage") as string;
                }

                _Logger.LogWarning("Uninstaller of {name} could not be found", softwareName);
                return null;
            }
            catch (Exception exception)
            {
                _Logger.LogError(exception, "Failed to get msi installer");
                // Errors are logged and rethrown unchanged, so the caller's await throws them.
                throw;
            }
        }).ConfigureAwait(false);
    }

    public IProcessEventWatcher CreateStopProcessEventWatcher() => new ProcessEventWatcher(ProcessEventType.Stop);
    public IProcessEventWatcher CreateStartProcessEventWatcher() => new ProcessEventWatcher(ProcessEventType.Start);

    public IEnumerable<int> CheckRunningProcesses(IEnumerable<int> processIds)
    {
        // Copied into a list once, because the input is tested against every WMI process.
        List<int> pids = processIds.ToList();

        ManagementObjectCollection collection = new ManagementClass("Win32_Process").GetInstances();

        List<int> matchedProcessIds = [];

        // The output follows WMI enumeration order, not input order, and holds only IDs found
        // running. For example, input [4, 99999] with only 4 running gives [4]. A matching ID
        // appears once for each matching WMI instance, however often it occurs in the input.
        foreach (ManagementBaseObject mo in collection)
        {
            int pid = Convert.ToInt32(mo.GetPropertyValue("ProcessId"), CultureInfo.InvariantCulture);

            if (pids.Contains(pid))
            {
                matchedProcessIds.Add(pid);
            }
        }

        return matchedProcessIds;
    }

    /// <summary>
    /// Retrieves all processes started by the specified processes.
    /// </summary>
    /// <param name="parentProcessId">The ID of the parent process (the process that started the child processes).</param>
    /// <returns>An enumerable collection of child processes.</returns>
    public IEnumerable<ISuiteProcess> GetAllChildProcesses(int parentProcessId)
    {
        using ManagementObjectSearcher searcher = new($"SELECT * FROM Win32_Process WHERE ParentProcessId={parentProcessId}");

        List<ISuiteProcess> childProcesses = [];

        // Only direct children match ParentProcessId, so grandchildren are not included.
        foreach (ManagementObject o in searcher.Get().Cast<ManagementObject>())
        {
            int childProcessId = Convert.ToInt32(o["ProcessID"], CultureInfo.InvariantCulture);

            // Retrieve the process based on the PID
            try
            {
                // A child that exits between the WMI query and this lookup makes GetProcessById
                // throw ArgumentException. It is logged and skipped, so the list can be shorter
                // than the query result.
                Process childProcess = Process.GetProcessById(childProcessId);

                childProcesses.Add(new SuiteProcess(childProcess, _LoggerFactory));
            }
            catch (ArgumentException exception)
            {
                _Logger.LogWarning(exception, "GetAllChildProcesses: Child process {pid} for parent {parentPid} does not exist anymore", childProcessId, parentProcessId);
            }
        }

        return childProcesses;
    }

    /// <summary>
    /// Retrieves the string value of the specified property from the specified WMI class.
    /// </summary>
    /// <param name="wmiClass">The WMI class name.</param>
    /// <param name="key">The property key to retrieve.</param>
    /// <returns>The string value of the specified property.</returns>
    private string GetStringValue(string wmiClass, string key)
    {
        string result = null;

        // Get a property value from any of the associated instances
        try
        {
            ManagementObjectCollection collection = new ManagementClass(wmiClass).GetInstances();

            foreach (ManagementObject item in collection.Cast<ManagementObject>())
            {
                // Each instance overwrites result, so when there are several instances the last
                // one enumerated wins. A null or missing property throws inside the try, the
                // warning is logged, and the value from earlier instances, or null, is returned.
                result = item.GetPropertyValue(key).ToString()?.Trim();
            }
        }
        catch (Exception exception)
        {
            _Logger.LogWarning(exception, "Exception getting the {property} from {wmi}", key, wmiClass);
        }

        return result;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the system manufacturer.
    /// </summary>
    public string Manufacturer => _Manufacturer ??= GetStringValue("Win32_ComputerSystem", "Manufacturer");

    /// <summary>
    /// Gets the system model.
    /// </summary>
    public string Model => _Model ??= GetStringValue("Win32_ComputerSystem", "Model");

    /// <summary>
    /// Gets the PC system type.
    /// </summary>
    public ComputerSystemType PcSystemType => _PcSystemType ??= (ComputerSystemType)(int.TryParse(GetStringValue("Win32_ComputerSystem", "PCSystemType"), out int result) ? result : 0);

    /// <summary>
    /// As with the other string properties, ??= caches only a non-null result, so a failed or null
    /// lookup queries WMI again on every read.
    /// </summary>
    public string OsCaption => _OperatingSystemCaption ??= GetStringValue("Win32_OperatingSystem", "Caption");
    public string BiosSerialNumber => _BiosSerialNumber ??= GetStringValue("Win32_BIOS", "SerialNumber");

    #endregion
}
