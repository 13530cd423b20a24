/*
 * Talks to a separate service over a named pipe. The constructor creates the pipe client,
 * SynchronizeAsync connects with a timeout and exchanges a fixed greeting, and
 * WaitForProcessIdAsync writes a command and its parameters and reads back a status and its
 * details. ElevatedJob synchronizes before sending a command on the same instance, while
 * ElevatedJobFactoryService only synchronizes, passing onlySync true. Each instance owns its pipe
 * stream and releases it on Dispose.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Helpers;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal sealed class ElevationServiceClient : IDisposable
{
    /// <summary>
    /// In milliseconds; a connection not made within this time ends in a TimeoutException, which
    /// SynchronizeAsync turns into false.
    /// </summary>
    private const int _CONNECT_TIMEOUT = 3000; // 3 seconds

    #region Fields

    private readonly INotificationServiceContract _NotificationService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IPipeStream _IoStream;

    private readonly ILogger<ElevationServiceClient> _Logger;

    #endregion

    #region Constructors

    public ElevationServiceClient(INotificationServiceContract notificationService, INamedPipeServiceContract namedPipeService, ISettingsServiceContract settingsService, ILoggerFactory loggerFactory)
    {
        ArgumentNullException.ThrowIfNull(notificationService);
        ArgumentNullException.ThrowIfNull(namedPipeService);
        ArgumentNullException.ThrowIfNull(settingsService);
        ArgumentNullException.ThrowIfNull(loggerFactory);

        _NotificationService = notificationService;
        _SettingsService = settingsService;

        // The pipe is only created here; the connection is opened later in SynchronizeAsync.
        _IoStream = namedPipeService.CreateClient("ZQSUpdateServicePipe", PipeDirection.InOut, PipeOptions.None, TokenImpersonationLevel.Impersonation);
        _Logger = new Logger<ElevationServiceClient>(loggerFactory);
    }

    #endregion

    #region Methods

    /// <inheritdoc />
    public void Dispose()
    {
        _IoStream.Dispose();
    }

    public async Task<bool> SynchronizeAsync(bool onlySync = false)
    {
        _Logger.LogInformation("Connecting to service");
        // When the install setting is off, no connection is attempted, so the result is false
        // without waiting for the timeout.
        if (!_SettingsService.InstallUpdateService)
        {
            _Logger.LogInformation("Service not installed");
            return false;
        }

        try
        {
            if (!_IoStream.IsConnected)
            {
                await _IoStream.ConnectAsync(_CONNECT_TIMEOUT).ConfigureAwait(false);
            }
        }
        catch (TimeoutException e)
        {
            // Only a timeout becomes false here; any other exception from ConnectAsync propagates
            // to the caller.
            _Logger.LogError(e, "Failed to establish connection to service because of timeout");
            return false;
        }

        _Logger.LogDebug("Established connection to service");
        // The blocking Write and Read calls run on a thread-pool thread, so the awaiting caller is
        // not blocked during the handshake.
        return await Task.Run(() =>
        {
            _Logger.LogInformation("Handshake with service");
            _IoStream.Stream.Write("ZQSHello");

            _Logger.LogDebug("Waiting for response");
            var response = _IoStream.Stream.Read();

            // Any reply other than this exact literal fails the handshake, and an error
            // notification shows the text that was received.
            if (response != "UpdateServiceHello")
            {
                _Logger.LogError("Failed to sync with \"{response}\". Service could not be verified", response);
                _NotificationService.AddNotification(
                    new NotificationData(NotificationType.Error,
                        new ResourcesSerializableLocalizationData(LocalizationKey.UpdateService),
                        new ResourcesSerializableLocalizationData(LocalizationKey.UpdateServiceBadResponse, new StringSerializableLocalizationData(response)),
                        false),
                    true);
                return false;
            }

            // In sync-only mode one extra message is written after the greeting, so this exchange
            // ends without a command.
            if (onlySync)
            {
                _Logger.LogInformation("Syncing with service");
                _IoStream.Stream.Write("NoResponse");
            }

            return true;
        }).ConfigureAwait(false);
    }

    public async Task<(bool success, int pid)> WaitForProcessIdAsync(string command, params string[] parameters)
    {
        _Logger.LogInformation("Waiting for service to finish");
        return await Task.Run(() =>
        {
            try
            {
                // The order is the command first, then each parameter as its own message, then two
                // reads: the status name and its details.
                _IoStream.Stream.Write(command);
                foreach (var parameter in parameters)
                {
                    _IoStream.Stream.Write(parameter);
                }

                _Logger.LogDebug("Waiting for response");
                // An unparsable status becomes UnknownError, which falls through to the error result.
                var result = Enum.TryParse<FileVerificationResult>(_IoStream.Stream.Read(), out var value) ? value : FileVerificationResult.UnknownError;
                // For Success the details must hold the process id as an invariant-culture
                // integer; for other statuses they are only logged.
                var details = _IoStream.Stream.Read();

                return ValidateResult(result, details);
            }
            catch (IOException e)
            {
                // An IOException during any write or read becomes a false result; other exception
                // types propagate to the caller.
                _Logger.LogError(e, "Service throw an exception");
                return (false, ExitCodes.FAILED_TO_GET_PID);
            }
        }).ConfigureAwait(false);
    }

    private (bool success, int pid) ValidateResult(FileVerificationResult result, string details)
    {
        // Success with non-numeric details, for example "abc", fails the parse, skips the next
        // check and ends in the error result.
        if (result == FileVerificationResult.Success && int.TryParse(details, NumberStyles.Integer, CultureInfo.InvariantCulture, out var pid))
        {
            _Logger.LogTrace("Update service execution successful: {pid}", pid);
            return (true, pid);
        }

        // These three statuses return true without a usable process id, so the caller gets success
        // with FAILED_TO_GET_PID as the pid.
        if (result is FileVerificationResult.ExecutableAlreadyRunning or FileVerificationResult.FileDoesNotExist or FileVerificationResult.DirectoryDoesNotExist)
        {
            _Logger.LogInformation("Update service execution exited with:'{result}' '{errorMessage}", result, details);
            return (true, ExitCodes.FAILED_TO_GET_PID);
        }

        _Logger.LogError("Update service execution exited with error:'{result}' '{errorMessage}", result, details);
        return (false, ExitCodes.FAILED_TO_GET_PID);
    }

    #endregion
}
