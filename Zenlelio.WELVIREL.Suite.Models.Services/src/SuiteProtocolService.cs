/*
 * Recognises custom-scheme links, validates their shape with a generated regex, and dispatches on
 * the command segment to license activation, forwarding of a system-notification action, or
 * opening a project file. Query values for the first two commands come from standard query
 * parsing. The project file value is scanned by hand, so an angle-bracketed path keeps characters
 * such as '&' and spaces. Most failures bring the main window to front, log and show a warning
 * notification, and every path returns whether the command was carried out. While the framework
 * agreement is shown, opening a project is postponed through a weak property listener until the
 * agreement closes.
 */
using System;
using System.ComponentModel.Composition;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;


namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Provides service of suite protocol
/// </summary>
[Export(typeof(ISuiteProtocolServiceContract))]
internal partial class SuiteProtocolService : ISuiteProtocolServiceContract
{
    #region ProtocolCommands

    /// <summary>
    /// Command names are compared with the regex "command" group, and parameter names are query
    /// keys; the switch in ParseAndExecute compares them case-sensitively.
    /// </summary>
    private const string _ACTIVATE_LICENSE_COMMAND = "activate-license";
    private const string _ACTIVATE_LICENSE_COMMAND_PARAMETER = "license-key";

    private const string _NOTIFICATION_ACTION_COMMAND = "notification-action";
    private const string _NOTIFICATION_ACTION_INSTANCE_PARAMETER = "instance";
    private const string _NOTIFICATION_ACTION_NOTIFICATION_PARAMETER = "notification";
    private const string _NOTIFICATION_ACTION_ACTION_PARAMETER = "action";

    private const string _OPEN_PROJECT_COMMAND = "open-project";
    private const string _OPEN_PROJECT_COMMAND_PARAMETER = "file";

    #endregion  ProtocolCommands

    /// <summary>
    /// A file value wrapped in these brackets is taken as written, and OpenProject uses the
    /// wrapping to choose between bracket removal and URL decoding.
    /// </summary>
    private const char _ANGLE_BRACKET_START = '<';
    private const char _ANGLE_BRACKET_END = '>';

    private readonly IAutomaticLicenseActivationServiceContract _AutomaticLicenseActivationService;
    private readonly INotificationServiceContract _NotificationService;
    private readonly IMainViewModelExContract _MainViewModel;
    private readonly INotificationPersistenceRuleFactoryServiceContract _NotificationPersistenceRuleFactoryService;
    private readonly INotificationActionFactoryServiceContract _NotificationActionFactoryService;
    private readonly ISystemNotificationServiceExContract _SystemNotificationService;
    private readonly IOpenProjectFileServiceContract _OpenProjectFileService;

    private readonly ILogger<SuiteProtocolService> _Logger;

    private readonly ITelemetryLogger<SuiteProtocolService> _TelemetryLogger;
    /// <summary>
    /// Created once in the constructor and shared by every ParseAndExecute call; it is used only to
    /// postpone opening a project until the framework agreement is closed.
    /// </summary>
    private readonly IUIWeakPropertyEventListener _MainViewListener;

    /// <summary>
    /// Initializes a new instance of the <see cref="SuiteProtocolService"/>.
    /// </summary>
    [ImportingConstructor]
    public SuiteProtocolService(
        [Import] IAutomaticLicenseActivationServiceContract automaticLicenseActivationService,
        [Import] INotificationServiceContract notificationService,
        [Import] IMainViewModelExContract mainViewModel,
        [Import] INotificationPersistenceRuleFactoryServiceContract notificationPersistenceRuleFactoryService,
        [Import] INotificationActionFactoryServiceContract notificationActionFactoryService,
        [Import] ISystemNotificationServiceExContract systemNotificationService,
        [Import] IOpenProjectFileServiceContract openProjectFileService,
        [Import] IUIWeakEventListenerService weakEventListenerService,
        [Import] ITelemetryLoggerFactory telemetryLoggerFactory,
        [Import] ILoggerFactory loggerFactory)
    {
        _AutomaticLicenseActivationService = automaticLicenseActivationService;
        _NotificationService = notificationService;
        _MainViewModel = mainViewModel;
        _NotificationPersistenceRuleFactoryService = notificationPersistenceRuleFactoryService;
        _NotificationActionFactoryService = notificationActionFactoryService;
        _SystemNotificationService = systemNotificationService;
        _OpenProjectFileService = openProjectFileService;

        // Used only by OpenProject, to record which form of file value was received.
        _TelemetryLogger = new TelemetryLogger<SuiteProtocolService>(telemetryLoggerFactory);

        _MainViewListener = weakEventListenerService.CreateWeakPropertyEventListener();

        _Logger = new Logger<SuiteProtocolService>(loggerFactory);
        _Logger.LogTrace("Service is started");
    }

