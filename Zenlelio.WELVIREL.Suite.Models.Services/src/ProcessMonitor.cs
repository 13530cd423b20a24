/*
 * Tracks a launched installer process and the processes it spawns until the whole tree has exited,
 * then reports an exit code. StartAsync picks one of two modes. In watcher mode, WMI start and
 * stop events feed OnProcessStarted and OnProcessStopped, which build a lock-guarded forest of
 * ProcessStatus entries that WaitForExitAsync polls. In client mode, a separate monitor executable
 * is launched, preferably through an elevated job, and is sent the pid over a named pipe,
 * answering with the exit code as text. StartAsync must run before WaitForExitAsync, and Dispose
 * releases the client and the watchers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Helpers;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Models.Services {
    internal sealed class ProcessMonitor : IProcessMonitor, IDisposable {
        
        #region ctor

        public ProcessMonitor(ILoggerFactory loggerFactory, LogLevel logLevel, IWmiServiceContract wmiService, IProcessServiceContract processService, IElevatedJobFactoryServiceContract elevatedJobFactoryService = null, INamedPipeServiceContract namedPipeService = null, 
            IFileVerificationServiceContract fileVerificationService = null) {
            // The three required services throw ArgumentNullException; the elevated job, named
            // pipe and file verification services may be null, which only rules out client mode in
            // StartAsync.
            _ProcessService = processService ?? throw new ArgumentNullException(nameof(processService));
            _LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            _WmiService = wmiService ?? throw new ArgumentNullException(nameof(wmiService));
            _LogLevel = logLevel;
            _ElevatedJobFactoryService = elevatedJobFactoryService;
            _NamedPipeService = namedPipeService;
            _FileVerificationService = fileVerificationService;

            _Logger = new Logger<ProcessMonitor>(loggerFactory);

            // Watchers are created here but not subscribed or started; StartAsync does that. If
            // creating the start watcher fails after the stop watcher succeeded, one field stays
            // null, and StartAsync then returns false in either mode.
            try {
                // Create event watchers for processes
                _ProcessStoppedEventWatcher = wmiService.CreateStopProcessEventWatcher();
                _ProcessStartedEventWatcher = wmiService.CreateStartProcessEventWatcher();
                EventWatcherCreated = true;
            } catch (Exception e) {
                _Logger.LogWarning(e, "WMI service is currently not available. Process monitor will not work as expected");
                EventWatcherCreated = false;
            }
        }
        
        #endregion
        
        #region fields

        /// <summary>
        /// Executable name used both for the elevated job request and for the direct launch path
        /// check in StartMonitorDirectly.
        /// </summary>
        internal const string PROCESS_MONITOR_EXE_NAME = "SELTENIX_ProcessMonitor.exe";
        
        /// <summary>
        /// Despite the RESP suffix, the client uses this as the prefix of its request, so pid 4242
        /// is sent as "PID=4242".
        /// </summary>
        public const string MSG_CLIENT_GET_PID_RESP_START = "PID=";
        internal const string MSG_CLIENT_SHAKE_HANDS_REQ = "GPCHELLO";
        internal const string MSG_CLIENT_SHAKE_HANDS_RESP = "GPSHELLO";
        internal const string MSG_CLIENT_ERROR_RESP = "ERROR";

        public const string PROCESS_MONITOR_PIPE_NAME = "SuiteProcessMonitorPipe";

        /// <summary>
        /// Passed as the second word of the monitor's command line, between the log level and this
        /// process's pid.
        /// </summary>
        public const string PROCESS_MONITOR_OPEN_COMMAND = "openInterprocessCommunicationPipe";
        private const string _PROCESS_MONITOR_NAME = "SELTENIX_ProcessMonitor";
        
        private readonly ILoggerFactory _LoggerFactory;
        private readonly LogLevel _LogLevel;
        
        private readonly IElevatedJobFactoryServiceContract _ElevatedJobFactoryService;
        private readonly INamedPipeServiceContract _NamedPipeService;
        private readonly IFileVerificationServiceContract _FileVerificationService;
        private readonly IProcessServiceContract _ProcessService;
        private readonly ILogger<ProcessMonitor> _Logger;
        private readonly IWmiServiceContract _WmiService;
        
        private readonly IProcessEventWatcher _ProcessStoppedEventWatcher;
        private readonly IProcessEventWatcher _ProcessStartedEventWatcher;

        /// <summary>
        /// Forest of top-level ProcessStatus entries, each holding its known children. The WMI
        /// event handlers and the waiting loop both read and change it, so every access takes
        /// _ProcessStatusCollectionLock.
        /// </summary>
        private readonly List<ProcessStatus> _ProcessStatusCollection = new();
        private readonly object _ProcessStatusCollectionLock = new();
        /// <summary>
        /// Non-null only after StartAsync succeeded in launching the monitor tool; WaitForExitAsync
        /// uses this to choose between pipe mode and watcher mode.
        /// </summary>
        private ProcessMonitorClient _Client;
        
        #endregion

        #region IDisposable impl.

        /// <summary>
        /// Clears tracked state first, then closes the pipe client. Each watcher is stopped before
        /// its handler is removed and the watcher disposed. A watcher is null only when creation
        /// failed in the constructor.
        /// </summary>
        public void Dispose() {
            lock (_ProcessStatusCollectionLock) {
                _ProcessStatusCollection.Clear();
            }

            _Client?.Dispose();
            
            if (_ProcessStoppedEventWatcher != null) {
                _ProcessStoppedEventWatcher.Stop();
                _ProcessStoppedEventWatcher.ProcessEvent -= OnProcessStopped;
                _ProcessStoppedEventWatcher.Dispose();
                
            }
            
            if (_ProcessStartedEventWatcher != null) {
                _ProcessStartedEventWatcher.Stop();
                _ProcessStartedEventWatcher.ProcessEvent -= OnProcessStarted;
                _ProcessStartedEventWatcher.Dispose();
                
            }
        }

        #endregion
        
        #region methods

        /// <summary>
        /// Returns false at once when either watcher could not be created, even if the monitor tool
        /// is requested. That mode also needs all three optional services; requesting it without
        /// them reaches the InvalidOperationException at the end.
        /// </summary>
        public async Task<bool> StartAsync(bool useSuiteProcessMonitorTool) {
            if (_ProcessStartedEventWatcher == null || _ProcessStoppedEventWatcher == null) {
                return false;
            }
            
            if (useSuiteProcessMonitorTool && _ElevatedJobFactoryService != null && _NamedPipeService != null && _FileVerificationService != null) {
                // The client is only created once a monitor process id above zero was obtained,
                // and success also requires the pipe handshake to complete.
                var isStarted = await StartMonitorAsync(_ElevatedJobFactoryService, _ProcessService).ConfigureAwait(false);
                
                if (isStarted) {
                    _Client = new ProcessMonitorClient(_LoggerFactory, _NamedPipeService);
                    isStarted = await _Client.SynchronizeAsync().ConfigureAwait(false);
                }

                return isStarted;
            }
            
            if (!useSuiteProcessMonitorTool) {
                // If starting either watcher throws ManagementException, both handlers are
                // detached so a later retry does not subscribe them twice.
                try {
                    _ProcessStoppedEventWatcher.ProcessEvent += OnProcessStopped;
                    _ProcessStoppedEventWatcher.Start();
                    
                    _ProcessStartedEventWatcher.ProcessEvent += OnProcessStarted;
                    _ProcessStartedEventWatcher.Start();
                } catch (ManagementException e) {
                    _Logger.LogWarning(e, "Process watcher can not be started");
                    _ProcessStoppedEventWatcher.ProcessEvent -= OnProcessStopped;
                    _ProcessStartedEventWatcher.ProcessEvent -= OnProcessStarted;
                    return false;
                }

                return true;
            }
            
            throw new InvalidOperationException("elevationService and namedPipeService can not be null");
        }
        
        /// <summary>
        /// Any pid below zero returns ERROR_INSTALL_FAILURE without waiting, as does a failed pipe
        /// handshake in client mode. That value is also the result when no exit code can be found.
        /// </summary>
        public async Task<uint> WaitForExitAsync(int pid) {
            const uint ERROR_INSTALL_FAILURE = 1603;
            uint    exitCode = ERROR_INSTALL_FAILURE;
            
            if (pid < 0) {
                return exitCode;
            }

            if (_Client != null) {
                // Synchronizing again is cheap when the pipe is still connected: SynchronizeAsync
                // skips the handshake and reports success.
                if (!await _Client.SynchronizeAsync().ConfigureAwait(false)) {
                    _Logger.LogDebug("Error on connecting to pipe");
                    return exitCode;
                }
                
                _Logger.LogInformation("Sending pid {pid} to service", pid);
                
                exitCode = await _Client.WaitForExitAsync(pid).ConfigureAwait(false);
                
                _Logger.LogInformation("Sending done. Waiting for service to finish execution");
            } else {
                // In watcher mode the main process is awaited first if it still exists, then the
                // loop waits for its descendants, which the event handlers record in the
                // collection.
                var process = _ProcessService.GetProcessById(pid);
                try {
                    if (process != null) {
                        await process.WaitForExitAsync(default).ConfigureAwait(false);
                        _Logger.LogDebug("Main process ({pid}) exited", pid);
                    } else {
                        _Logger.LogDebug("Process with {pid} already exited", pid);
                    }
                    
                    await WaitForProcessTreeExitAsync(pid).ConfigureAwait(false);
                    
                    _Logger.LogDebug("{pid}: Installation execution finished", pid);
                    
                    lock (_ProcessStatusCollectionLock) {
                        var statusRoot = _ProcessStatusCollection.FirstOrDefault(p => p.Id == pid);
                        if (statusRoot == null) {
                            _Logger.LogWarning("Process {pid} not found in saved list", pid);
                        }

                        // The exit code comes from the recorded status of pid first, then from the
                        // Process object, then falls back to ERROR_INSTALL_FAILURE. For example, a
                        // root recorded by a stop event with exit code 0 yields 0 even if the
                        // process object was null.
                        exitCode = statusRoot?.ExitCode ?? (uint)(process != null ? process.ExitCode : (int)ERROR_INSTALL_FAILURE);
                    }
                } catch (Exception e) {
                    _Logger.LogError(e, "An error occurred while waiting for the installer process");
                } finally {
                    // Watchers are stopped even when waiting throws, so no events from unrelated
                    // processes arrive while the collection is cleared below.
                    _ProcessStoppedEventWatcher.Stop();
                    _ProcessStartedEventWatcher.Stop();
                }
            }

            // The collection is emptied after every wait in both modes, so each call starts with
            // no tracked processes.
            lock (_ProcessStatusCollectionLock) {
                _ProcessStatusCollection.Clear();
            }
            
            // In watcher mode the watchers are started again so the next call receives events.
            if (_Client == null) {
                try {
                    _ProcessStoppedEventWatcher.Start();
                    _ProcessStartedEventWatcher.Start();
                } catch (ManagementException e) {
                    _Logger.LogWarning(e, "Process watcher can not be started");
                }
            }
            
            return exitCode;
        }
        
        #endregion
        
        #region private functions

        /// <summary>
        /// Polls the shared collection every 50 ms until the tree rooted at pid reports it has
        /// exited. An empty collection just loops again, because continue jumps to the loop
        /// condition, which is still false. More than one minute after the last cross-check, WMI is
        /// asked directly, and that answer replaces the flag for that pass. This catches stop
        /// events that never arrived.
        /// </summary>
        private async Task WaitForProcessTreeExitAsync(int pid) {
            var processTreeExited = false;
            var lastWmiCheckTime = DateTime.UtcNow;
            var checkWmiInterval = TimeSpan.FromMinutes(1.0);
            
            // Wait for the full tree of processes to exit
            do {
                // Most of the time an installation job starts new processes. We sleep 50 ms here to allow the installation job
                // to start and our botch-set eventhandler to catch the new procass. Otherwise, we could be exited while the installation has just started
                await Task.Delay(50).ConfigureAwait(false);
                lock (_ProcessStatusCollectionLock) {
                    if (!_ProcessStatusCollection.Any()) {
                        continue;
                    }
                    // Check all processes that are registered for exit monitoring
                    // And request the exit status with a timeout-builder of maximum 1 min
                    var statusRoot = GetProcessStatusRoot(_ProcessStatusCollection, pid);
                    // The root is looked up on each pass because new events may have added it or
                    // its children since the last one.
                    processTreeExited = statusRoot.IsProcessTreeExited;
                    
                    if (DateTime.UtcNow - lastWmiCheckTime > checkWmiInterval) {
                        lastWmiCheckTime = DateTime.UtcNow;
                        processTreeExited = CheckProcessTreeWithWmi(statusRoot);
                    }
                }
            } while (!processTreeExited);
        }

        /// <summary>
        /// Asks WMI which of the still pending processes are really running and marks the rest as
        /// exited. For example, with 200 and 300 pending and WMI returning only 300, process 200 is
        /// marked exited and false is returned. Runs under the collection lock because it changes
        /// IsExited on shared entries.
        /// </summary>
        private bool CheckProcessTreeWithWmi(ProcessStatus statusRoot) {
            _Logger.LogDebug("Checking process tree of {pid} via WMI", statusRoot.Id);
            
            // Check each monitored process that is not yet exited...
            var pendingProcesses = statusRoot.GetPendingProcessesFlatten().ToList();
            
            // ...and ask WMI, whether they are still running
            var runningProcessIds = _WmiService.CheckRunningProcesses(pendingProcesses.Select(x => x.Id)).ToList();
            foreach (var processStatus in pendingProcesses.Where(processStatus => !runningProcessIds.Contains(processStatus.Id))) {
                _Logger.LogTrace("Process {name} ({pid}) was already exited", processStatus.Name, processStatus.Id);
                processStatus.IsExited = true;
            }
            
            if (runningProcessIds.Any()) {
                _Logger.LogDebug("{pendingProcessesCount} Processes waiting for exit. {actualRunningProcessesCount} Processes are actual running", pendingProcesses.Count, runningProcessIds.Count);
                return false;
            }
            
            _Logger.LogDebug("All pending processes are exited after checking WMI");
            return true;
        }

        /// <summary>
        /// Searches every top-level entry and its descendants for the stopped pid and marks it
        /// exited with the event's exit code. A stop for a pid never seen before is added as an
        /// already exited entry, placed under its parent if known, so a late start event can still
        /// match it.
        /// </summary>
        private void OnProcessStopped(object sender, ProcessEventArgs args) {
            _Logger.LogDebug("Process stopped: {name} {pid}", args.Name, args.Id);
            _Logger.LogTrace("Process stopped event {event}", args.Event);
            try {
                // Exceptions are logged and swallowed, so a bad event does not stop the handler
                // running for later events.
                lock (_ProcessStatusCollectionLock) {
                    ProcessStatus processStatus = null;
                    // Get the status of the parent process from the process collection
                    foreach (var parentProcessStatus in _ProcessStatusCollection) {
                        // Create a search tree here in case the process of interest is already in our list
                        processStatus = GetProcessById(parentProcessStatus, args.Id);
                        if (processStatus != null) {
                            break;
                        }
                    }

                    if (processStatus != null) {
                        // We found our process that was running, it is now exited
                        processStatus.IsExited = true;
                        processStatus.ExitCode = args.ExitCode;
                        
                    } else {
                        _Logger.LogDebug("Process stopped without a starting event (ether we didn't got the start event or process was started before monitoring) [{name}, {pid}, {parentPid}]", args.Name, args.Id, args.ParentId);
                        var childProcessStatus = CreateProcessStatus(args);
                        AddProcessToParentOrCollection(args, childProcessStatus);
                    }
                }
            } catch (Exception e) {
                _Logger.LogError(e, "There was an exception while handling a process stopped event");
            }
        }
        
        /// <summary>
        /// The status is built outside the lock from the event alone. Only top-level entries are
        /// checked for an earlier stop event. For example, a stop for pid 500 with exit code 3
        /// stored at top level is removed, and the new start entry takes IsExited true and exit
        /// code 3 before being placed in the tree.
        /// </summary>
        private void OnProcessStarted(object sender, ProcessEventArgs args) {
            _Logger.LogDebug("Process started: {name} {pid}", args.Name, args.Id);
            _Logger.LogTrace("Process started event {event}", args.Event);
            var startedProcess = CreateProcessStatus(args);
            try {
                lock (_ProcessStatusCollectionLock) {
                    var stoppedBeforeTheyStarted = _ProcessStatusCollection.FirstOrDefault(x => x.Id == startedProcess.Id && x.IsExited);
                    if (stoppedBeforeTheyStarted != null) {
                        _Logger.LogDebug("Process stopped event arrived before starting event [{name}, {pid}, {parentPid}]", startedProcess.Name, startedProcess.Id, startedProcess.ParentId);
                        
                        startedProcess.IsExited = true;
                        startedProcess.ExitCode = stoppedBeforeTheyStarted.ExitCode;
                        _ProcessStatusCollection.Remove(stoppedBeforeTheyStarted);
                    }
                    
                    AddProcessToParentOrCollection(args, startedProcess);
                }
            } catch (Exception e) {
                _Logger.LogError(e, "There was an exception while handling a process started event");
            }
        }

        /// <summary>
        /// Callers must hold _ProcessStatusCollectionLock. The new entry goes under the first
        /// tracked process whose Id equals args.ParentId, searched through each top-level tree;
        /// otherwise it becomes a new top-level entry. A start with parent 100 lands in 100's
        /// ChildProcesses when 100 is tracked anywhere.
        /// </summary>
        private void AddProcessToParentOrCollection(ProcessEventArgs args, ProcessStatus newProcess) {
            // See if there is a process that could be the parent
            ProcessStatus parentProcess = null;
            foreach (var parentProcessStatus in _ProcessStatusCollection) {
                parentProcess = GetProcessById(parentProcessStatus, args.ParentId);
                if (parentProcess != null) {
                    break;
                }
            }

            if (parentProcess != null) {
                parentProcess.ChildProcesses.Add(newProcess);
            } else {
                _ProcessStatusCollection.Add(newProcess);
            }
        }
        
        /// <summary>
        /// Checks the given node first, then searches all its descendants as flattened through
        /// ChildProcesses; returns null if none has the id.
        /// </summary>
        private static ProcessStatus GetProcessById(ProcessStatus processStatus, int id) {
            if (processStatus.Id == id) {
                return processStatus;
            }

            return processStatus.ChildProcesses.Flatten(x => x.ChildProcesses).FirstOrDefault(childProcessStatus => childProcessStatus.Id == id);
        }
        
        /// <summary>
        /// Returns the top-level entry with the root pid when one exists. Otherwise it builds a
        /// synthetic root already marked exited and adopts top-level entries whose ParentId is the
        /// root pid. For example, with pid 100 missing and entries 200 (parent 100) and 300 (parent
        /// 50), the synthetic root holds only 200, and 300 is not waited on.
        /// </summary>
        private static ProcessStatus GetProcessStatusRoot(IReadOnlyCollection<ProcessStatus> processList, int parentId) {
            var processStatus = processList.FirstOrDefault(x => x.Id == parentId);
            if (processStatus != null) {
                return processStatus;
            }

            // The root process was not found. We don't known if was we missed but it could be already
            // over. Or the main process just started new processes and the process tree is not yet
            // completed and correct. So we just add all top level processes from our process list. If
            // there where additional processes that already terminated, we are only waiting until all
            // known are terminated. From this point of view it doesn't matter if we miss something.
            processStatus = new ProcessStatus {Id = parentId, Name = $"{nameof(ProcessMonitor)}_ProcessRoot", IsExited = true};
            foreach (var process in processList.Where(process => process.ParentId == parentId)) {
                processStatus.ChildProcesses.Add(process);
            }
            
            return processStatus;
        }

        /// <summary>
        /// A stop event yields an entry already marked exited; the exit code is copied from the
        /// event in either case.
        /// </summary>
        private static ProcessStatus CreateProcessStatus(ProcessEventArgs args) {
            return new ProcessStatus {
                Id = args.Id,
                Name = args.Name,
                ParentId = args.ParentId,
                IsExited = args.EventType == ProcessEventType.Stop,
                ExitCode = args.ExitCode
            };
        }

        /// <summary>
        /// Asks the elevated job service to run the monitor in this session with arguments such as
        /// "Debug openInterprocessCommunicationPipe 4242". A direct launch is tried when no job is
        /// returned or the job reports FAILED_TO_GET_PID. Success means a process id above zero was
        /// obtained.
        /// </summary>
        private async Task<bool> StartMonitorAsync(IElevatedJobFactoryServiceContract elevatedJobFactoryService,  IProcessServiceContract processService) {
            var arguments = $"{_LogLevel} {PROCESS_MONITOR_OPEN_COMMAND} {_ProcessService.GetCurrentProcess().Id}";
            var job = await elevatedJobFactoryService.CreateElevatedJobAsync("ToolExecution", new [] { Process.GetCurrentProcess().SessionId.ToString(System.Globalization.CultureInfo.InvariantCulture), PROCESS_MONITOR_EXE_NAME, arguments }).ConfigureAwait(false);
            int monitorProcessId;
            if (job == null) {
                monitorProcessId = await StartMonitorDirectly(processService, arguments).ConfigureAwait(false);
            } else {
                monitorProcessId = (await job.ExecuteAndGetPidAsync().ConfigureAwait(false)).Item2;

                if (monitorProcessId == ExitCodes.FAILED_TO_GET_PID) {
                    // try direct
                    monitorProcessId = await StartMonitorDirectly(processService, arguments).ConfigureAwait(false);
                }
            }
            
            return monitorProcessId > 0;
        }

        /// <summary>
        /// Returns -1 when the tool path fails verification or the process does not start. The
        /// verification service may replace both the path and the arguments, and its returned
        /// arguments are the ones used.
        /// </summary>
        private async Task<int> StartMonitorDirectly(IProcessServiceContract processService, string parameters) {
            var monitorProcessId = -1;
            _Logger.LogInformation("Could not start process monitor with elevated rights");
            var (executablePath, arguments, result, error) = await _FileVerificationService.GetValidToolPathAsync(PROCESS_MONITOR_EXE_NAME, parameters).ConfigureAwait(false);
            if (result != FileVerificationResult.Success) {
                _Logger.LogError("Error on starting process monitor: {error} '{errorMessage}'", result, error);
                return monitorProcessId;
            }
            
            // UseShellExecute with the runas verb has the shell request elevation for the monitor
            // process.
            var processStartInfo = new ProcessStartInfo(executablePath) {Arguments = arguments, UseShellExecute = true, Verb = "runas"};
                
            var monitorProcess = processService.Create(processStartInfo);
            if (monitorProcess.StartUnsafe()) {
                monitorProcessId = monitorProcess.Id;
            } else {
                _Logger.LogWarning("Could not start process monitor");
            }

            return monitorProcessId;
        }

        /// <summary>
        /// Set once in the constructor: true only when both WMI watchers were created.
        /// </summary>
        public bool EventWatcherCreated { get; }

        #endregion

        #region Nested type: ProcessMonitorClient

        /////////////////////////////////////// MESSAGE EXCHANGE DIAGRAM ////////////////////////////////////////
        //                                                                                              
        //                                     CONNECTION PHASE                                         
        //                                                                                              
        //   -------------- REQUEST CONNECTION -------------->      -------------- RESPONSE CONNECTION  
        //    (GPCHELLO)                                           <-------------- (GPSHELLO)           
        //                                                                                              
        /////////////////////////////////////////////////////////////////////////////////////////////////

        private sealed class ProcessMonitorClient : IDisposable {

            /// <summary>
            /// Owns one pipe client stream for the monitor's named pipe, created with impersonation
            /// level Impersonation; the stream is only connected later by SynchronizeAsync.
            /// </summary>
            public ProcessMonitorClient(ILoggerFactory loggerFactory, INamedPipeServiceContract namedPipeService) {
                if (loggerFactory == null) {
                    throw new ArgumentNullException(nameof(loggerFactory));
                }

                if (namedPipeService == null) {
                    throw new ArgumentNullException(nameof(namedPipeService));
                }

                _IoStream = namedPipeService.CreateClient(PROCESS_MONITOR_PIPE_NAME, PipeDirection.InOut, PipeOptions.None, TokenImpersonationLevel.Impersonation);
                _Logger = new Logger<ProcessMonitorClient>(loggerFactory);
            }
        
            #region fields
            private readonly IPipeStream _IoStream;
            private readonly ILogger<ProcessMonitorClient> _Logger;

            /// <summary>
            /// Milliseconds allowed for the pipe connection attempt in SynchronizeAsync.
            /// </summary>
            private const int _TIMEOUT = 5000;
            #endregion

            #region IDisposable impl.

            public void Dispose() {
                _IoStream?.Dispose();
            }

            #endregion

            #region methods

            /// <summary>
            /// When the pipe is not yet connected, connects within _TIMEOUT and then sends the
            /// hello request. The result is true only if the reply equals the hello response. An
            /// already connected pipe returns true without a handshake. A connection timeout
            /// returns false, while other exceptions reach the caller.
            /// </summary>
            public async Task<bool> SynchronizeAsync() {
                _Logger.LogInformation("Connecting to service");

                var isSynchronized = true;
            
                try {
                    if (!_IoStream.IsConnected) {
                        await _IoStream.ConnectAsync(_TIMEOUT);

                        // The pipe write and read calls are synchronous, so they run on a pool
                        // thread to avoid blocking the caller while the server answers.
                        isSynchronized = await Task.Run(() => {
                            _Logger.LogInformation("Send Hello");
                            _IoStream.Stream.Write(MSG_CLIENT_SHAKE_HANDS_REQ);

                            _Logger.LogDebug("Waiting for response");
                            return _IoStream.Stream.Read() == MSG_CLIENT_SHAKE_HANDS_RESP;
                        }).ConfigureAwait(false);
                    }
                } catch (TimeoutException e) {
                    _Logger.LogError(e, "Failed to establish connection to service because of timeout");
                    return false;
                }
            
                _Logger.LogDebug("Established connection to service");

                return isSynchronized;
            }
        
            /// <summary>
            /// Sends "PID=" followed by the pid and blocks on a pool thread until the monitor
            /// replies. A numeric reply is returned as the exit code; any reply that is not an
            /// unsigned integer, such as the ERROR token, yields ERROR_INSTALL_FAILURE.
            /// </summary>
            public async Task<uint> WaitForExitAsync(int pid) {
                _Logger.LogInformation("Waiting for service to finish");
                return await Task.Run(() => {
                    _Logger.LogInformation("Send pid {pid}", pid);
                    var msg = $"{MSG_CLIENT_GET_PID_RESP_START}{pid}";
                    _IoStream.Stream.Write(msg);

                    _Logger.LogDebug("Waiting for response");
                    return !uint.TryParse(_IoStream.Stream.Read(), out var exitValue) ? ExitCodes.MsiExitCodes.ERROR_INSTALL_FAILURE : exitValue;
                }).ConfigureAwait(false);
            }

            #endregion
        }
        #endregion
    }
}
