/*
 * Runs one command with its parameters through the elevation service. Each call to
 * ExecuteAndGetPidAsync opens a new ElevationServiceClient, performs the handshake, then sends the
 * command and reads back a success flag and a process id. The client is disposed when the method
 * returns, so executions share only the injected services and the stored command and parameters.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Helpers;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
///     Represents a task that should be executed with elevated privileges
/// </summary>
internal sealed class ElevatedJob : IElevatedJob
{
    #region Fields

    private readonly INotificationServiceContract _NotificationService;
    private readonly INamedPipeServiceContract _NamedPipeService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ILoggerFactory _LoggerFactory;
    private readonly string _Command;
    /// <summary>
    /// Written to the service one message each, after the command and in array order; an empty
    /// array sends only the command.
    /// </summary>
    private readonly string[] _Parameters;

    private readonly ILogger<ElevatedJob> _Logger;

    #endregion

    #region Constructors

    /// <summary>
    ///     Initializes a new instance of the <see cref="ElevatedJob" /> class.
    /// </summary>
    public ElevatedJob(INotificationServiceContract notificationService, INamedPipeServiceContract namedPipeService, ISettingsServiceContract settingsService, ILoggerFactory loggerFactory, string command, params string[] parameters)
    {
        _NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
        _NamedPipeService = namedPipeService ?? throw new ArgumentNullException(nameof(namedPipeService));
        _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        _LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        _Command = command ?? throw new ArgumentNullException(nameof(command));
        // Calling the constructor with no extra arguments yields an empty array, not null, so only
        // an explicit null array throws here.
        _Parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
        _Logger = new Logger<ElevatedJob>(loggerFactory);
    }

    #endregion

    #region Methods

    /// <inheritdoc />
    public async Task<(bool isSuccessful, int PId)> ExecuteAndGetPidAsync()
    {
        _Logger.LogInformation("Starting execution of elevated job {job} with arguments {args}", _Command, _Parameters);
        using var client = new ElevationServiceClient(_NotificationService, _NamedPipeService, _SettingsService, _LoggerFactory);
        // SynchronizeAsync is called with onlySync left false, so the handshake writes no extra
        // message and the next write on the pipe is the command itself.
        if (!await client.SynchronizeAsync().ConfigureAwait(false))
        {
            _Logger.LogError("Synchronization with elevated service failed");
            // A failed handshake sends no command, so the service runs nothing for this job.
            return (false, ExitCodes.FAILED_TO_GET_PID);
        }

        var result = await client.WaitForProcessIdAsync(_Command, _Parameters).ConfigureAwait(false);
        if (result.pid != -1)
        {
            _Logger.LogInformation("Execution finished successfully");
        }

        // The client's tuple is returned unchanged whether or not the pid check passed; only the
        // log differs.
        return result;
    }

    #endregion
}