    /// <inheritdoc/>
    public bool ParseAndExecute(string uri, bool isRetry)
    {
        // Null is replaced by an empty string so Match does not throw; the next check still
        // rejects null or whitespace input.
        var match = UriRegex().Match(uri ?? string.Empty);
        if (string.IsNullOrWhiteSpace(uri) || !match.Success)
        {
            _MainViewModel.BringToFront();

            _Logger.LogError("The uri is in wrong format: '{uri}'", uri);
            ShowParseErrorNotification();
            return false;
        }

        // The query is the raw, undecoded text after the first '?', or empty when there is none.
        var query = GetQuery(uri);

        var command = match.Groups["command"].Value;
        string filePath = null;
        switch (command)
        {
            case _ACTIVATE_LICENSE_COMMAND:
                {
                    // If a dialog or the framework agreement is showing, activation is refused
                    // with a perpetual warning whose retry action carries the original uri, so
                    // activation can be repeated later with isRetry set.
                    _MainViewModel.BringToFront();

                    if (_MainViewModel.IsDialogVisible || _MainViewModel.IsFrameworkAgreementVisible)
                    {
                        _NotificationService.AddNotification(new ExtendedNotificationData(
                            NotificationType.Warning,
                            new ResourcesSerializableLocalizationData(LocalizationKey.KEY_SUITE_PROTOCOL_ACTIVATION_NOT_POSSIBLE_HEADER),
                            new ResourcesSerializableLocalizationData(LocalizationKey.KEY_SUITE_PROTOCOL_ACTIVATION_NOT_POSSIBLE_DESCRIPTION),
                            NotificationContext.Global,
                            NotificationReason.Popup,
                            actions: [
                                _NotificationActionFactoryService.CreateRetryAutomaticLicenseActivationNotificationAction(uri)
                            ],
                            _NotificationPersistenceRuleFactoryService.CreatePerpetualNotificationPersistentRule()),
                            false);

                        return false;
                    }

                    // GetQueryParam returns null for a repeated key, so duplicates end up in the
                    // same error path as a missing key.
                    var entitlementId = GetQueryParam(query, _ACTIVATE_LICENSE_COMMAND_PARAMETER);
                    if (string.IsNullOrWhiteSpace(entitlementId))
                    {
                        _Logger.LogError("Missing entitlement id {parameter}", query);
                        ShowParseErrorNotification();

                        return false;
                    }

                    _MainViewModel.IsOnboardingVisible = false;

                    // Started without awaiting, so true means activation was started, not that it
                    // succeeded; any exception stays inside the unobserved task.
                    _ = _AutomaticLicenseActivationService.ActivateAsync(entitlementId, isRetry).ConfigureAwait(false);

                    _Logger.LogTrace("Started automatic license activation from uri");
                    return true;
                }
            case _NOTIFICATION_ACTION_COMMAND:
                {
                    _MainViewModel.BringToFront();

                    var instanceId = GetQueryParam(query, _NOTIFICATION_ACTION_INSTANCE_PARAMETER);
                    var notificationId = GetQueryParam(query, _NOTIFICATION_ACTION_NOTIFICATION_PARAMETER);
                    var actionId = GetQueryParam(query, _NOTIFICATION_ACTION_ACTION_PARAMETER);
                    // All three ids are required, and a missing one is only logged; unlike the
                    // other failures, no notification is shown.
                    if (string.IsNullOrWhiteSpace(instanceId) || string.IsNullOrWhiteSpace(notificationId) || string.IsNullOrWhiteSpace(actionId))
                    {
                        _Logger.LogError("Missing parameter for notification-action command {query}", query);
                        return false;
                    }

                    _SystemNotificationService.NotificationActivated(instanceId, notificationId, actionId);

                    _Logger.LogTrace("Executed notification-action command from uri");
                    return true;
                }
            case _OPEN_PROJECT_COMMAND:
                {
                    // Only this case falls through to the code below; the value may still carry
                    // its angle brackets so that OpenProject can tell the two forms apart.
                    filePath = GetOpenProjectFileParameter(query)?.Trim();
                    break;
                }
            default:
                _MainViewModel.BringToFront();
                _Logger.LogWarning("unknown command {command}", command);

                ShowParseErrorNotification();
                return false;
        }

        // Reached only from the open-project case, because every other case returns.
        if (string.IsNullOrWhiteSpace(filePath))
        {
            _MainViewModel.BringToFront();
            _Logger.LogError("Missing file parameter for open-project command {query}", query);
            ShowParseErrorNotification();
            return false;
        }

        if (_MainViewModel.IsDialogVisible || _MainViewModel.IsFrameworkAgreementVisible)
        {
            if (_MainViewModel.IsFrameworkAgreementVisible)
            {
                // Each postponed call adds another handler to the shared listener; the handler
                // opens the project once the property turns false, then unregisters the listener.
                _MainViewListener.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName == nameof(_MainViewModel.IsFrameworkAgreementVisible) && !_MainViewModel.IsFrameworkAgreementVisible)
                    {
                        _ = OpenProject(filePath);
                        _MainViewListener.Unregister();
                    }
                };

                _MainViewListener.Register(_MainViewModel, nameof(_MainViewModel.IsFrameworkAgreementVisible));
            }
            else
            {
                // An ordinary dialog does not postpone opening; the user only gets a warning that
                // the project cannot be opened now.
                _MainViewModel.BringToFront();
                _NotificationService.AddNotification(new NotificationData(
                    NotificationType.Warning,
                    new ResourcesSerializableLocalizationData(LocalizationKey.KEY_SUITE_PROTOCOL_OPEN_PROJECT_NOT_POSSIBLE_HEADER),
                    new ResourcesSerializableLocalizationData(LocalizationKey.KEY_SUITE_PROTOCOL_OPEN_PROJECT_NOT_POSSIBLE_DESCRIPTION)),
                    true);
            }
            
