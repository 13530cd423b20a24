/*
 * Writes registry values through a separate helper executable that is launched elevated on demand
 * and reached over a named pipe. SetValueInRegistry first calls ConnectToAdminRightsProcess. That
 * method reuses the current helper while IsAlive holds. Otherwise it starts the helper, opens the
 * pipe server, waits for a client and checks that the client's first message is the helper's
 * process id. Each value then goes as one separator-joined message, and the helper answers with a
 * boolean string. The process, pipe, stream wrapper and cancellation source are shared fields;
 * DisconnectPersistingPipeServer tears down the pipe and also runs when the helper exits.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Helpers;

namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    [ExcludeFromCodeCoverage]
    [Export(typeof(IAdminRegistryToolServiceContract))]
    internal class AdminRegistryToolService : IAdminRegistryToolServiceContract
    {
        /// <summary>
        /// The helper has to open its client on this same name, because the server below waits for
        /// a connection on it.
        /// </summary>
        public const string ADMIN_TOOL_PIPE_NAME = "DALNETROSuiteRegistrySettingPersisting";
        public const string ADMIN_TOOL_EXIT_COMMAND = "#EXIT#";
        /// <summary>
        /// Joins key, name and value into one message; for example key "Software\App", name "Mode"
        /// and value 3 give "Software\App#Mode#3".
        /// </summary>
        public const char ADMIN_TOOL_SEPARATOR = '#';
        /// <summary>
        /// Passed to the helper as its first command-line argument, followed by the current log
        /// level.
        /// </summary>
        public const string ADMIN_TOOL_OPEN_COMMAND = "openInterprocessCommunicationPipe";

        private const string _ADMIN_TOOL_NAME = "AdminRegistryTool.exe";

        private readonly ILoggerFactory _LoggerFactory;
        private readonly ICommandLineOptionsServiceContract _CommandLineOptionsService;
        private readonly INotificationOverlayServiceContract _NotificationOverlayService;
        private NamedPipeServerStream _PersistingPipeServer;
        private SuiteProcess _Process;
        private readonly ILogger<AdminRegistryToolService> _Logger;
        /// <summary>
        /// Lets the connection wait be cancelled; it is cancelled and cleared when the pipe is torn
        /// down, for instance when the helper exits.
        /// </summary>
        private CancellationTokenSource _ProcessExitedCancellationTokenSource;
        private ProcessStreamData _StreamString;

        [ImportingConstructor]
        public AdminRegistryToolService([Import] ILoggerFactory loggerFactory, [Import] ICommandLineOptionsServiceContract commandLineOptionsService, [Import] INotificationOverlayServiceContract notificationOverlayService)
        {
            // Only the logger factory is checked; the other two services are stored as given and
            // used when the helper is launched.
            this._LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            this._CommandLineOptionsService = commandLineOptionsService;
            this._NotificationOverlayService = notificationOverlayService;
            this._Logger = new Logger<AdminRegistryToolService>(loggerFactory);
            this._Logger.LogTrace("Service is started");
        }

        /// <inheritdoc/>
        public void ExitAdminRightsProcess()
        {
            // Nothing is sent unless the pipe is connected and the helper is still running, so
            // calling this with no helper started does nothing.
            if (!this.IsAlive())
            {
                return;
            }
            this._Logger.LogDebug("EndRegistryWriterProcess was called - send exit code");
            try
            {
                this._StreamString.WriteString(AdminRegistryToolService.ADMIN_TOOL_EXIT_COMMAND);
                // Waits at most 10000 ms; the pipe itself is closed by the Exited handler
                // registered at launch, not here.
                this._Process.WaitForExit(10000);
                this._Logger.LogDebug("Process is exited!");
            }
            catch (Exception e)
            {
                this._Logger.LogError(e, "There was an exception stopping '{fileName}'", this._Process.StartInfo.FileName);
            }
        }

        /// <inheritdoc/>
        public void SetValueInRegistry(string key, string name, object value)
        {
            // An empty name is rejected as well as null, before any helper is launched.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            // On a failed launch or connection the value is dropped; the cause was already logged
            // inside the connect step.
            if (!this.ConnectToAdminRightsProcess())
            {
                return;
            }

            try
            {
                this._StreamString.WriteString($"{key}{AdminRegistryToolService.ADMIN_TOOL_SEPARATOR}{name}{AdminRegistryToolService.ADMIN_TOOL_SEPARATOR}{value}");
                // A reply of "False" is logged as a failure; any reply other than "True" or
                // "False" makes bool.Parse throw, and the catch below logs that.
                if (!bool.Parse(this._StreamString.ReadString()))
                {
                    this._Logger.LogError("There was an error persisting '{name}' with value '{value}' in registry path '{key}'", name, value, key);
                }
            }
            catch (Exception e)
            {
                this._Logger.LogError(e, "There was an exception persisting '{name}' with value '{value}' in registry path '{key}'", name, value, key);
            }
        }

        private bool IsAlive()
        {
            try
            {
                // Both parts must hold, a connected pipe and a process that has not exited; a null
                // field makes its pattern false.
                return this._PersistingPipeServer is { IsConnected: true } && this._Process is { HasExited: false };
            }
            catch (Exception ex)
            {
                this._Logger.LogError(ex, "Failed to check if admin registry tool is alive: PipeService exists: ({pipeServiceExists}), Process exists: ({processExists}), PipeService is connected: ({serviceConnected}, Process is running: ({processRunning})", this._PersistingPipeServer != null, this._Process != null, this._PersistingPipeServer?.IsConnected ?? false, this._Process is { HasExited: false });
                // Any failure while checking counts as not alive, so callers launch a new helper.
                return false;
            }
        }

        private bool ConnectToAdminRightsProcess()
        {
            if (!this.IsAlive())
            {
                try
                {
                    // The helper is expected in the running application's base directory.
                    var appExe = Path.Combine(AppContext.BaseDirectory, AdminRegistryToolService._ADMIN_TOOL_NAME);
                    // The "runas" verb with UseShellExecute asks Windows to start the helper
                    // elevated, which may show a consent prompt.
                    this._Process = new SuiteProcess(new()
                    {
                        StartInfo = new()
                        {
                            FileName = appExe,
                            Arguments = $"{AdminRegistryToolService.ADMIN_TOOL_OPEN_COMMAND} {this._CommandLineOptionsService.LogLevel}",
                            Verb = "runas",
                            UseShellExecute = true
                        }
                    }, this._LoggerFactory);
                }
                catch (Exception e)
                {
                    this._Logger.LogError(e, "Could not create process with Path: '{base}\\{app}'", AppContext.BaseDirectory, AdminRegistryToolService._ADMIN_TOOL_NAME);
                    return false;
                }

                try
                {
                    // Any old pipe and pending wait are torn down first, so the new server takes
                    // their place.
                    this.DisconnectPersistingPipeServer();
                    // InOut because values go to the helper and replies come back; up to 5 server
                    // instances may share this name.
                    this._PersistingPipeServer = new NamedPipeServerStream(AdminRegistryToolService.ADMIN_TOOL_PIPE_NAME, PipeDirection.InOut, 5);
                }
                catch (Exception e)
                {
                    this._Logger.LogError(e, "There was an exception creating the named pipe server");
                    return false;
                }

                // Exited only fires with EnableRaisingEvents on; the handler closes the pipe and
                // cancels the token, so a helper that exits before connecting does not leave the
                // wait below hanging.
                this._Process.EnableRaisingEvents = true;
                this._Process.Exited += (_, _) => this.DisconnectPersistingPipeServer();
                try
                {
                    // The overlay is hidden while the helper starts, and the finally block shows
                    // it again on every path, the early returns included.
                    this._NotificationOverlayService.HideOverlay();
                    this._Logger.LogDebug("Try starting process for interprocess communication");
                    // Created before the start so that the Exited handler has a source to cancel.
                    this._ProcessExitedCancellationTokenSource = new();
                    this._Process.ValidateCertificate();
                    if(!this._Process.StartUnsafe())
                    {
                        this._Logger.LogError("There was an error while starting {fileName}, {exitCode}", this._Process.StartInfo.FileName, this._Process.ExitCode);
                        return false;
                    }
                    // Blocks until a client connects or the token is cancelled; a cancellation
                    // surfaces as an exception handled by the catch below.
                    this._PersistingPipeServer.WaitForConnectionAsync().Wait(this._ProcessExitedCancellationTokenSource.Token);
                    this._StreamString = new(this._PersistingPipeServer);


                    // The first message must be the client's process id: if the helper runs as id
                    // 4120, a reply of "4120" is accepted, while "4121" or a non-number closes the
                    // pipe and returns false.
                    var processIdRead = this._StreamString.ReadString();
                    if(int.TryParse(processIdRead, out var connectedProcessId))
                    {
                        if (connectedProcessId != this._Process.Id)
                        {
                            this._Logger.LogWarning("Process with wrong process id {processIdAct} connected, expected {processIdNom}", processIdRead, this._Process.Id);
                            this.DisconnectPersistingPipeServer();
                            return false;
                        }
                    }
                    else
                    {
                        this._Logger.LogWarning("Expected process id, got {processId}", processIdRead);
                        this.DisconnectPersistingPipeServer();
                        return false;
                    }
                    this._Logger.LogDebug("Process '{fileName}' with process id {processId} successfully started interprocess communication!", this._Process.StartInfo.FileName, processIdRead);
                }
                catch (Exception e)
                {
                    this._Logger.LogError(e, "There was an exception running '{fileName}' to set registry key ", this._Process.StartInfo.FileName);
                    // After an exception the pipe is closed and the process reference dropped, so
                    // the IsAlive check below fails and the next call launches a fresh helper.
                    this.DisconnectPersistingPipeServer();
                    this._Process = null;
                }
                finally
                {
                    this._NotificationOverlayService.ShowOverlay();
                }
            }
            // Reached both when a live helper is reused and after a launch attempt, so this
            // decides whether the pipe can be used.
            if (!this.IsAlive())
            {
                this._Logger.LogError("Cannot connect to persisting process!");
                return false;
            }
            return true;
        }

        private void DisconnectPersistingPipeServer()
        {
            // A pending connection wait is cancelled and the source cleared; an already cancelled
            // source is left in place.
            if (this._ProcessExitedCancellationTokenSource is { IsCancellationRequested: false})
            {
                this._ProcessExitedCancellationTokenSource.Cancel();
                this._ProcessExitedCancellationTokenSource = null;
            }
            if (this._PersistingPipeServer != null)
            {
                // Only a connected pipe is disconnected; a failure there is logged and does not
                // prevent the close below.
                if (this._PersistingPipeServer.IsConnected)
                {
                    try
                    {
                        this._PersistingPipeServer.Disconnect();
                    }
                    catch (Exception e)
                    {
                        this._Logger.LogWarning(e, "There was an exception disconnecting client from persisting pipe server");
                    }
                }
                this._PersistingPipeServer.Close();
                // With the field null, IsAlive reports false until a new pipe is connected.
                this._PersistingPipeServer = null;
            }
        }
    }
}
