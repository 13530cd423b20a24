namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides functionality to retrieve system and process information using Windows Management Instrumentation (WMI).
/// </summary>
/// <remarks>Implementations of this interface allow access to properties such as manufacturer, model, system type, operating system caption, and BIOS serial number for the local machine.
/// In addition, the interface facilitates querying of running processes, monitoring process creation and termination, and retrieving uninstall commands for installed software. All methods are asynchronous and return results based on the current system state at the time of invocation.
/// Implementations should ensure compatibility with both 32-bit and 64-bit operating systems and may require administrative privileges for certain operations.</remarks>
public interface IWmiServiceContract
{
    /// <summary>
    /// Gets the uninstall command for the software with the specified name, if available.
    /// </summary>
    /// <remarks>The lookup is performed across both 32-bit and 64-bit uninstall registry hives on 64-bit Windows operating systems. The method checks exact matches first for both bit versions and then attempts to match partial names. This method does not validate whether the uninstall command is safe to execute.</remarks>
    /// <param name="softwareName">The name of the software to search for in the registry's uninstall entries. The comparison is case-insensitive.</param>
    /// <param name="installerDisplayName">An optional display name for the installer, used to create a unique sub-folder for msi installations.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the uninstall command string if the software is found; otherwise, <see langword="null"/>.</returns>
    Task<String?> GetMsiUninstallerAsync(String softwareName, String? installerDisplayName);

    /// <summary>
    /// Each call returns a new watcher. The caller owns it and disposes it, since
    /// IProcessEventWatcher is IDisposable, and must call Start before any events arrive.
    /// </summary>
    IProcessEventWatcher CreateStopProcessEventWatcher();

    IProcessEventWatcher CreateStartProcessEventWatcher();

    /// <summary>
    /// Checks the given process ids against the processes currently running.
    /// </summary>
    IEnumerable<Int32> CheckRunningProcesses(IEnumerable<Int32> processIds);

    /// <summary>
    /// Returns the child processes of the process with the given id.
    /// </summary>
    IEnumerable<Common.Services.ISuiteProcess> GetAllChildProcesses(Int32 parentProcessId);

    /// <summary>
    /// These properties describe the local machine as read through WMI.
    /// </summary>
    String Manufacturer { get; }

    String Model { get; }

    ComputerSystemType PcSystemType { get; }

    String OsCaption { get; }

    String BiosSerialNumber { get; }
}
