/*
 * Shows, hides and tracks Windows toast notifications for one service instance, and turns clicks
 * on them into events. The constructor registers an application id, a COM activator key and a
 * tagged Start menu shortcut before it creates the notifier. AddNotification builds toast XML from
 * the manager's template and passes it to AddNotificationInt, which shows the toast and records it
 * in _Notifications. Clicks arrive either through a toast's own Activated event or through
 * NotificationActivated after a protocol launch, and both reach OnNotificationActivated, which
 * raises Activated or ActionActivated and may show the toast again silently. Dispose hides all
 * toasts and drops the notifier, and after that the public calls only log and return.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Security;
using System.Timers;
using System.Xml.Linq;
using Windows.Data.Xml.Dom;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.SystemNotifications;

/// <summary>
/// Exported through MEF under both contracts, so the one type serves both the notification API and
/// the NotificationActivated entry point; the platform attribute limits it to Windows 10 build
/// 14393 or later.
/// </summary>
[SupportedOSPlatform("windows10.0.14393.0")]
[Export(typeof(ISystemNotificationServiceContract))]
[Export(typeof(ISystemNotificationServiceExContract))]
sealed class SystemNotificationService : ISystemNotificationServiceContract, ISystemNotificationServiceExContract
{
    #region Constant

    /// <summary>
    /// Action id written into the launch URI for clicks on the toast body; OnNotificationActivated
    /// compares against it case-insensitively to tell body clicks from button clicks, so a button
    /// whose Id equals it would be reported as a body click.
    /// </summary>
    private const string _BODY_ACTION_ID = @"D64C1DF1-1DDB-4686-83B9-0E830108F198";
    /// <summary>
    /// Used for the notifier, the AppUserModelId registry key, the shortcut property and every
    /// history removal, so all of these refer to the same id.
    /// </summary>
    const string _APPLICATION_ID = "ZENLELIO.QualitySuite";

    #endregion

    #region Fields

    /// <summary>
    /// Random per instance and embedded in every launch URI; NotificationActivated ignores
    /// activations that carry any other instance id.
    /// </summary>
    private readonly string _InstanceId = Guid.NewGuid().ToString();
    private readonly IEnvironmentServiceContract _EnvironmentService = null;
    private readonly IApplicationServiceContract _ApplicationService = null;
    private readonly ISettingsServiceContract _SettingsService = null;
    private readonly IRegistryServiceContract _RegistryService = null;
    private readonly IFileServiceContract _FileService = null;
    private readonly IPersistFileAndShellLinkFactoryServiceContract _PersistFileAndShellLinkFactoryService = null;
    private readonly IToastNotificationManagerServiceContract _ToastNotificationManagerService = null;
    private readonly ILogger<SystemNotificationService> _Logger = null;
    /// <summary>
    /// Toasts currently shown by this instance, each with this service's Activated, Dismissed and
    /// Failed handlers attached until it is removed; lookups by Id ignore case.
    /// </summary>
    private readonly ThreadSafeObservableCollection<IToastNotification> _Notifications = new();
    /// <summary>
    /// Set only by RegisterApplication and cleared by UnregisterApplication; the private add and
    /// remove paths and NotificationActivated treat null as the disposed state.
    /// </summary>
    private IToastNotifier _ToastNotifier = null;
    private bool _IsDisposed = false;

    #endregion

    #region Events

    /// <summary>
    /// Handlers set an out flag; with several subscribers the last handler's value is the one
    /// OnNotificationActivated sees.
    /// </summary>
    public event ISystemNotificationServiceContract.SystemNotificationActivatedDelegate Activated;
    public event ISystemNotificationServiceContract.SystemNotificationActionActivatedDelegate ActionActivated;
    public event ISystemNotificationServiceContract.SystemToastNotificationDismissedDelegate Dismissed;

    #endregion

    #region Constructor

    [ImportingConstructor]
    public SystemNotificationService([Import] IEnvironmentServiceContract environmentService, [Import] IApplicationServiceContract applicationService, [Import] ISettingsServiceContract settingsService, [Import] IRegistryServiceContract registryService, [Import] IFileServiceContract fileService, [Import] IPersistFileAndShellLinkFactoryServiceContract persistFileAndShellLinkFactoryService, 
        [Import] IToastNotificationManagerServiceContract toastNotificationManagerService, [Import] ILoggerFactory loggerFactory)
    {
        _EnvironmentService = environmentService;
        _ApplicationService = applicationService;
        _SettingsService = settingsService;
        _RegistryService = registryService;
        _FileService = fileService;
        _PersistFileAndShellLinkFactoryService = persistFileAndShellLinkFactoryService;
        _ToastNotificationManagerService = toastNotificationManagerService;
        _Logger = new Logger<SystemNotificationService>(loggerFactory);

        // If registration throws, the service disposes itself at once, so the instance still
        // exists but every public call only logs and returns.
        try
        {
            // Must come before any notifier creation
            RegisterApplication();
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Could not register system notifications");
            Dispose();
        }

        _Logger.LogTrace("Service is started");
    }
    
    #endregion

    #region ISystemNotificationServiceContract

    public void Dispose()
    {
        if (_IsDisposed)
        {
            _Logger.LogTrace("SystemNotificationService is disposed already.");
            return;
        }

        // Clear runs before UnregisterApplication because it needs _ToastNotifier to hide each
        // tracked toast.
        Clear();
        UnregisterApplication();
        _IsDisposed = true;
    }

    public void AddNotification(string id, string group, NotificationType type, ILocalizationData caption,
        ILocalizationData instruction, bool isSilent, params ISystemNotificationServiceContract.SystemNotificationActionData[] actions)
    {
        if (_IsDisposed)
        {
            _Logger.LogTrace("SystemNotificationService is disposed. Cannot add notification.");
            return;
        }

        // Only the caption is required; a null instruction leaves the second text element empty.
        ArgumentNullException.ThrowIfNull(caption);

        CultureInfo cultureInfo = GetSystemOrSuiteCulture();
        // The template is expected to hold at least two text elements and one image element, which
        // are read by index below.
        XmlDocument doc = _ToastNotificationManagerService.GetTemplateContent();
        doc.DocumentElement!.SetAttribute("duration", "short");
        doc.DocumentElement!.SetAttribute("activationType", "protocol");
        doc.DocumentElement!.SetAttribute("launch", $"zqs://notification-action?instance={_InstanceId}&notification={id}&action={_BODY_ACTION_ID}");
        XmlNodeList textNodes = doc.GetElementsByTagName("text");
        textNodes[0].AppendChild(doc.CreateTextNode(caption.GetLocalizedAndFormatted(cultureInfo)));
        if (instruction != null)
        {
            textNodes[1].AppendChild(doc.CreateTextNode(instruction.GetLocalizedAndFormatted(cultureInfo)));
        }
        XmlElement imageElement = (XmlElement)doc.GetElementsByTagName("image")[0]!;
        imageElement.SetAttribute("src", NotificationTypeToImageUriStr(type));
        imageElement.SetAttribute("alt", NotificationTypeToLocalizationData(type).GetLocalizedAndFormatted(cultureInfo));
        // Each action becomes a button whose arguments attribute is the action Id, which is the
        // actionId later reported for that button.
        if (actions.Length > 0)
        {
            XmlElement actionsElement = doc.CreateElement("actions");
            foreach (ISystemNotificationServiceContract.SystemNotificationActionData action in actions)
            {
                XmlElement actionElement = doc.CreateElement("action");
                actionElement.SetAttribute("content", action.Caption.GetLocalizedAndFormatted(cultureInfo));
                actionElement.SetAttribute("arguments", action.Id);
                actionElement.SetAttribute("activationType", "foreground");
                actionsElement.AppendChild(actionElement);
            }
            doc.DocumentElement.AppendChild(actionsElement);
        }
        // The audio element is always silent, whatever isSilent says; isSilent is only passed on
        // to CreateToastNotification.
        XmlElement audioElement = doc.CreateElement("audio");
        audioElement.SetAttribute("silent", "true");
        doc.DocumentElement.AppendChild(audioElement);

        AddNotificationInt(id, group, isSilent, doc);
    }

    public void RemoveNotification(string id)
    {
        if (_IsDisposed)
        {
            _Logger.LogTrace("SystemNotificationService is disposed. Cannot remove notification.");
            return;
        }

        RemoveNotificationInt(id, out _);
    }

    public void RemoveNotificationGroup(string group)
    {
        if (_IsDisposed)
        {
            _Logger.LogTrace("SystemNotificationService is disposed. Cannot remove notification group.");
            return;
        }

        // Group matching ignores case. Each match goes through the public RemoveNotification,
        // which removes every toast with that id.
        IEnumerable<string> ids = _Notifications.Where(notification => string.Equals(notification.Group, group, StringComparison.InvariantCultureIgnoreCase))
            .Select(notification => notification.Id);

        foreach (string id in ids)
        {
            RemoveNotification(id);
        }
    }

    #endregion

    #region ISystemNotificationServiceExContract

    /// <summary>
    /// Checks run in order: disposed flag, instance id, notifier presence, and then a lookup of the
    /// notification id; each failure logs and returns without raising an event.
    /// </summary>
    public void NotificationActivated(string instanceId, string id, string actionId)
    {
        if (_IsDisposed)
        {
            _Logger.LogTrace("SystemNotificationService is disposed. Cannot activate notification.");
            return;
        }

        if (!string.Equals(instanceId, _InstanceId, StringComparison.InvariantCultureIgnoreCase))
        {
            _Logger.LogError("NotificationActivated ignored because instanceId does not match : CurrentInstance={currentInstanceId}, ReceivedInstance={receivedInstanceId}", _InstanceId, instanceId);
            return;
        }

        if (_ToastNotifier == null)
        {
            _Logger.LogError("NotificationActivated called when service is already disposed. NotificationId={id}, ActionId={actionId}", id, actionId);
            return;
        }

        // The first tracked toast whose Id matches, ignoring case, is the one activated.
        IToastNotification notification = _Notifications.FirstOrDefault(notification => string.Equals(notification.Id, id, StringComparison.InvariantCultureIgnoreCase));
        if (notification == null)
        {
            _Logger.LogError("NotificationActivated called for unknown notification. NotificationId={id}, ActionId={actionId}", id, actionId);
            return;
        }

        _Logger.LogTrace("NotificationActivated called for NotificationId={id}, ActionId={actionId}", id, actionId);
        OnNotificationActivated(notification, actionId);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Uses the OS UI culture only when its two-letter language name matches the string form of one
    /// of the available cultures. For example, an OS culture of de-DE gives "de", which is kept
    /// only if the list holds "de" in any case; otherwise the configured suite culture is used.
    /// </summary>
    private CultureInfo GetSystemOrSuiteCulture()
    {
        CultureInfo cultureInfo = _EnvironmentService.GetDefaultUICulture();
        if (!_SettingsService.AvailableCultures.Select(x => x.ToString()).ToArray().Contains(cultureInfo.TwoLetterISOLanguageName, StringComparer.InvariantCultureIgnoreCase))
        {
            return _SettingsService.CultureInfo;
        }
        return cultureInfo;
    }

    private void AddNotificationInt(string id, string group, bool isSilent, XmlDocument content)
    {
        // The id must be non-blank, while group may be null: it becomes empty for creation but is
        // passed unchanged to Remove.
        ArgumentException.ThrowIfNullOrWhiteSpace(id);
        ArgumentNullException.ThrowIfNull(content);

        if (_ToastNotifier == null)
        {
            _Logger.LogWarning("Try to add system notification when service is already disposed");
            return;
        }

        IToastNotification toastNotification = _ToastNotificationManagerService.CreateToastNotification(id, group ?? string.Empty, isSilent, content.GetXml());
        toastNotification.Activated += OnNotificationActivated;
        toastNotification.Dismissed += OnToastNotificationDismissed;
        toastNotification.Failed += OnNotificationFailed;

        // Clears any history entry the system holds for the same id, group and application id
        // before the new toast is recorded and shown.
        _ToastNotificationManagerService.Remove(id, group, _APPLICATION_ID);
        _Notifications.Add(toastNotification);
        _ToastNotifier.Show(toastNotification);
    }

    /// <summary>
    /// Removes every tracked toast with the id. Handlers are detached before Hide, so any dismissal
    /// that hiding raises is not forwarded to Dismissed. Returns the first match's group and its
    /// XML reparsed, so the caller can show the same content again. Returns null with a null group
    /// when the service is disposed or the id is unknown.
    /// </summary>
    private XmlDocument RemoveNotificationInt(string id, out string group)
    {
        if (_ToastNotifier == null)
        {
            _Logger.LogWarning("Try to remove system notification when service is already disposed");
            group = null;
            return null;
        }

        List<IToastNotification> toastNotifications = _Notifications.Where(notification => string.Equals(notification.Id, id, StringComparison.InvariantCultureIgnoreCase)).ToList();
        if (toastNotifications.Count == 0)
        {
            _Logger.LogError("Try to remove not existing system notification : {id}", id);
            group = null;
            return null;
        }

        foreach (IToastNotification toastNotification in toastNotifications)
        {
            toastNotification.Activated -= OnNotificationActivated;
            toastNotification.Dismissed -= OnToastNotificationDismissed;
            toastNotification.Failed -= OnNotificationFailed;
            _ToastNotifier.Hide(toastNotification);
            _ToastNotificationManagerService.Remove(toastNotification.Id, toastNotification.Group, _APPLICATION_ID);
            _Notifications.Remove(toastNotification);
            toastNotification.Dispose();
        }

        // All matches are already disposed here; only their Group and XmlContent values are read.
        group = toastNotifications[0].Group;
        var xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(toastNotifications[0].XmlContent);

        return xmlDocument;
    }

    private void Clear()
    {
        // A snapshot is taken and the collection emptied first, so lookups made during teardown
        // find nothing.
        IToastNotification[] toastNotifications = _Notifications.ToArray();
        _Notifications.Clear();

        foreach (IToastNotification toastNotification in toastNotifications)
        {
            toastNotification.Activated -= OnNotificationActivated;
            toastNotification.Dismissed -= OnToastNotificationDismissed;
            toastNotification.Failed -= OnNotificationFailed;
            _ToastNotifier.Hide(toastNotification);
            _ToastNotificationManagerService.Remove(toastNotification.Id, toastNotification.Group, _APPLICATION_ID);
            toastNotification.Dispose();
        }
    }

    private string NotificationTypeToImageUriStr(NotificationType type)
    {
        // An unknown type throws here, before any path work is done.
        string relativePathToImage = type switch
        {
            NotificationType.Information => Path.Combine(@"Resources\SystemNotificationIcons", "EwiColoredLightInfo.png"),
            NotificationType.Warning => Path.Combine(@"Resources\SystemNotificationIcons", "EwiColoredLightWarningTriangle.png"),
            NotificationType.Error => Path.Combine(@"Resources\SystemNotificationIcons", "EwiColoredLightErrorTriangle.png"),
            NotificationType.Success => Path.Combine(@"Resources\SystemNotificationIcons", "EwiColoredLightCheck.png"),
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
        string binaryLocation = Path.GetDirectoryName(_ApplicationService.PathToExecutable);
        string imageUri = Path.Combine(binaryLocation, relativePathToImage);
        imageUri = @"file:///" + imageUri.Replace('\\', '/');

        return imageUri;
    }

    /// <summary>
    /// Supplies the image's alt text, with the same mapping from type as the icon path and the same
    /// exception for unknown types.
    /// </summary>
    private static ILocalizationData NotificationTypeToLocalizationData(NotificationType type)
    {
        return type switch
        {
            NotificationType.Information => new ResourcesLocalizationData(LocalizationKey.IDS_NOTIFICATION_TYPE_INFORMATION),
            NotificationType.Warning => new ResourcesLocalizationData(LocalizationKey.IDS_NOTIFICATION_TYPE_WARNING),
            NotificationType.Error => new ResourcesLocalizationData(LocalizationKey.IDS_NOTIFICATION_TYPE_ERROR),
            NotificationType.Success => new ResourcesLocalizationData(LocalizationKey.IDS_NOTIFICATION_TYPE_SUCCESS),
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }

    private void OnNotificationActivated(IToastNotification notification, string actionId)
    {
        // A blank actionId is dropped silently, so a body click still needs the body action id in
        // the launch arguments.
        if (notification == null || string.IsNullOrWhiteSpace(actionId))
        {
            return;
        }

        string notificationId = notification.Id;
        // Stays true when no handler is subscribed, so by default a clicked toast is shown again.
        bool preserve = true;
        if (string.Equals(actionId, _BODY_ACTION_ID, StringComparison.InvariantCultureIgnoreCase))
        {
            _Logger.LogTrace("System notification {id} body activated (clicked)", notificationId);
            Activated?.Invoke(notificationId, out preserve);
        }
        else
        {
            _Logger.LogTrace("System notification {id} action (button) {actionId} activated (clicked)", notificationId, actionId);
            ActionActivated?.Invoke(notificationId, actionId, out preserve);
        }

        if (preserve)
        {
            // After 500 ms on a timer thread, the toast is removed and added again silently, with
            // its original XML and group. If it was removed in the meantime, doc is null and
            // nothing is re-added. The timer fires once and disposes itself inside its handler.
            var preservingTimer = new System.Timers.Timer(500d) { AutoReset = false };
            preservingTimer.Elapsed += (_, _) =>
            {
                XmlDocument doc = RemoveNotificationInt(notificationId, out string group);
                if (doc != null)
                {
                    AddNotificationInt(notificationId, group, true, doc);
                }

                preservingTimer.Dispose();
            };

            preservingTimer.Start();
        }
    }

    /// <summary>
    /// Only forwards the event; the dismissed toast stays tracked in _Notifications until it is
    /// removed or cleared.
    /// </summary>
    private void OnToastNotificationDismissed(IToastNotification notification, ISystemNotificationServiceContract.NotificationDismissalReason reason)
    {
        if (Dismissed != null && notification != null)
        {
            string id = notification.Id;
            _Logger.LogDebug("System toast notification {id} dismissed with {reason}", id, reason);
            Dismissed(id, reason);
        }
    }

    /// <summary>
    /// Only logs; the failed toast stays tracked and no event is raised.
    /// </summary>
    private void OnNotificationFailed(IToastNotification notification, Exception exception)
    {
        if (notification != null && exception != null)
        {
            _Logger.LogError(exception, "System notification {id} failed", notification.Id);
        }
    }

    /// <summary>
    /// Does nothing once a notifier exists. Otherwise it clears the history, writes the registry
    /// keys, tags the shortcut, and only then creates the notifier, which matches the ordering
    /// required in the constructor.
    /// </summary>
    private void RegisterApplication()
    {
        if (_ToastNotifier == null)
        {
            _ToastNotificationManagerService.Clear(_APPLICATION_ID);
            string exePath = _ApplicationService.PathToExecutable;
            RegisterApplicationIdAndComServer(exePath, _APPLICATION_ID);

            SetApplicationIdOnShortcut(exePath, _APPLICATION_ID);
            _ToastNotifier = _ToastNotificationManagerService.CreateToastNotifier(_APPLICATION_ID);
        }
    }
    
    /// <summary>
    /// The notifier is dropped first, so later calls take their disposed branches, and then the
    /// application's notification history is cleared.
    /// </summary>
    private void UnregisterApplication()
    {
        _ToastNotifier = null;
        _ToastNotificationManagerService.Clear(_APPLICATION_ID);
    }

    /// <summary>
    /// Registers the executable as a per-user local COM server under a fixed CLSID and points the
    /// application id's CustomActivator at that CLSID; everything is written under the current
    /// user's hive.
    /// </summary>
    private void RegisterApplicationIdAndComServer(string exePath, string applicationId)
    {
        const string clsidGuid = "{CE2EB6E2-42C2-4A92-BE9B-8507A1DA4FE5}";

        using (IRegistryKey clsid = _RegistryService.CurrentUser.CreateSubKey(@"Software\Classes\CLSID\" + clsidGuid))
        using (IRegistryKey localServer = clsid.CreateSubKey("LocalServer32"))
        {
            // A null value name writes the key's default value, which holds the server executable
            // path.
            localServer.SetValue(null, exePath);

            using (IRegistryKey activator = _RegistryService.CurrentUser.CreateSubKey(@"Software\Classes\AppUserModelId\" + applicationId + @"\CustomActivator"))
            {
                activator.SetValue("CLSID", clsidGuid);
            }
        }
    }

    /// <summary>
    /// Works in three steps: tag the per-user shortcut if it exists, otherwise copy the
    /// machine-wide one into the user's Programs folder and tag the copy, otherwise create a new
    /// per-user shortcut. The machine-wide file itself is never modified.
    /// </summary>
    private void SetApplicationIdOnShortcut(string exePath, string aumid)
    {
        // 1) Prefer the user shortcut (no elevation needed)
        string userShortcut = Path.Combine(_EnvironmentService.GetFolderPath(Environment.SpecialFolder.Programs), @"ZENLELIO Quality Suite.lnk");
        if (_FileService.Exists(userShortcut))
        {
            SetAumidOnShortcut(userShortcut, aumid, exePath);
            return;
        }

        // 2) Fall back to a machine-wide shortcut
        string commonShortcut = Path.Combine(_EnvironmentService.GetFolderPath(Environment.SpecialFolder.CommonPrograms), @"ZENLELIO Quality Suite.lnk");
        if (_FileService.Exists(commonShortcut))
        {
            // Copy to user’s Programs folder and tag that instead.
            _FileService.Copy(commonShortcut, userShortcut, true);
            // Resets attributes on the copy, such as read-only, so that SetAumidOnShortcut can
            // save over it.
            _FileService.SetAttributes(userShortcut, FileAttributes.Normal);
            SetAumidOnShortcut(userShortcut, aumid, exePath);
            return;
        }

        // 3) Create a new per-user shortcut
        CreateShortcut(userShortcut, exePath);
        SetAumidOnShortcut(userShortcut, aumid, exePath);
    }

    /// <summary>
    /// The new shortcut targets the executable, uses its folder as working directory and its first
    /// icon, and Explorer is refreshed after saving.
    /// </summary>
    private void CreateShortcut(string lnkPath, string exePath)
    {
        IPersistFileAndShellLink link = _PersistFileAndShellLinkFactoryService.Create();
        link.SetPath(exePath);
        link.SetWorkingDirectory(Path.GetDirectoryName(exePath));
        link.SetIconLocation(exePath, 0);
        link.Save(lnkPath, true);
        _PersistFileAndShellLinkFactoryService.ExplorerRefresh();
    }

    /// <summary>
    /// Opens an existing shortcut for writing and overwrites its target, working directory and icon
    /// each time, so a copied shortcut ends up pointing at the current executable before the
    /// application id property is committed.
    /// </summary>
    private void SetAumidOnShortcut(string lnkPath, string aumid, string exePath)
    {
        // Load for write (STGM_READWRITE = 0x00000002)
        IPersistFileAndShellLink link = _PersistFileAndShellLinkFactoryService.Create();
        link.Load(lnkPath, 0x00000002);

        // Also set the target/working dir
        link.SetPath(exePath);
        link.SetWorkingDirectory(Path.GetDirectoryName(exePath));
        link.SetIconLocation(exePath, 0);

        // PKEY_AppUserModel_ID = {9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3}, 5
        link.SetPropValue(new Guid("{9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3}"), 5, aumid);
        link.CommitProp();

        // Leave it writable in case we commit again later
        try { _FileService.SetAttributes(lnkPath, FileAttributes.Normal); } catch { }

        // Write back
        link.Save(lnkPath, true);
    }

    #endregion
}