            // Returns false even when the open has been postponed and will run later.
            return false;
        }

        return OpenProject(filePath);
    }

    /// <inheritdoc/>
    public bool IsSeltenixProtocol(string uri)
    {
        // Only the scheme prefix is checked, ignoring case, so a string that merely starts with
        // these letters also passes.
        return uri?.StartsWith("zqs", StringComparison.InvariantCultureIgnoreCase) ?? false;
    }

    /// <inheritdoc/>
    public bool IsOpenProjectUri(string uri)
    {
        if (string.IsNullOrWhiteSpace(uri))
        {
            return false;
        }

        // Uses the same regex as ParseAndExecute, so a malformed open-project link is not reported
        // as one.
        var match = UriRegex().Match(uri);
        return match.Success &&
            match.Groups["command"].Value.Equals(_OPEN_PROJECT_COMMAND, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <inheritdoc/>
    public bool RequiresRunningSuite(string uri)
    {
        if (!Uri.TryCreate(uri, UriKind.Absolute, out var result))
        {
            _Logger.LogError("The uri is in wrong format and cannot be parsed: {uri}", uri);
            return false;
        }

        if (result.Authority == _NOTIFICATION_ACTION_COMMAND)
        {
            _Logger.LogError($"{_NOTIFICATION_ACTION_COMMAND} command does not require running Suite instance. Startup instance will be closed");
            return true;
        }

        return false;
    }

    private bool OpenProject(string filePath)
    {
        // Example: "<C:\My Files\a.prj>" becomes "C:\My Files\a.prj" with nothing decoded, while
        // "C%3A%5Ca.prj" is URL-decoded to "C:\a.prj"; decoding also turns '+' into a space before
        // surrounding double quotes are trimmed.
        if (IsAngleBracketEnclosed(filePath))
        {
            _TelemetryLogger.LogInformation(TelemetryEventIds.OpenProjectFileId, "Opening project file from desktop");
            filePath = RemoveAngleBrackets(filePath);
        }
        else
        {
            _TelemetryLogger.LogInformation(TelemetryEventIds.OpenProjectFileId, "Opening project file from webpage");
            filePath = WebUtility.UrlDecode(filePath).Trim('\"');
        }

        return _OpenProjectFileService.OpenProject(filePath, false);
    }

    private static bool IsAngleBracketEnclosed(string value)
    {
        // Requiring at least two characters keeps a lone "<" from being treated as enclosed; "<>"
        // is enclosed and yields an empty path.
        return value.Length >= 2 && value[0] == _ANGLE_BRACKET_START && value[value.Length - 1] == _ANGLE_BRACKET_END;
    }

    private static string RemoveAngleBrackets(string value)
    {
        // The range 1..^1 drops the first and last character.
        return value[1..^1];
    }

    private void ShowParseErrorNotification()
    {
        _NotificationService.AddNotification(
            new NotificationData(
                NotificationType.Warning,
                new ResourcesSerializableLocalizationData(LocalizationKey.KEY_SUITE_PROTOCOL_URI_ERROR_HEADER),
                new ResourcesSerializableLocalizationData(LocalizationKey.KEY_SUITE_PROTOCOL_URI_ERROR_DESCRIPTION)),
            true);
    }

    private string GetQueryParam(string query, string paramName)
    {
        // ParseQueryString decodes values and joins repeated keys with commas, so any comma counts
        // as a duplicate, including a single value with an encoded comma.
        var parsed = HttpUtility.ParseQueryString(query);
        if (parsed[paramName]?.Contains(',') ?? false)
        {
            _Logger.LogError("There is more then one parameter defined {query}", query);
            return null;
        }

        return parsed[paramName];
    }

    private static string GetQuery(string uri)
    {
        // Everything after the first '?' is returned, including any later '?'.
        var queryIndex = uri.IndexOf('?');
        return queryIndex >= 0 ? uri[(queryIndex + 1)..] : string.Empty;
    }

    private string GetOpenProjectFileParameter(string query)
    {
        // The bracketed form is tried first and wrapped in brackets again so OpenProject
        // recognises it; otherwise the raw, undecoded value is used.
        var angleBracketParameter = GetAngleBracketQueryParam(query, _OPEN_PROJECT_COMMAND_PARAMETER);
        if (angleBracketParameter != null)
        {
            return $"{_ANGLE_BRACKET_START}{angleBracketParameter}{_ANGLE_BRACKET_END}";
        }

        return GetRawQueryParam(query, _OPEN_PROJECT_COMMAND_PARAMETER);
    }

    private string GetAngleBracketQueryParam(string query, string paramName)
    {
        // Scans for "file=<" ignoring case and takes the text up to the next '>'. Example:
        // "a=1&file=<C:\x&y.prj>" yields "C:\x&y.prj", keeping the '&' that a split on '&' would
        // cut.
        var prefix = $"{paramName}={_ANGLE_BRACKET_START}";
        string parameter = null;
        var currentPosition = 0;

        while (currentPosition < query.Length)
        {
            var parameterIndex = query.IndexOf(prefix, currentPosition, StringComparison.InvariantCultureIgnoreCase);
            if (parameterIndex < 0)
            {
                return parameter;
            }

            // A match that is neither at the start nor after '&' ends another key, such as
            // "myfile=<", so the scan moves past it.
            if (parameterIndex > 0 && query[parameterIndex - 1] != '&')
            {
                currentPosition = parameterIndex + prefix.Length;
                continue;
            }

            var valueStartIndex = parameterIndex + prefix.Length;
            // The value ends at the first '>', so it cannot contain '>'; an unclosed bracket makes
            // the whole lookup return null.
            var valueEndIndex = query.IndexOf(_ANGLE_BRACKET_END, valueStartIndex);
            if (valueEndIndex < 0)
            {
                return null;
            }

            // A second bracketed occurrence returns null rather than choosing one of them.
            if (parameter != null)
            {
                _Logger.LogError("There is more than one parameter defined {query}", query);
                return null;
            }

            parameter = query[valueStartIndex..valueEndIndex];
            currentPosition = valueEndIndex + 1;
        }

        return parameter;
    }

    private string GetRawQueryParam(string query, string paramName)
    {
        string parameter = null;
        // Example: "file=a.prj&x=1" yields "a.prj". Keys are matched ignoring case, the value
        // after the first '=' stays undecoded, parts with no key are skipped, and a repeated key
        // returns null.
        foreach (var queryPart in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var separatorIndex = queryPart.IndexOf('=');
            if (separatorIndex <= 0 ||
                !queryPart[..separatorIndex].Equals(paramName, StringComparison.InvariantCultureIgnoreCase))
            {
                continue;
            }

            if (parameter != null)
            {
                _Logger.LogError("There is more than one parameter defined {query}", query);
                return null;
            }

            parameter = queryPart[(separatorIndex + 1)..];
        }

        return parameter;
    }

    /// <summary>
    /// Anchored on both ends: scheme, a lowercase command of letters, digits, '_' or '-', an
    /// optional slash, then optional key=value pairs. A value is either plain text without '&amp;',
    /// '?', '=', whitespace or angle brackets, or a bracketed text with no inner brackets, so
    /// "file=&lt;C:\My Files\a.prj&gt;" matches.
    /// </summary>
    [GeneratedRegex(@"^(?<protocol>zqs:\/\/)(?<command>[a-z0-9_-]+)\/?(?:\?(?:&?(?<parameter>[^&?=\s]+)=(?<name>[^&?=\s<>]+|<[^<>]*>))+)?$")]
    private static partial Regex UriRegex();
}
