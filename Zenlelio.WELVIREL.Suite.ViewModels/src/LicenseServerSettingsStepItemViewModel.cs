/*
 * Backs a settings page that edits two semicolon-separated license server lists held in the
 * settings service: one for the local machine and one for the current user. Each list is held by a
 * holder object. The holder parses its setting into per-server row view models. It writes the list
 * back after an entry is added, deleted or validly renamed, and keeps a marker token out of the
 * visible rows while preserving it on save. A separate new-entry view model per list owns the
 * input box and its duplicate check, and is revalidated when a row is removed. Entering the page
 * reloads both lists, snapshots both setting strings and starts reachability checks; leaving
 * compares the strings with the snapshot and, if either changed, reconnects the license service
 * and refreshes licenses.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    /// <summary>
    /// Exported for its UI contract; it wires the two list holders to their new-entry models and
    /// decides when leaving the page must trigger a license reconnect.
    /// </summary>
    [ViewModelExport(typeof(ILicenseServerSettingsStepItemUiContract))]
    internal class LicenseServerSettingsStepItemViewModel : SettingsStepItemViewModel<ILicenseServerSettingsStepItemUiContract>, ILicenseServerSettingsStepItemUiContract
    {
        /// <summary>
        /// Used by the composition container: builds a local-machine and a current-user list
        /// holder, each seeded with an empty collection, and hands them to the internal
        /// constructor.
        /// </summary>
        [ImportingConstructor]
        public LicenseServerSettingsStepItemViewModel([Import] ISimpleComponentModelServiceContract simpleComponentModelService,
            [Import] ISettingsServiceContract settingsService,
            [Import] INetworkStateServiceContract networkStateService,
            [Import] IThalesLicenseServiceContract thalesLicenseService,
            [Import] ILicenseServiceContract licenseService,
            [Import] IMainThreadServiceContract mainThreadService,
            [Import] ILoggerFactory loggerFactory)
            : this(simpleComponentModelService,
                  settingsService,
                  thalesLicenseService,
                  licenseService,
                  loggerFactory,
                  new LocalMachineServer(new ThreadSafeObservableCollection<ILicenseServerSettingsEntryUiContract>(null), settingsService, networkStateService, mainThreadService, loggerFactory),
                  new CurrentUserServer(new ThreadSafeObservableCollection<ILicenseServerSettingsEntryUiContract>(null), settingsService, networkStateService, mainThreadService, loggerFactory))
        {
        }

        /// <summary>
        /// Takes both list holders as parameters so they can be supplied from outside. It
        /// subscribes to settings and license service changes, then creates each new-entry model
        /// before loading that model's list.
        /// </summary>
        internal LicenseServerSettingsStepItemViewModel(ISimpleComponentModelServiceContract simpleComponentModelService,
            ISettingsServiceContract settingsService,
            IThalesLicenseServiceContract thalesLicenseService,
            ILicenseServiceContract licenseService,
            ILoggerFactory loggerFactory,
            IThalesServer thalesServerLocalMachine,
            IThalesServer thalesServerCurrentUser)
            : base(simpleComponentModelService, LocalizationKey.LicenseServerSettingsTitle, "LicenseServer", 0)
        {
            _IsMainAreaVerticallyScrollable = true;

            _SettingsService = settingsService;
            _ThalesLicenseService = thalesLicenseService;
            _LicenseService = licenseService;
            _Logger = new Logger<LicenseServerSettingsStepItemViewModel>(loggerFactory);
            _ThalesServerLocalMachine = thalesServerLocalMachine;
            _ThalesServerCurrentUser = thalesServerCurrentUser;

            _SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;
            _LicenseService.PropertyChanged += OnLicenseServicePropertyChanged;

            // To have one object which controls the examination of a new entry in the list view
            _NewServerLocalMachine = new NewServerEntryViewModel(_ThalesServerLocalMachine, loggerFactory);
            // The new-entry model subscribed to the list in its own constructor, so that
            // subscription already exists when UpdateList fills the list here.
            SetEventHandlerToServerList(_ThalesServerLocalMachine, _NewServerLocalMachine);
            _NewServerCurrentUser = new NewServerEntryViewModel(_ThalesServerCurrentUser, loggerFactory);
            SetEventHandlerToServerList(_ThalesServerCurrentUser, _NewServerCurrentUser);

            _Logger.LogTrace("ViewModel is created");
        }

        /// <summary>
        /// Loads the list from settings first, then hooks removals. Example: input "B" with rows
        /// [A, B] shows the duplicate error; deleting row B runs ValidateServer and the error
        /// clears.
        /// </summary>
        private static void SetEventHandlerToServerList(IThalesServer thalesServer, NewServerEntryViewModel newServerViewModel)
        {
            thalesServer.UpdateList();
            thalesServer.ServerList.CollectionChanged += (_, args) =>
            {
                if (args.Action == NotifyCollectionChangedAction.Remove)
                {
                    // revalidate new entry because maybe now the name is free
                    newServerViewModel.ValidateServer();
                }
            };
        }

        /// <inheritdoc />
        public override async void OnSelectionChanged()
        {
            // Runs the enter or leave logic with the current IsSelected value before the base
            // handler is called.
            await SelectionChanged(IsSelected);
            base.OnSelectionChanged();
        }

        private void OnLicenseServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Forwards only the license service's refreshing flag, republished under this page's
            // own property name.
            if (string.Equals(e.PropertyName, nameof(ILicenseServiceContract.IsRefreshing), StringComparison.InvariantCulture))
            {
                OnPropertyChanged($"{nameof(IsRefreshingLicenses)}");
            }
        }

        private async void OnSettingsServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // A region path change while the page is selected is treated as enter or leave. The
            // exact path "\Settings" re-runs the enter branch, and any other path runs the leave
            // branch.
            if (string.Equals(e.PropertyName, nameof(ISettingsServiceContract.LastVisitedRegionPath), StringComparison.InvariantCulture))
            {
                if (IsSelected)
                {
                    await SelectionChanged(string.Equals(_SettingsService.LastVisitedRegionPath, "\\Settings", StringComparison.InvariantCulture));
                }
            }

            // A culture change only needs the localized header raised again.
            if (string.Equals(e.PropertyName, "Culture", StringComparison.InvariantCulture))
            {
                OnPropertyChanged(nameof(Header));
            }
        }

        /// <summary>
        /// Entering reloads both lists, snapshots both setting strings, starts connection checks
        /// and clears the leave guard. Leaving compares the current strings with the snapshot, and
        /// unchanged settings do nothing.
        /// </summary>
        private async Task SelectionChanged(bool isSelected)
        {
            if (isSelected)
            {
                _Logger.LogTrace("Get thales license servers");
                _ThalesServerLocalMachine.UpdateList();
                _ThalesServerCurrentUser.UpdateList();
                // These snapshots are what the leave branch compares against.
                _OldCurrentUserSettings = _SettingsService.ThalesLicenseServerCurrentUser;
                _OldLocalMachineSettings = _SettingsService.ThalesLicenseServerLocalMachine;
                CheckConnections();

                // Both distributed-server properties read the settings on each access, so raising
                // them here shows the current values.
                OnPropertyChanged(nameof(HasAnyDistributedLicenseServer));
                OnPropertyChanged(nameof(DistributedThalesServer));
                // Cleared so that the next leave can trigger a reconnect again.
                _AlreadyLeft = false;
            }
            else if (!_AlreadyLeft)
            {
                // Example: a snapshot of "a;b" and a current value of "a;b;c" for either list
                // differ, so the service reconnects and licenses are refreshed. If both strings
                // match, nothing happens.
                if (!_OldCurrentUserSettings.Equals(_SettingsService.ThalesLicenseServerCurrentUser, StringComparison.InvariantCulture) ||
                    !_OldLocalMachineSettings.Equals(_SettingsService.ThalesLicenseServerLocalMachine, StringComparison.InvariantCulture))
                {
                    // The guard is set before the awaits, so a second leave notification arriving
                    // while the first reconnect runs skips the reconnect. The region path change
                    // and the selection change can both deliver such a notification.
                    _AlreadyLeft = true;
                    await _ThalesLicenseService.ReconnectAsync().ConfigureAwait(false);
                    await _LicenseService.RefreshAsync(true).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Holds the input box for one list: its text, its duplicate validation, its visibility,
        /// and the plus and add commands. Created per use rather than shared.
        /// </summary>
        [ViewModelExport(typeof(ILicenseServerSettingsNewEntryUiContract)), PartCreationPolicy(CreationPolicy.NonShared)]
        private class NewServerEntryViewModel : UIViewModel, ILicenseServerSettingsNewEntryUiContract
        {
            public NewServerEntryViewModel(IThalesServer server, ILoggerFactory loggerFactory)
            {
                _Server = server ?? throw new ArgumentNullException(nameof(server));
                // Subscribing here keeps HasParentItems and the command states in step with any
                // change to the list.
                _Server.ServerList.CollectionChanged += OnServerListCollectionChanged;

                // Plus shows the input, disables itself while the input is visible, and clears the
                // text.
                _PlusCommand = new DelegateCommand(
                    execute: () =>
                    {
                        IsAddNewServerVisible = true;
                        _PlusCommand?.RaiseCanExecuteChanged();
                        NewServer = string.Empty;
                    },
                    canExecute: () => !IsAddNewServerVisible);

                // Add trims the text before adding and clears it only on success, so a rejected
                // add leaves the text for another attempt. Add is enabled only for non-blank text
                // without a validation error.
                _AddCommand = new DelegateCommand(
                    execute: () =>
                    {
                        if (server.Add(NewServer.Trim()))
                        {
                            NewServer = string.Empty;
                        }
                    },
                    canExecute: () => !string.IsNullOrWhiteSpace(NewServer) && ValidationError == null);

                // The input starts visible only when the list has no rows.
                IsAddNewServerVisible = !HasParentItems;
                _Logger = new Logger<NewServerEntryViewModel>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
                _Logger.LogTrace("ViewModel is created");
            }

            public string NewServer
            {
                get => _NewServer;
                set
                {
                    // Only an actual change revalidates and refreshes Add, so assigning the same
                    // text again does nothing.
                    if (SetProperty(ref _NewServer, value))
                    {
                        ValidateServer();
                        _AddCommand.RaiseCanExecuteChanged();
                    }
                }
            }

            /// <summary>
            /// Gets a value that can represent a validation error for the server.
            /// </summary>
            public ILocalizationData? ValidationError
            {
                get => _ValidationError;
                private set => SetProperty(ref _ValidationError, value);
            }

            public ICommand AddCommand => _AddCommand;

            public ICommand PlusCommand => _PlusCommand;

            public bool IsAddNewServerVisible
            {
                get => _IsAddNewServerVisible;
                set => SetProperty(ref _IsAddNewServerVisible, value);
            }

            /// <summary>
            /// Not nice because you need to update this if the entry is added but at the moment we have only updates from that way
            /// </summary>
            public bool HasParentItems => _Server?.ServerList?.Count > 0;

            /// <summary>
            /// Validate the server.
            /// </summary>
            public void ValidateServer()
            {
                // Null or blank text counts as unused, so an empty box shows no error; Add stays
                // disabled through its own blank check.
                ValidationError = IsServerNotUsed(_NewServer, _Server.ServerList)
                    ? null
                    : new ResourcesLocalizationData(LocalizationKey.LicenseServerSettingsServerDuplicateErrorText);
                _AddCommand.RaiseCanExecuteChanged();
            }

            /// <summary>
            /// Resets the user input
            /// </summary>
            /// <param name="cleanAll">If true, all parameters will be reset, otherwise, only the elements</param>
            public void CleanupInput(bool cleanAll)
            {
                // cleanAll resets visibility and commands, then clears the text, which revalidates
                // in turn. Otherwise only a blank input is collapsed back to the list-based
                // visibility, so typed text survives.
                if (cleanAll)
                {
                    _Logger.LogDebug("Cleanup new");
                    InvalidateCommands();
                    NewServer = string.Empty;
                    return;
                }

                if (string.IsNullOrWhiteSpace(NewServer))
                {
                    InvalidateCommands();
                }
            }

            private void InvalidateCommands()
            {
                // A non-empty list hides the input until Plus is used, and an empty list shows it.
                // Plus can run only while the input is hidden, so it is enabled in the first case
                // and disabled in the second.
                IsAddNewServerVisible = !HasParentItems;
                _AddCommand.RaiseCanExecuteChanged();
                _PlusCommand.RaiseCanExecuteChanged();
            }

            private void OnServerListCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
            {
                // Reached for any kind of list change, so adds, removals and reloads all update
                // visibility and commands.
                OnPropertyChanged(nameof(HasParentItems));
                InvalidateCommands();
            }

            private static bool IsServerNotUsed(string? server, IEnumerable<ILicenseServerSettingsEntryUiContract> serverList)
            {
                // Compares trimmed, upper-cased names. Example: a row "srv1" and the input " Srv1
                // " both become "SRV1", so the name counts as taken.
                string? upperValue = server?.Trim().ToUpperInvariant();
                return string.IsNullOrEmpty(upperValue) || !serverList.Any(entry => entry.ServerName.ToUpperInvariant().Equals(upperValue, StringComparison.InvariantCulture));
            }

            private readonly IThalesServer _Server;
            private ILocalizationData? _ValidationError;
            private bool _IsAddNewServerVisible;
            private string _NewServer = string.Empty;
            private readonly DelegateCommand _AddCommand;
            private readonly DelegateCommand _PlusCommand;
            private readonly ILogger<NewServerEntryViewModel> _Logger;
        }

        /// <summary>
        /// One row of a list: the server name, its validation error, its reachability and a delete
        /// command. Changes are written back through the owning list holder.
        /// </summary>
        internal class ServerEntryViewModel : UIViewModel, ILicenseServerSettingsEntryUiContract
        {
            /// <summary>
            /// serverReachable defaults to false. List reloads pass false, while newly added rows
            /// pass null, which marks them as never queried.
            /// </summary>
            public ServerEntryViewModel(INetworkStateServiceContract networkStateService, IThalesServer server, IMainThreadServiceContract mainThreadService, ILoggerFactory loggerFactory, string serverName, bool? serverReachable = false)
            {
                _NetworkStateService = networkStateService ?? throw new ArgumentNullException(nameof(networkStateService));
                _Server = server ?? throw new ArgumentNullException(nameof(server));
                _MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof(mainThreadService));
                _ServerName = serverName ?? throw new ArgumentNullException(nameof(serverName));
                _IsServerReachable = serverReachable;
                _Logger = new Logger<ServerEntryViewModel>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
            }

            public async Task CheckConnectionAsync()
            {
                // Checks the current name; the result is stored in IsServerReachable and not
                // returned.
                await CheckConnectionAsync(ServerName);
            }

            /// <summary>
            /// Gets a value that can represent a validation error for the server.
            /// </summary>
            public ILocalizationData? ValidationError
            {
                get => _ValidationError;
                private set => SetProperty(ref _ValidationError, value);
            }

            public string ServerName
            {
                get => _ServerName;

                set
                {
                    // Only a real change reaches UpdateServer, which validates the name and
                    // persists the list.
                    if (SetProperty(ref _ServerName, value))
                    {
                        UpdateServer();
                    }
                }
            }

            /// <summary>
            /// Created on first access. Deleting is disabled while a reachability check runs, and
            /// the owning holder does the removal and the persisting.
            /// </summary>
            public ICommand DeleteCommand => _DeleteCommand ?? (_DeleteCommand = new DelegateCommand(
                                                 execute: () => { _Server.Delete(this); },
                                                 canExecute: () => !CheckingConnection));

            public bool CheckingConnection
            {
                get => _CheckingConnection;
                private set
                {
                    if (SetProperty(ref _CheckingConnection, value))
                    {
                        // Each start and end of a check refreshes Delete's enabled state.
                        InvalidateCommands();
                    }
                }
            }

            /// <summary>
            /// Gets a value indicating whether the server is reachable. <c>null</c> indicates that it has never been queried.
            /// </summary>
            public bool? IsServerReachable
            {
                get => _IsServerReachable;
                private set => SetProperty(ref _IsServerReachable, value);
            }

            /// <summary>
            /// Validate the server.
            /// </summary>
            /// <returns>Return true if the server is valid otherwise false.</returns>
            public bool ValidateServer()
            {
                // A blank name gets the empty error first, then a name used by another row gets
                // the duplicate error. Only a valid name is trimmed, and the trim goes through the
                // field, so no change notification and no second UpdateServer follow.
                if (string.IsNullOrWhiteSpace(_ServerName))
                {
                    ValidationError = new ResourcesLocalizationData(LocalizationKey.LicenseServerSettingsServerEmptyErrorText);
                }
                else if (!IsServerNotUsed(_ServerName))
                {
                    ValidationError = new ResourcesLocalizationData(LocalizationKey.LicenseServerSettingsServerDuplicateErrorText);
                }
                else
                {
                    _ServerName = _ServerName.Trim();
                    ValidationError = null;
                    return true;
                }

                return false;
            }

            private void UpdateServer()
            {
                if (ValidateServer())
                {
                    // If the holder reports that the settings did not take the new list, the list
                    // is reloaded from settings: the edit is dropped and every row is rebuilt.
                    // Otherwise a reachability check for the new name starts without being
                    // awaited.
                    if (!_Server.UpdateSettings())
                    {
                        _Server.UpdateList();
                    }
                    else
                    {
                        CheckConnectionAsync(_ServerName);
                    }
                }
            }

            private async Task<bool> CheckConnectionAsync(string url)
            {
                // Starts as false, so a thrown exception leaves the server marked unreachable. The
                // finally block clears CheckingConnection on both paths, which re-enables Delete.
                var reachable = false;
                try
                {
                    CheckingConnection = true;
                    reachable = await _NetworkStateService.IsServerReachableAsync(url);
                }
                catch (Exception e)
                {
                    _Logger.LogError(e, "reachable check failed unexpectedly");
                }
                finally
                {
                    CheckingConnection = false;
                }

                // Set only after the check ends, so the previous value stays shown while the check
                // runs.
                IsServerReachable = reachable;
                return reachable;
            }

            private bool IsServerNotUsed(string? server)
            {
                string? upperValue = server?.Trim().ToUpperInvariant();
                IReadOnlyObservableCollection<ILicenseServerSettingsEntryUiContract> serverList = _Server.ServerList;
                // Unlike the new-entry check, this one skips the row itself, so a row never
                // collides with its own name. Example: with rows "a" and "b", renaming b to " A "
                // matches row a and fails.
                return string.IsNullOrEmpty(upperValue) || !serverList.Any(entry => !ReferenceEquals(entry, this) && entry.ServerName.ToUpperInvariant().Equals(upperValue, StringComparison.InvariantCulture));
            }

            private void InvalidateCommands()
            {
                // There is nothing to refresh before the command has been created. The refresh is
                // posted through the main thread service at normal priority instead of being
                // raised directly.
                if (_DeleteCommand != null)
                {
                    _MainThreadService.InvokeAsync(_DeleteCommand.RaiseCanExecuteChanged, MainThreadPriority.Normal);
                }
            }

            private readonly INetworkStateServiceContract _NetworkStateService;
            private readonly IThalesServer _Server;
            private readonly IMainThreadServiceContract _MainThreadService;
            private readonly ILogger<ServerEntryViewModel> _Logger;
            private bool _CheckingConnection;
            private DelegateCommand? _DeleteCommand;
            private bool? _IsServerReachable;
            private ILocalizationData? _ValidationError;
            private string _ServerName;
        }

        /// <summary>
        /// Keeps the local-machine list and mirrors it into the local-machine setting string. Its
        /// UpdateSettings reads the value back, and Add and Delete undo their change when that
        /// read-back differs.
        /// </summary>
        private class LocalMachineServer : UIViewModel, IThalesServer
        {
            public LocalMachineServer(IEnumerable<ILicenseServerSettingsEntryUiContract> serverList, ISettingsServiceContract settingsService, INetworkStateServiceContract networkStateService, IMainThreadServiceContract mainThreadService, ILoggerFactory loggerFactory)
            {
                _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
                _NetworkStateService = networkStateService ?? throw new ArgumentNullException(nameof(networkStateService));
                _MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof(mainThreadService));
                _LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
                _Logger = new Logger<LocalMachineServer>(loggerFactory);
                // Built without a synchronization context, unlike the current-user holder's
                // collection.
                _ServerList = new ThreadSafeObservableCollection<ILicenseServerSettingsEntryUiContract>(serverList);
            }

            public void UpdateList()
            {
                _Logger.LogDebug("Get local machine thales server from settings");
                string value = _SettingsService.ThalesLicenseServerLocalMachine;
                // Splits on ";" and drops blank parts and the exact token "no-net". The remaining
                // names become rows whose reachability starts as false. Example:
                // "srvA;no-net;;srvB" yields rows srvA and srvB.
                List<ServerEntryViewModel> servers = value.Split(";").
                    Where(server => !string.IsNullOrWhiteSpace(server) && !string.Equals("no-net", server, StringComparison.InvariantCulture)).
                    Select(server => new ServerEntryViewModel(_NetworkStateService, this, _MainThreadService, _LoggerFactory, server, false)).
                    ToList();
                // The clear and re-add are bracketed by LockUpdate and UnlockUpdate, so the
                // rebuild is done as one locked update.
                _ServerList.LockUpdate();
                _ServerList.Clear();
                foreach (ServerEntryViewModel server in servers)
                {
                    _ServerList.Add(server);
                }
                _ServerList.UnlockUpdate();
                // Remembers whether "no-net" occurs anywhere in the string, so UpdateSettings can
                // append it again; the token never appears as a row.
                _HasLocalLicense = value.Contains("no-net", StringComparison.InvariantCulture);
            }

            public bool UpdateSettings()
            {
                _Logger.LogDebug("Update local machine thales server in settings");
                // Rebuilds the string from the row names in list order, with "no-net" appended
                // last when it was present. Example: rows srvA and srvB plus the marker give
                // "srvA;srvB;no-net".
                var servers = _ServerList.Select(entry => entry.ServerName).ToList();
                if (_HasLocalLicense)
                {
                    servers.Add("no-net");
                }

                string value = string.Join(";", servers);
                _SettingsService.ThalesLicenseServerLocalMachine = value;

                // Reads the setting back and compares it ignoring case. False means the stored
                // value is not what was written, and Add and Delete treat that as a rejected
                // change.
                return string.Equals(_SettingsService.ThalesLicenseServerLocalMachine, value, StringComparison.InvariantCultureIgnoreCase);
            }

            public void Delete(ILicenseServerSettingsEntryUiContract item)
            {
                _Logger.LogDebug("Delete server {server} from local machine", item.ServerName);
                // The index is kept so a rejected delete can put the row back in its old place.
                // Example: deleting B from [A, B, C] removes index 1; if the settings reject it, B
                // is inserted at index 1 again.
                int index = _ServerList.IndexOf(item);
                if (index < 0)
                {
                    _Logger.LogDebug("Could not delete server {server} because it is not in the list", item.ServerName);
                    return;
                }
                _ServerList.Remove(item);
                if (UpdateSettings())
                {
                    // Revalidate others, because the now deleted entry may be mentioned in the reason
                    foreach (ILicenseServerSettingsEntryUiContract server in _ServerList)
                    {
                        server.ValidateServer();
                    }
                }
                else
                {
                    _Logger.LogDebug("User canceled removing server {server} from local machine", item.ServerName);
                    // If the list became empty, the row is appended instead, which puts it in the
                    // same position.
                    if (ServerList.Count > 0)
                    {
                        _ServerList.Insert(index, item);
                    }
                    else
                    {
                        _ServerList.Add(item);
                    }
                }
            }

            public bool Add(string server)
            {
                _Logger.LogDebug("Add server {server} to local machine", server);
                // New rows start with null reachability and are added before persisting, because
                // UpdateSettings builds the string from the list.
                var toAdd = new ServerEntryViewModel(_NetworkStateService, this, _MainThreadService, _LoggerFactory, server, null);
                _ServerList.Add(toAdd);
                // On success, the reachability check starts without being awaited. On rejection,
                // the row is removed again and false is returned, which keeps the user's text in
                // the input box.
                if (UpdateSettings())
                {
                    toAdd.CheckConnectionAsync();

                    // no need to validate all, because we have allowed the add
                    return true;
                }
                _Logger.LogDebug("User canceled adding server {server} to local machine", server);
                _ServerList.Remove(toAdd);
                return false;
            }

            public IReadOnlyObservableCollection<ILicenseServerSettingsEntryUiContract> ServerList => _ServerList;

            private readonly ISettingsServiceContract _SettingsService;
            private readonly INetworkStateServiceContract _NetworkStateService;
            private readonly IMainThreadServiceContract _MainThreadService;
            private readonly ILoggerFactory _LoggerFactory;
            private readonly ILogger<LocalMachineServer> _Logger;
            private readonly ThreadSafeObservableCollection<ILicenseServerSettingsEntryUiContract> _ServerList;
            private bool _HasLocalLicense;
        }

        /// <summary>
        /// Uses the same parsing and string format as the local-machine holder. Its UpdateSettings
        /// does not read the value back and returns true, so adds and deletes here are never
        /// undone.
        /// </summary>
        private class CurrentUserServer : UIViewModel, IThalesServer
        {
            public CurrentUserServer(IEnumerable<ILicenseServerSettingsEntryUiContract> serverList, ISettingsServiceContract settingsService, INetworkStateServiceContract networkStateService, IMainThreadServiceContract mainThreadService, ILoggerFactory loggerFactory)
            {
                _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
                _NetworkStateService = networkStateService ?? throw new ArgumentNullException(nameof(networkStateService));
                _MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof(mainThreadService));
                _LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
                _Logger = new Logger<CurrentUserServer>(loggerFactory);
                // Created with the main thread service's synchronization context.
                _ServerList = new ThreadSafeObservableCollection<ILicenseServerSettingsEntryUiContract>(serverList, _MainThreadService.SynchronizationContext);
            }

            public void Delete(ILicenseServerSettingsEntryUiContract item)
            {
                _Logger.LogDebug("Delete server {server} from current user", item.ServerName);
                // Uses a membership check instead of an index, because a removed row is never
                // restored here.
                if (!ServerList.Contains(item))
                {
                    _Logger.LogDebug("Could not delete server {server} because it is not in the list", item.ServerName);
                    return;
                }

                _ServerList.Remove(item);

                // Revalidate others, because the now deleted entry may be mentioned in the reason
                foreach (ILicenseServerSettingsEntryUiContract server in _ServerList)
                {
                    server.ValidateServer();
                }

                // Persists after the revalidation; the result is ignored, because this holder's
                // UpdateSettings only returns true.
                UpdateSettings();
            }

            public bool Add(string server)
            {
                _Logger.LogDebug("Add server {server} to current user", server);
                var toAdd = new ServerEntryViewModel(_NetworkStateService, this, _MainThreadService, _LoggerFactory, server, null);
                _ServerList.Add(toAdd);
                // The check starts before persisting and is not awaited. The list is saved
                // afterwards, and the add is always reported as accepted.
                toAdd.CheckConnectionAsync();

                UpdateSettings();

                // no need to validate all, because we have allowed the add
                return true;
            }

            public void UpdateList()
            {
                _Logger.LogDebug("Get current user thales server from settings");
                string value = _SettingsService.ThalesLicenseServerCurrentUser;
                // Same rule as the local-machine reload: blank parts and the exact "no-net" token
                // are dropped, and rows start as not reachable.
                List<ServerEntryViewModel> servers = value.Split(";").
                    Where(server => !string.IsNullOrWhiteSpace(server) && !string.Equals("no-net", server, StringComparison.InvariantCulture)).
                    Select(server => new ServerEntryViewModel(_NetworkStateService, this, _MainThreadService, _LoggerFactory, server, false)).
                    ToList();
                _ServerList.LockUpdate();
                _ServerList.Clear();
                foreach (ServerEntryViewModel server in servers)
                {
                    _ServerList.Add(server);
                }
                _ServerList.UnlockUpdate();
                // Remembered so that UpdateSettings can re-append the marker after the row names.
                _HasLocalLicense = value.Contains("no-net", StringComparison.InvariantCulture);
            }

            public bool UpdateSettings()
            {
                _Logger.LogDebug("Update current user thales server in settings");

                var servers = _ServerList.Select(entry => entry.ServerName).ToList();
                if (_HasLocalLicense)
                {
                    servers.Add("no-net");
                }

                string value = string.Join(";", servers);
                // Writes the joined string with no read-back.
                _SettingsService.ThalesLicenseServerCurrentUser = value;

                return true;
            }

            public IReadOnlyObservableCollection<ILicenseServerSettingsEntryUiContract> ServerList => _ServerList;

            private readonly ISettingsServiceContract _SettingsService;
            private readonly INetworkStateServiceContract _NetworkStateService;
            private readonly IMainThreadServiceContract _MainThreadService;
            private readonly ILoggerFactory _LoggerFactory;
            private readonly ILogger<CurrentUserServer> _Logger;
            private readonly ThreadSafeObservableCollection<ILicenseServerSettingsEntryUiContract> _ServerList;
            private bool _HasLocalLicense;
        }

        public IReadOnlyObservableCollection<ILicenseServerSettingsEntryUiContract> ThalesServerLocalMachine => _ThalesServerLocalMachine.ServerList;
        public IReadOnlyObservableCollection<ILicenseServerSettingsEntryUiContract> ThalesServerCurrentUser => _ThalesServerCurrentUser.ServerList;
        /// <summary>
        /// True when either distributed setting holds a non-blank value.
        /// </summary>
        public bool HasAnyDistributedLicenseServer => !string.IsNullOrWhiteSpace(_SettingsService.ThalesLicenseServerDistributedCurrentUser) || !string.IsNullOrWhiteSpace(_SettingsService.ThalesLicenseServerDistributedLocalMachine);
        public ILicenseServerSettingsNewEntryUiContract NewServerLocalMachine => _NewServerLocalMachine;
        public ILicenseServerSettingsNewEntryUiContract NewServerCurrentUser => _NewServerCurrentUser;
        public bool IsRefreshingLicenses => _LicenseService.IsRefreshing;
        public string DistributedThalesServer => GetDistributedLicenseServer();

        /// <summary>
        /// Combines both distributed settings, current user first. Each is split on ";" and exact
        /// duplicates are removed, keeping the first-seen order. Example: "a;b" and "b;c" give "a,
        /// b, c".
        /// </summary>
        private string GetDistributedLicenseServer()
        {
            var distributedLicenseServer = new List<string>();
            if (!string.IsNullOrWhiteSpace(_SettingsService.ThalesLicenseServerDistributedCurrentUser))
            {
                distributedLicenseServer.AddRange(_SettingsService.ThalesLicenseServerDistributedCurrentUser.Split(";"));
            }
            if (!string.IsNullOrWhiteSpace(_SettingsService.ThalesLicenseServerDistributedLocalMachine))
            {
                distributedLicenseServer.AddRange(_SettingsService.ThalesLicenseServerDistributedLocalMachine.Split(";"));
            }
            distributedLicenseServer = distributedLicenseServer.Distinct(StringComparer.InvariantCulture).ToList();
            return string.Join(", ", distributedLicenseServer);
        }

        private void CheckConnections()
        {
            // Rows from both lists are grouped by exact name, so a server listed in both scopes
            // forms one group. Groups are handed to Parallel.ForEach, and within a group the rows
            // are checked one after another.
            List<IGrouping<string, ILicenseServerSettingsEntryUiContract>> serverList = ThalesServerLocalMachine.Concat(ThalesServerCurrentUser).GroupBy(server => server.ServerName).ToList();
            _Logger.LogDebug("Check connections for current user thales server in settings");
            Parallel.ForEach(serverList, async group =>
            {
                foreach (ILicenseServerSettingsEntryUiContract entry in group)
                {
                    await entry.CheckConnectionAsync();
                }
            });
        }

        #region IThalesServer

        /// <summary>
        /// The contract both list holders share: load rows from settings, write rows back and
        /// report whether the write was accepted, delete a row, add a name and report success, and
        /// expose the rows.
        /// </summary>
        internal interface IThalesServer : INotifyPropertyChanged
        {
            void UpdateList();
            bool UpdateSettings();
            void Delete(ILicenseServerSettingsEntryUiContract item);
            bool Add(string server);
            IReadOnlyObservableCollection<ILicenseServerSettingsEntryUiContract> ServerList { get; }
        }

        #endregion

        private readonly ISettingsServiceContract _SettingsService;
        private readonly IThalesLicenseServiceContract _ThalesLicenseService;
        private readonly ILicenseServiceContract _LicenseService;
        private readonly ILogger<LicenseServerSettingsStepItemViewModel> _Logger;
        private readonly NewServerEntryViewModel _NewServerLocalMachine;
        private readonly NewServerEntryViewModel _NewServerCurrentUser;
        private readonly IThalesServer _ThalesServerLocalMachine;
        private readonly IThalesServer _ThalesServerCurrentUser;
        /// <summary>
        /// Setting strings captured when the page is entered; the leave branch compares against
        /// them.
        /// </summary>
        private string _OldCurrentUserSettings;
        private string _OldLocalMachineSettings;
        /// <summary>
        /// Set when a leave has started a reconnect, and cleared on the next enter.
        /// </summary>
        private bool _AlreadyLeft;
    }
}
