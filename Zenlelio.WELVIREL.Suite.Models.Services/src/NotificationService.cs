/*
 * Keeps two in-memory lists of notifications: short-lived toast items and notification center
 * items, the latter newest first. The public Add, Remove and Hide methods change these lists,
 * raise the matching events and mirror system items to the operating-system notification service.
 * Center items that carry a persistence rule are written as encrypted JSON files, one per Id. A
 * PropertyChanged handler re-saves them after each change and removes them once the rule stops
 * accepting them. Initialize must be called once to load the saved items back from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel.Composition;

using Newtonsoft.Json;
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Services.NotificationPersistentRules;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    /// <summary>
    /// Exported under both contracts, so importers of either interface can get this implementation.
    /// </summary>
    [Export(typeof(INotificationServiceExContract))]
    [Export(typeof(INotificationServiceContract))]
    internal class NotificationService : INotificationServiceExContract, INotificationServiceContract
    {
        #region types

        /// <summary>
        /// Toast item with no persistence; it lives only in the toast list and is never written to
        /// disk.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private sealed class Notification : BaseNotification, INotification
        {
            /// <summary>
            /// Default true; AddNotificationInt always sets it from the caller's flag, so the
            /// default matters only for instances built elsewhere.
            /// </summary>
            public bool RemoveAutomatically
            {
                get
                {
                    return _RemoveAutomatically;
                }
                set
                {
                    SetProperty(ref _RemoveAutomatically, value);
                }
            }
            private bool _RemoveAutomatically = true;
        }

        /// <summary>
        /// Center item; unlike toasts it holds the state that is serialized to disk, plus flags
        /// that trigger a save through SetProperty.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private class ExtendedNotification : BaseNotification, IExtendedNotification
        {
            public NotificationContext Context { get; init; }

            /// <summary>
            /// Set to UTC at construction; on restore the value read from the file replaces it,
            /// which keeps the newest-first sort stable across restarts.
            /// </summary>
            public DateTime Timestamp { get; init; } = DateTime.UtcNow;

            public NotificationReason Reason { get; init; }

            public NotificationPersistenceRule? PersistenceRule { get; init; }

            /// <summary>
            /// Mutable list kept for construction and deserialization; consumers see it only
            /// through the read-only explicit interface member below.
            /// </summary>
            public List<NotificationAction> NotificationActions { get; init; } = [];

            public bool IsHidden
            {
                get => _IsHidden;
                set => SetProperty(ref _IsHidden, value);
            }

            public bool IsRead
            {
                get => _IsRead;
                set => SetProperty(ref _IsRead, value);
            }

            public bool IsPinned
            {
                get => _IsPinned;
                set => SetProperty(ref _IsPinned, value);
            }

            IReadOnlyList<NotificationAction> IExtendedNotification.NotificationActions => NotificationActions;

            private bool _IsRead;
            private bool _IsPinned;
            private bool _IsHidden;
        }

        /// <summary>
        /// Shared base for both kinds; Caption, Instruction and IsSystem go through SetProperty, so
        /// changes to them reach the center handler as well.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private abstract class BaseNotification : NotifyPropertyChanged, IBaseNotification
        {
            public NotificationType Type { get; set; }
            /// <summary>
            /// A fresh Guid per instance; AddNotificationInt replaces it when a toast has to share
            /// the Id of an extended item.
            /// </summary>
            public Guid Id { get; set; } = Guid.NewGuid();
            public Base.ISerializableLocalizationData? Caption
            {
                get => _Caption;
                set => SetProperty(ref _Caption, value);
            }
            public Base.ISerializableLocalizationData? Instruction
            {
                get => _Instruction;
                set => SetProperty(ref _Instruction, value);
            }
            public bool IsSystem
            {
                get => _IsSystem;
                set => SetProperty(ref _IsSystem, value);
            }

            private Base.ISerializableLocalizationData? _Caption;
            private Base.ISerializableLocalizationData? _Instruction;
            private bool _IsSystem = false;
        }

        #endregion

        #region events

        /// <summary>
        /// The toast events take only toast items; the center events fire for center items,
        /// including items that are hidden but not removed.
        /// </summary>
        public event Action<INotification> NotificationToastItemAdded;
        public event Action<INotification> NotificationToastItemRemoved;
        public event Action<IExtendedNotification> NotificationCenterItemAdded;
        public event Action<IExtendedNotification> NotificationCenterItemRemoved;
        public event Action<IExtendedNotification> NotificationCenterItemHighlighted;

        #endregion

        #region construction

        [ImportingConstructor]
        public NotificationService([Import] ILoggerFactory loggerFactory, [Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] IDirectoryServiceContract directoryService,
            [Import] IFileServiceContract fileService, [Import] IEnvironmentServiceContract environmentService, [Import] IDataEncryptionServiceContract dataEncryptionService,
            [Import] INotificationPersistenceRuleFactoryServiceContract notificationPersistenceRuleFactoryService, [Import] IApplicationServiceContract applicationService, [Import] ITelemetryLoggerFactory telemetryLoggerFactory)
        {
            _Logger = new Logger<NotificationService>(loggerFactory);
            _TelemetryLogger = new TelemetryLogger<NotificationService>(telemetryLoggerFactory);
            _SimpleComponentModelService = simpleComponentModelService;
            _DirectoryService = directoryService;
            _FileService = fileService;
            _EnvironmentService = environmentService;
            _DataEncryptionService = dataEncryptionService;
            _ApplicationService = applicationService;

            // Falls back to a no-op implementation when the component model yields null, so later
            // calls on this field never need a null check.
            _SystemNotificationService = _SimpleComponentModelService.GetExportedValue<ISystemNotificationServiceContract>() ?? new DummySystemNotificationServiceContract();
            _SystemNotificationService.Activated += OnSystemNotificationActivated;
            _SystemNotificationService.ActionActivated += OnSystemNotificationActionActivated;
            _SystemNotificationService.Dismissed += OnSystemNotificationDismissed;

            // TypeNameHandling.Objects writes the concrete type into the JSON, so restoring can
            // rebuild ExtendedNotification and its persistence rule subtype. Nulls are skipped, so
            // a restored item keeps its default for any missing property.
            _Serializer = new JsonSerializer
            {
                Formatting = Formatting.Indented,
                TypeNameHandling = TypeNameHandling.Objects,
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            };

            _Logger.LogTrace("Service is started");
        }

        #endregion

        #region methods

        /// <summary>
        /// Toast-only path; with forceAddingSystemNotification true a system item is also shown
        /// when the data is marked IsSystem.
        /// </summary>
        public Guid AddNotification(NotificationData notificationData, bool removeAutomatically = true)
        {
            _Logger.LogTrace($"Create toast notification");

            return AddNotificationInt(notificationData, removeAutomatically, id: null, forceAddingSystemNotification: true);
        }

        /// <summary>
        /// Creates the center item first and then, if the flag is given, a toast with the same Id.
        /// Passing false for forceAddingSystemNotification keeps the system notification from being
        /// shown a second time, since the center path already handled it. Null means no toast; the
        /// result is the center Id either way.
        /// </summary>
        public Guid AddNotification(ExtendedNotificationData notificationData, bool? removeNotificationToastItemAutomatically = null)
        {
            _Logger.LogTrace($"Create extended notification");

            var notificationId = AddExtendedNotificationInt(notificationData);

            if (removeNotificationToastItemAutomatically != null)
            {
                return AddNotificationInt(notificationData, (bool)removeNotificationToastItemAutomatically 
                    , notificationId, forceAddingSystemNotification: false);
            }

            return notificationId;
        }

        /// <summary>
        /// Restores saved items once; a second call only logs a warning. Items added before this
        /// call are kept, and the restore sort then merges them with the loaded ones.
        /// </summary>
        public void Initialize()
        {
            if (IsInitialized)
            {
                _Logger.LogWarning($"Another initialization is not allowed");
                return;
            }

            RestoreAllPersistentNotificationCenterItems();

            _Logger.LogInformation($"Initialization done");

            IsInitialized = true;
        }

        /// <summary>
        /// Iterates a ToList snapshot, because RemoveNotificationCenterItem changes the list while
        /// the loop runs.
        /// </summary>
        public void RefreshPersistenceRules()
        {
            _NotificationCenterItems.ToList().ForEach((item) =>
            {
                if (item.PersistenceRule != null &&
                    !item.PersistenceRule.ShouldPersist(item, _SimpleComponentModelService))
                {
                    RemoveNotificationCenterItem(item.Id);
                }
            });
        }

        /// <summary>
        /// Returns false when the Id is unknown; the removed event is raised only after the item
        /// has actually left the list.
        /// </summary>
        public bool RemoveNotificationToastItem(Guid id)
        {
            _Logger.LogDebug("Remove notification toast: {id}", id);

            var item = _NotificationToastItems.FirstOrDefault(n => n.Id == id);
            if (item == null || !_NotificationToastItems.Remove(item))
            {
                return false;
            }

            NotificationToastItemRemoved?.Invoke(item);

            return true;
        }

        /// <summary>
        /// The system notification is removed before the lookup, so this runs even for Ids that are
        /// not in the center. The caller then gets false and no event.
        /// </summary>
        public bool RemoveNotificationCenterItem(Guid id)
        {
            _Logger.LogDebug("Remove notification: {id}", id);

            _SystemNotificationService.RemoveNotification(id.ToString());

            IExtendedNotification? item = _NotificationCenterItems.FirstOrDefault(n => n.Id == id);
            if (item == null || !_NotificationCenterItems.Remove(item))
            {
                return false;
            }

            // Detached before the event and the file delete, so later property changes on the
            // removed item cannot save it again.
            item.PropertyChanged -= OnNotificationCenterItemPropertyChanged;

            _Logger.LogTrace($"Invoke event: Notification removed");
            NotificationCenterItemRemoved?.Invoke(item);

            DeletePersistentNotificationCenterItem(id);

            return true;
        }

        /// <summary>
        /// Returns true whenever the item exists, whether it was hidden or removed. Items with no
        /// rule or a perpetual rule are removed; all others are only hidden.
        /// </summary>
        public bool HideOrDeleteNotificationCenterItem(Guid id)
        {
            var notification = _NotificationCenterItems.FirstOrDefault(n => n.Id == id);
            if (notification == null)
            {
                return false;
            }

            var hideRes = HideExtendedNotification(notification);
            
            if (!hideRes)
            {
                RemoveNotificationCenterItem(id);
            }

            return true;
        }

        /// <summary>
        /// Clears the center in one batch: hideable items are hidden and the rest are removed.
        /// </summary>
        public void RemoveAllNotificationCenterItems(bool onlyUnread)
        {
            var unreadOrAll = onlyUnread ? "unread" : "all";

            _Logger.LogTrace("Delete notifications ({unreadOrAll})", unreadOrAll);

            // Items younger than five seconds are skipped. For example, one added three seconds
            // ago stays, so a notification that arrives during the call is not cleared along with
            // the others.
            var fiveSecondsAgo = DateTime.UtcNow.AddSeconds(-5);

            // With onlyUnread, items already hidden are skipped, since hiding also marks them
            // read.
            IEnumerable<IExtendedNotification> collection = onlyUnread
                ? _NotificationCenterItems.Where(notification => notification.IsRead == false)
                : _NotificationCenterItems;

            // ToArray fixes the batch before the loop removes entries from the list being
            // filtered.
            var result = collection.Where(notification => notification.Timestamp < fiveSecondsAgo).ToArray();
            foreach (var notification in result)
            {
                // The handler stays attached while hiding, so the IsHidden, IsRead and IsPinned
                // changes made by HideExtendedNotification are saved through the handler; it is
                // detached only from items that are removed.
                if (!HideExtendedNotification(notification))
                {
                    notification.PropertyChanged -= OnNotificationCenterItemPropertyChanged;
                    _NotificationCenterItems.Remove(notification);

                    _SystemNotificationService.RemoveNotification(notification.Id.ToString());
                    DeletePersistentNotificationCenterItem(notification.Id);
                }

                // Raised for every item in the batch, both hidden and removed.
                _Logger.LogTrace($"Invoke event: Notification removed");
                NotificationCenterItemRemoved?.Invoke(notification);

            }
        }

        #endregion

        #region private

        /// <summary>
        /// Builds the toast and adds it to the end of the toast list. A given id makes the toast
        /// share an existing center item's Id, so removing one by Id can also address the other.
        /// </summary>
        private Guid AddNotificationInt(BaseNotificationData notificationData, bool removeNotificationToastItemAutomatically, Guid? id = null, bool forceAddingSystemNotification = true)
        {
            var notification = new Notification
            {
                Type = notificationData.Type,
                Caption = notificationData.Caption!,
                Instruction = notificationData.Instruction,
                RemoveAutomatically = removeNotificationToastItemAutomatically,
                IsSystem = notificationData.IsSystem,
            };

            if (id.HasValue)
            {
                notification.Id = id.Value;
            }

            _NotificationToastItems.Add(notification);

            // The system item goes into the constant default group and is silent when the
            // application is not in the tray, because the last argument is the negated tray state.
            if (notification.IsSystem & forceAddingSystemNotification)
            {
                _SystemNotificationService.AddNotification(notification.Id.ToString(), _DEFAULT_SYSTEM_NOTIFICATION_GROUP, notification.Type, notification.Caption, notification.Instruction, !(_ApplicationService.GetIsInTray()));
            }

            _Logger.LogTrace($"Invoke event: Notification toast added");
            NotificationToastItemAdded?.Invoke(notification);

            return notification.Id;
        }

        private Guid AddExtendedNotificationInt(ExtendedNotificationData notificationData)
        {
            // Missing actions become an empty list, so later code can enumerate
            // NotificationActions without checking for null.
            var notification = new ExtendedNotification
            {
                Type = notificationData.Type,
                Caption = notificationData.Caption!,
                Instruction = notificationData.Instruction,
                Context = notificationData.Context,
                Reason = notificationData.Reason,
                NotificationActions = notificationData.NotificationActions?.ToList() ?? new List<NotificationAction>(),
                PersistenceRule = notificationData.PersistenceRule,
                IsSystem = notificationData.IsSystem,
            };

            return AddExtendedNotificationInt(notification, true);
        }

        /// <summary>
        /// Shared by new and restored items. callInitialPropertyChanged is true for new items and
        /// false for restored ones.
        /// </summary>
        private Guid AddExtendedNotificationInt(ExtendedNotification notification, bool callInitialPropertyChanged)
        {
            // Attached before the initial call, so from here on every later change is saved or
            // removed according to the rule.
            notification.PropertyChanged += OnNotificationCenterItemPropertyChanged;

            if (callInitialPropertyChanged)
            {
                // Runs before the Insert, so a rule that rejects the item cannot remove it here
                // (Contains is still false): the item is kept in memory without a file. An
                // accepting rule writes its first file at once.
                OnNotificationCenterItemPropertyChanged(notification, new PropertyChangedEventArgs(String.Empty));
            }

            // Index 0 keeps the list newest first, matching the order that restore produces.
            _NotificationCenterItems.Insert(0, notification);
            
            // Hidden items stay in the list for persistence but get no system notification and no
            // added event.
            if (notification.IsSystem && !notification.IsHidden)
            {
                // Restored items always pass false here, so their system notification is sent with
                // the silent flag set, whatever the tray state.
                var isInTray = _ApplicationService.GetIsInTray() & callInitialPropertyChanged;

                _SystemNotificationService.AddNotification(notification.Id.ToString(), notification.Context.ToString(), notification.Type, notification.Caption, notification.Instruction, !isInTray,
                    notification.NotificationActions.Select((action) => new ISystemNotificationServiceContract.SystemNotificationActionData(action.Instruction, action.Id.ToString())).ToArray()
                    );
            }

            if (!notification.IsHidden)
            {
                _Logger.LogTrace($"Invoke event: Notification added");

                NotificationCenterItemAdded?.Invoke(notification);
            }

            return notification.Id;
        }

        /// <summary>
        /// Writes the item as indented JSON, encrypts it and stores it in a file named by the Id,
        /// replacing an earlier save. All errors are logged and swallowed, so a failed save never
        /// reaches the code that changed the property.
        /// </summary>
        private void SavePersistentNotificationCenterItem(IExtendedNotification notification)
        {
            try
            {
                _Logger.LogDebug("Serialize persistent notification: {id}", notification.Id);

                // Invariant culture keeps numbers and dates in the same format on every machine,
                // so files stay readable after a culture change.
                var stringWriter = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
                using (var jsonWriter = new JsonTextWriter(stringWriter))
                {
                    jsonWriter.Formatting = _Serializer.Formatting;
                    _Serializer.Serialize(jsonWriter, notification);
                }

                // The directory is created on first save, so a fresh install needs no setup step.
                if (!NotificationsDirectoryExists)
                {
                    _DirectoryService.CreateDirectory(_EnvironmentService.SuiteAppUserNotificationsDirectory);
                }

                string fullPath = Path.Combine(_EnvironmentService.SuiteAppUserNotificationsDirectory, $"{notification.Id}");
                var dataBytes = _DataEncryptionService.Encrypt(stringWriter.ToString());
                _FileService.WriteAllBytes(fullPath, dataBytes);

            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Error during serialization attempt of persistent notification: {id}", notification.Id);
            }
        }

        /// <summary>
        /// Loads every file in the notifications directory; an absent or empty directory leaves the
        /// center as it is.
        /// </summary>
        private void RestoreAllPersistentNotificationCenterItems()
        {
            if (!_DirectoryService.Exists(_EnvironmentService.SuiteAppUserNotificationsDirectory))
            {
                return;
            }

            _Logger.LogTrace("Deserializing all persistent notifications...");

            var files = _DirectoryService.GetFiles(_EnvironmentService.SuiteAppUserNotificationsDirectory);
            if (files.Count == 0)
            {
                return;
            }

            foreach (var filePath in files)
            {
                var dataBytes = _FileService.ReadAllBytes(filePath);
                // The call returns null instead of throwing. A null
                // result means the file cannot be read, so it is deleted and reported to telemetry
                // rather than retried on every start.
                var decryptedData = _DataEncryptionService.Decrypt(dataBytes);

                if (decryptedData == null)
                {
                    _Logger.LogWarning("Decryption of '{notificationFile}' failed: no data", filePath);
                    _TelemetryLogger.LogError(TelemetryEventIds.DataEncryptionId, "Decryption of persistent notification from file: {file} failed", filePath);

                    _FileService.Delete(filePath);
                    continue;
                }

                try
                {
                    using (var reader = new JsonTextReader(new StringReader(decryptedData)))
                    {
                        var notification = _Serializer.Deserialize<ExtendedNotification>(reader);
                        if (notification == null)
                        {
                            // Deleted by file name, because no Id could be read from the content.
                            DeletePersistentNotificationCenterItem(Path.GetFileName(filePath));
                            continue;
                        }

                        // "!= true" also covers a null rule: for example, an item saved with a
                        // rule that is now missing gives null, which is not true, so its file is
                        // deleted.
                        if (notification.PersistenceRule?.ShouldPersist(notification, _SimpleComponentModelService) != true)
                        {
                            DeletePersistentNotificationCenterItem(notification.Id);
                            continue;
                        }

                        // Goes through the shared add path, which reattaches the PropertyChanged
                        // handler; no initial save runs, because the file already exists.
                        AddExtendedNotificationInt(notification!, false);
                    }
                }
                catch (Exception ex)
                {
                    _Logger.LogError(ex, "Error during deserialization attempt of persistent notification: {id}", Path.GetFileName(filePath));
                }
            }

            // Sort ascending by Timestamp, then Reverse, to get newest first, the same order that
            // Insert(0) keeps for new items.
            _NotificationCenterItems.Sort((x, y) => DateTime.Compare(x.Timestamp, y.Timestamp));
            _NotificationCenterItems.Reverse();
        }

        private void DeletePersistentNotificationCenterItem(Guid id)
        {
            DeletePersistentNotificationCenterItem(id.ToString());
        }

        /// <summary>
        /// Does nothing when the directory is missing; otherwise the file delete runs even when the
        /// named file is absent.
        /// </summary>
        private void DeletePersistentNotificationCenterItem(string name)
        {
            _Logger.LogDebug("Delete notification: {id}", name);

            if (NotificationsDirectoryExists)
            {
                string notificationPath = Path.Combine(NotificationsDirectory, name);
                _FileService.Delete(notificationPath);
            }
        }

        /// <summary>
        /// Decides persistence on every change: save the whole item again if the rule accepts it,
        /// or remove the item if the rule rejects it. Items without a rule are never stored.
        /// </summary>
        private void OnNotificationCenterItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is IExtendedNotification notification)
            {
                var rule = notification.PersistenceRule;
                if (rule == null)
                {
                    return;
                }

                if (rule.ShouldPersist(notification, _SimpleComponentModelService))
                {
                    SavePersistentNotificationCenterItem(notification);
                }
                else if (_NotificationCenterItems.Contains(notification))
                {
                    // The Contains check skips items not yet inserted and items already removed,
                    // so the initial call from the add path does not start a removal.
                    RemoveNotificationCenterItem(notification.Id);
                }
            }
        }

        /// <summary>
        /// preserveNotification tells the system service whether to keep its item: false only for
        /// Ids unknown to the center, such as toast-only items.
        /// </summary>
        private void OnSystemNotificationActivated(string notificationId, out bool preserveNotification)
        {
            var notification = _NotificationCenterItems.FirstOrDefault(notification => String.Equals(notification.Id.ToString(), notificationId, StringComparison.InvariantCultureIgnoreCase));

            if (notification == null)
            {
                preserveNotification = false;
                return;
            }

            preserveNotification = true;

            // The first action marked IsSystemDefault is chosen. If its command cannot execute,
            // nothing happens; without a command the item is highlighted instead.
            var defaultAction = notification.NotificationActions?.FirstOrDefault(action => action.IsSystemDefault);

            if (defaultAction?.Command != null)
            {
                if (defaultAction.Command.CanExecute(_SimpleComponentModelService))
                {
                    defaultAction.Command.Execute(_SimpleComponentModelService);
                }
            }
            else
            {
                NotificationCenterItemHighlighted?.Invoke(notification);
            }
        }

        /// <summary>
        /// Ids are compared case-insensitively as strings, because the system service reports them
        /// as text. Unknown Ids do nothing but still set preserveNotification.
        /// </summary>
        private void OnSystemNotificationActionActivated(string notificationId, string actionId, out bool preserveNotification)
        {
            var notification = _NotificationCenterItems.FirstOrDefault(n => String.Equals(n.Id.ToString(), notificationId, StringComparison.InvariantCultureIgnoreCase));
            var action = notification?.NotificationActions.FirstOrDefault(a => String.Equals(a.Id.ToString(), actionId, StringComparison.InvariantCultureIgnoreCase));

            if (action != null && action.Command.CanExecute(_SimpleComponentModelService))
            {
                action.Command.Execute(_SimpleComponentModelService);
            }

            // Kept only when the Id still belongs to a center item, even when no action matched.
            preserveNotification = notification != null;
        }

        /// <summary>
        /// Center items keep their system entry when dismissed; only system entries without a
        /// center item are removed.
        /// </summary>
        private void OnSystemNotificationDismissed(string notificationId, ISystemNotificationServiceContract.NotificationDismissalReason reason)
        {
            var notification = _NotificationCenterItems.FirstOrDefault(n => String.Equals(n.Id.ToString(), notificationId, StringComparison.InvariantCultureIgnoreCase));
            if (notification != null)
            {
                // Don't remove notification from center when dismissed.
                return;
            }

            _Logger.LogTrace("Notification dismissed: {id}, reason: {reason}", notificationId, reason);
            _SystemNotificationService.RemoveNotification(notificationId);
        }

        /// <summary>
        /// Returns false for items with no rule or a PerpetualNotificationPersistenceRule, leaving
        /// the caller to remove them. All other items stay in the list but are marked hidden, read
        /// and unpinned.
        /// </summary>
        private bool HideExtendedNotification(IExtendedNotification notification)
        {
            if (notification.PersistenceRule is null or PerpetualNotificationPersistenceRule)
            {
                return false;
            }

            // Hide ordinary notification
            notification.IsHidden = true;
            notification.IsRead = true;
            notification.IsPinned = false;

            // Raised although the item stays in the list, so views drop it while it remains
            // stored.
            NotificationCenterItemRemoved?.Invoke(notification);

            _SystemNotificationService.RemoveNotification(notification.Id.ToString());

            return true;
        }

        #endregion

        #region properties

        /// <summary>
        /// Exposes the backing lists directly; callers see later adds and removes without calling
        /// again.
        /// </summary>
        public IReadOnlyList<INotification> NotificationToastItems => _NotificationToastItems;

        public IReadOnlyList<IExtendedNotification> NotificationCenterItems => _NotificationCenterItems;

        public bool IsInitialized { get; private set; }

        private string NotificationsDirectory => _EnvironmentService.SuiteAppUserNotificationsDirectory;
        /// <summary>
        /// Checked on each access, so a directory deleted while the app runs is seen at the next
        /// save.
        /// </summary>
        private bool NotificationsDirectoryExists => _DirectoryService.Exists(_EnvironmentService.SuiteAppUserNotificationsDirectory);

        #endregion

        #region fields

        private readonly List<INotification> _NotificationToastItems = new();
        /// <summary>
        /// Ordered newest first; also holds hidden items, which keep their files until they are
        /// removed.
        /// </summary>
        private readonly List<IExtendedNotification> _NotificationCenterItems = new();

        /// <summary>
        /// Group for toast-only system notifications; center items use their Context text as the
        /// group instead.
        /// </summary>
        private const string _DEFAULT_SYSTEM_NOTIFICATION_GROUP = "zqs-default-system-notification-group";
        private readonly ILogger<NotificationService> _Logger;
        private readonly ITelemetryLogger<NotificationService> _TelemetryLogger;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly IDirectoryServiceContract _DirectoryService;
        private readonly IFileServiceContract _FileService;
        private readonly IEnvironmentServiceContract _EnvironmentService;
        private readonly IDataEncryptionServiceContract _DataEncryptionService;
        private readonly JsonSerializer _Serializer;
        private readonly ISystemNotificationServiceContract _SystemNotificationService;
        private readonly IApplicationServiceContract _ApplicationService;

        #endregion

        /// <summary>
        /// Fallback with no-op methods; it never raises its events, so the handlers attached in the
        /// constructor are never called.
        /// </summary>
        [ExcludeFromCodeCoverage(Justification = "Dummy implementation for cases when no system notification service is available.")]
        private sealed class DummySystemNotificationServiceContract : ISystemNotificationServiceContract
        {
            public event ISystemNotificationServiceContract.SystemNotificationActivatedDelegate? Activated;
            public event ISystemNotificationServiceContract.SystemNotificationActionActivatedDelegate? ActionActivated;
            public event ISystemNotificationServiceContract.SystemToastNotificationDismissedDelegate? Dismissed;

            public void Dispose()
            {
            }

            public void AddNotification(string id, string group, NotificationType type, Base.ILocalizationData caption, Base.ILocalizationData instruction, bool isSilent, params ISystemNotificationServiceContract.SystemNotificationActionData[] actions)
            {
            }
            public void RemoveNotification(string id)
            {
            }
            public void RemoveNotificationGroup(string group)
            {
            }
        }
    }
}
