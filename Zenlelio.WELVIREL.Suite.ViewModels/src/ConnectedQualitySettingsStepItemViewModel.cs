/*
 * Shows the configured connected-quality server connections on a settings step, lets the user add
 * one, and runs each entry's login, logout, token refresh and removal through
 * IConnectedQualityServiceContract. The outer view model waits synchronously for the service's
 * connection list when constructed and wraps each entry in an entry view model. It then rechecks
 * and revalidates those entries when the service adds or removes a connection, when internet
 * availability changes, and when selection or settings change. Entries and the pending new entry
 * share a base class that validates name and URL (format, uniqueness among siblings, reachability)
 * and tracks the latest reachability check. The parent's Browser property is shared: an entry sets
 * it for the length of a login, and CancelLogin acts only while it is non-null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using System.ComponentModel.Composition;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(IConnectedQualitySettingsStepItemUiContract))]
    internal class ConnectedQualitySettingsStepItemViewModel : SettingsStepItemViewModel<IConnectedQualitySettingsStepItemUiContract>, IConnectedQualitySettingsStepItemUiContract
    {
        /// <summary>
        /// Passed unchanged to the base constructor as this step's display index.
        /// </summary>
        private const int _DISPLAY_INDEX = 3;
        private readonly ISuiteDialogServiceContract _SuiteDialogService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly IConnectedQualityServiceContract _ConnectedQualityService;
        private readonly IUIWeakPropertyEventListener _NetworkStateListener;
        private readonly INetworkStateServiceContract _NetworkStateService;
        private readonly ILoggerFactory _LoggerFactory;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        /// <summary>
        /// The entry the user is filling in for a new connection. AddConnection replaces it with a
        /// fresh one after each add, so later edits never touch the Data object that was just
        /// handed to the added entry.
        /// </summary>
        private ConnectedQualitySettingsNewEntryViewModel _NewServer;
        /// <summary>
        /// Backing field for Browser. An entry's login sets it and clears it again in a finally
        /// block, so it is non-null only while a login is running.
        /// </summary>
        private IWebBrowser _Browser;

        private readonly ILogger<ConnectedQualitySettingsStepItemViewModel> _Logger;

        [ImportingConstructor]
        public ConnectedQualitySettingsStepItemViewModel(ISuiteDialogServiceContract suiteDialogService,
            ISettingsServiceContract settingsService, IMainThreadServiceContract mainThreadService,
            IConnectedQualityServiceContract connectedQualityService, INetworkStateServiceContract networkStateService,
            ILoggerFactory loggerFactory, ISimpleComponentModelServiceContract simpleComponentModelService,
            IUIWeakEventListenerService weakEventListenerService)
            : base(simpleComponentModelService, LocalizationKey.Service_Connectedquality_Caption, "ConnectedQuality",
                _DISPLAY_INDEX)
        {
            _IsMainAreaVerticallyScrollable = true;
            _SuiteDialogService = suiteDialogService;
            _SettingsService = settingsService;
            _MainThreadService = mainThreadService;
            _ConnectedQualityService = connectedQualityService;
            _NetworkStateService = networkStateService;
            _LoggerFactory = loggerFactory;
            _SimpleComponentModelService = simpleComponentModelService;
            _Logger = new Logger<ConnectedQualitySettingsStepItemViewModel>(loggerFactory);

            // The new-entry view model is created before ConfiguredConnections is assigned. Its
            // uniqueness rules reach the collection through HasEntries, which tolerates a null
            // collection.
            _NewServer = CreateNewConnectionViewModel();
            AddConnectionCommand = new DelegateCommand(async () => await AddConnection());
            CancelLoginCommand = new DelegateCommand(CancelLogin);

            // Blocks on the service's connection list, then wraps each stored entry in its own
            // entry view model.
            var entryViewModels = _ConnectedQualityService.GetConnectionsAsync().Result
                .Select(entry => CreateConnectionViewModel(entry)).ToList();

            ConfiguredConnections = new ThreadSafeObservableCollection<IConnectedQualitySettingsEntryUiContract>(
                entryViewModels);

            // These handlers only refresh counts and revalidate the new entry. Items are added to
            // the list by AddConnection and removed from it by OnConnectionRemoved.
            _ConnectedQualityService.ConnectionAdded += OnConnectionAdded;
            _ConnectedQualityService.ConnectionRemoved += OnConnectionRemoved;

            // Only changes of InternetConnectionState on the network service reach
            // OnInternetAvailabilityChanged, and they arrive through a weak listener.
            _NetworkStateListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _NetworkStateListener.PropertyChanged+=OnInternetAvailabilityChanged;
            _NetworkStateListener.Register(_NetworkStateService, nameof(INetworkStateServiceContract.InternetConnectionState));
            _SettingsService.PropertyChanged+=OnSettingsServicePropertyChanged;

            _Logger.LogTrace("ViewModel is created");
        }

        /// <summary>
        /// Starts a reachability check for every configured entry without awaiting it, then defers
        /// to the base initialization.
        /// </summary>
        public override bool OnInitialization(IRegion ancestorRegion, Action<string> progressObserver = null)
        {
            foreach (var entryViewModel in ConfiguredConnections)
                entryViewModel.CheckConnectionAsync();

            return base.OnInitialization(ancestorRegion, progressObserver);
        }

        /// <summary>
        /// Runs on both selection and deselection. Every entry's URL is reset and rechecked each
        /// time, and a login still in progress is cancelled when the step loses selection.
        /// </summary>
        public override void OnSelectionChanged()
        {
            base.OnSelectionChanged();

            _Logger.LogDebug("Refreshing all connections and tokens");
            ResetInvalidValuesAndCheckConnection();
            if (!IsSelected)
                CancelLogin();
        }

        /// <summary>
        /// For each entry, this discards any unsaved URL text in favour of the stored value, then
        /// starts a connectivity check followed by a token refresh. The returned task is not
        /// awaited.
        /// </summary>
        private void ResetInvalidValuesAndCheckConnection()
        {
            foreach (var entryViewModel in ConfiguredConnections)
            {
                entryViewModel.ResetInvalidValues();
                entryViewModel.CheckConnectivityAndTokenAsync();
            }
        }

        /// <summary>
        /// Finds the view model by Id. Afterwards the new-entry input is revalidated, because a
        /// name or URL that clashed with the removed entry may be allowed now.
        /// </summary>
        private void OnConnectionRemoved(object sender, ConnectedQualityEntryData e)
        {
            var viewModelEntry = ConfiguredConnections.FirstOrDefault(item => item.Id == e.Id);
            ConfiguredConnections.Remove(viewModelEntry);

            _NewServer.InvalidateInput();
            OnPropertyChanged(nameof(HasEntries));
            OnPropertyChanged(nameof(ConfiguredConnectionsCount));
        }

        /// <summary>
        /// The view model for the added entry is already in the list (AddConnection puts it there).
        /// This handler only revalidates the new-entry input against the larger list and raises the
        /// count properties.
        /// </summary>
        private void OnConnectionAdded(object sender, ConnectedQualityEntryData entry)
        {
            _NewServer.InvalidateInput();
            OnPropertyChanged(nameof(HasEntries));
            OnPropertyChanged(nameof(ConfiguredConnectionsCount));
        }

        /// <summary>
        /// A Culture change only makes Header be read again. A LastVisitedRegionPath change cancels
        /// any running login and then resets and rechecks all entries.
        /// </summary>
        private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, nameof(ISettingsServiceContract.Culture), StringComparison.InvariantCulture))
            {
                OnPropertyChanged(nameof(Header));
            }
            else if (string.Equals(e.PropertyName, nameof(ISettingsServiceContract.LastVisitedRegionPath), StringComparison.InvariantCulture))
            {
                CancelLogin();
                ResetInvalidValuesAndCheckConnection();
            }
        }

        /// <summary>
        /// Every configured entry and the pending new entry recheck reachability, whatever the new
        /// state is. None of these checks is awaited.
        /// </summary>
        private void OnInternetAvailabilityChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach(var configuredConnection in ConfiguredConnections)
                configuredConnection.CheckConnectionAsync();

            _NewServer.CheckConnectionAsync();
        }

        /// <summary>
        /// The object initializer goes through the DisplayName and Url setters, so validation runs.
        /// The entry's overrides also persist Data whenever a setter reports a change, and for Url
        /// they log out too.
        /// </summary>
        private ConnectedQualitySettingsEntryViewModel CreateConnectionViewModel(ConnectedQualityEntryData entry)
        {
            return new ConnectedQualitySettingsEntryViewModel(this, _SuiteDialogService, _ConnectedQualityService,
                _MainThreadService, _SimpleComponentModelService, _LoggerFactory, entry)
            {
                DisplayName = entry.DisplayName,
                Url = entry.Url
            };
        }

        /// <summary>
        /// Each new entry starts from an empty ConnectedQualityEntryData.
        /// </summary>
        private  ConnectedQualitySettingsNewEntryViewModel CreateNewConnectionViewModel()
        {
            return new ConnectedQualitySettingsNewEntryViewModel(this, _ConnectedQualityService, _LoggerFactory);
        }

        /// <summary>
        /// The order matters. The entry reuses the pending entry's Data object and joins the list
        /// before the pending entry is replaced, so the fresh input is validated against it. The
        /// entry is then persisted, and only after that does its login start. Its reachability
        /// check is not awaited.
        /// </summary>
        private async Task AddConnection()
        {
            var newEntry = CreateConnectionViewModel(_NewServer.Data);
            newEntry.CheckConnectionAsync();
            ConfiguredConnections.Add(newEntry);

            NewServer = CreateNewConnectionViewModel();

            await _ConnectedQualityService.SetConnectionAsync(newEntry.Data);
            newEntry.AuthenticateCommand.Execute(null);
        }

        /// <summary>
        /// Does nothing unless a login has set Browser. Clearing Browser afterwards makes repeated
        /// calls no-ops.
        /// </summary>
        private void CancelLogin()
        {
            if(Browser != null)
            {
                _ConnectedQualityService.CancelLogin();
                Browser = null;
            }
        }

        public int ConfiguredConnectionsCount => ConfiguredConnections.Count;

        /// <summary>
        /// The null-conditional lets validation run before ConfiguredConnections is assigned; a
        /// null collection counts as having no entries.
        /// </summary>
        public bool HasEntries => ConfiguredConnections?.Any() == true;

        public IThreadSafeObservableCollection<IConnectedQualitySettingsEntryUiContract> ConfiguredConnections { get; }

        /// <summary>
        /// The private setter casts with as, so a value of any other implementation is stored as
        /// null.
        /// </summary>
        public IConnectedQualitySettingsNewEntryUiContract NewServer
        {
            get => _NewServer;
            private set => SetProperty(ref _NewServer, value as ConnectedQualitySettingsNewEntryViewModel);
        }

        public ICommand AddConnectionCommand { get; }

        /// <summary>
        /// The setter is public because entry view models assign and clear it during their login.
        /// </summary>
        public IWebBrowser Browser
        {
            get => _Browser;
            set => SetProperty(ref _Browser, value);
        }

        public ICommand CancelLoginCommand { get; }

        /// <summary>
        /// One persisted connection. Its delete, authenticate and logout commands are disabled
        /// while IsBusy is true, and it answers service authentication requests that carry its own
        /// Id.
        /// </summary>
        internal class ConnectedQualitySettingsEntryViewModel	 : ConnectedQualitySettingsEntryViewModelBase,
            IConnectedQualitySettingsEntryUiContract
        {
            private readonly IConnectedQualitySettingsStepItemUiContract _Parent;
            private readonly ISuiteDialogServiceContract _SuiteDialogService;
            private readonly IConnectedQualityServiceContract _ConnectedQualityService;
            private readonly IMainThreadServiceContract _MainThreadService;
            private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
            private readonly ILogger<ConnectedQualitySettingsEntryViewModel> _Logger;
            private readonly DelegateCommand _LogoutCommand;
            private readonly DelegateCommand _AuthenticateCommand;
            private readonly DelegateCommand _DeleteCommand;
            private bool _IsBusy;

            public ConnectedQualitySettingsEntryViewModel(IConnectedQualitySettingsStepItemUiContract parent,
                ISuiteDialogServiceContract suiteDialogService, IConnectedQualityServiceContract connectedQualityService,
                IMainThreadServiceContract mainThreadService,
                ISimpleComponentModelServiceContract simpleComponentModelService,
                ILoggerFactory loggerFactory, ConnectedQualityEntryData data) : base(parent, connectedQualityService, data,
                loggerFactory)
            {
                _Parent = parent ?? throw new ArgumentNullException(nameof(parent));
                _SuiteDialogService = suiteDialogService ?? throw new ArgumentNullException(nameof(suiteDialogService));
                _ConnectedQualityService = connectedQualityService ??
                                           throw new ArgumentNullException(nameof(connectedQualityService));
                _MainThreadService = mainThreadService ??
                                     throw new ArgumentNullException(nameof(mainThreadService));
                _SimpleComponentModelService = simpleComponentModelService ?? throw new ArgumentNullException(nameof(simpleComponentModelService));
                // Every entry subscribes to the same service-wide event, and
                // ExecuteAuthenticationRequests drops requests for other Ids.
                _ConnectedQualityService.NewAuthenticationRequest += ConnectedQualityServiceOnNewAuthenticationRequest;
                // Each command's CanExecute reads IsBusy. The IsBusy setter raises
                // CanExecuteChanged through InvalidateCommands, so the buttons follow the busy
                // state.
                _DeleteCommand =
                    new DelegateCommand(async () => await OnRemoveConnectionAsync(), () => !IsBusy);
                _AuthenticateCommand = new DelegateCommand(async () => await OnAuthenticateAsync(), () => !IsBusy);
                _LogoutCommand = new DelegateCommand(async () => await OnLogoutAsync(), () => !IsBusy);
                // A change in authentication state on Data re-raises the two properties derived
                // from it.
                data.AuthenticationStateChanged += OnAuthenticationStateChanged;
                _Logger = new Logger<ConnectedQualitySettingsEntryViewModel>(loggerFactory);
            }

            /// <summary>
            /// A token refresh is attempted only when the check returns Success; any other result
            /// skips the refresh.
            /// </summary>
            public async Task CheckConnectivityAndTokenAsync()
            {
                if (await CheckConnectionAsync(Url) ==
                    ConnectionCheckResult.Success)
                    await RefreshAccessTokenAsync();
            }

            /// <summary>
            /// Writes the backing field directly rather than through Url, which skips
            /// UpdateUrlValue's persistence, logout and reachability check. Validation and change
            /// notification are then done by hand.
            /// </summary>
            public void ResetInvalidValues()
            {
                _Url = Data.Url;
                this.Validate(_Url, nameof(Url));
                OnPropertyChanged(nameof(Url));
            }

            /// <summary>
            /// Persists Data only when the base accepted a changed name. The save task is not
            /// awaited.
            /// </summary>
            protected override bool UpdateDisplayName(string value, [CallerMemberName] string propertyName = null)
            {
                var result = base.UpdateDisplayName(value, propertyName);

                if (result)
                    _ConnectedQualityService.SetConnectionAsync(Data);

                return result;
            }

            /// <summary>
            /// An accepted URL change is persisted and also ends the current session by logging
            /// out. Neither call is awaited.
            /// </summary>
            protected override bool UpdateUrlValue(string value, [CallerMemberName] string propertyName = null)
            {
                var result = base.UpdateUrlValue(value, propertyName);

                if (result == true)
                {
                    _ConnectedQualityService.SetConnectionAsync(Data);
                    OnLogoutAsync();
                }

                return result;
            }

            public bool IsAuthenticated => Data.IsAuthenticated;
            public ICommand DeleteCommand => _DeleteCommand;
            public ICommand AuthenticateCommand => _AuthenticateCommand;
            public ICommand LogoutCommand => _LogoutCommand;
            /// <summary>
            /// Converted to local time for display. It is re-raised whenever the authentication
            /// state changes.
            /// </summary>
            public DateTime AuthenticationExpirationDate => Data.RefreshTokenExpirationDate.DateTime.ToLocalTime();

            public bool IsBusy
            {
                get => _IsBusy;
                set
                {
                    // SetProperty returns true only on a real change, so CanExecuteChanged is not
                    // raised for repeated identical assignments.
                    if (SetProperty(ref _IsBusy, value))
                        InvalidateCommands();
                }
            }

            private void OnAuthenticationStateChanged(bool obj)
            {
                OnPropertyChanged(nameof(IsAuthenticated));
                OnPropertyChanged(nameof(AuthenticationExpirationDate));
            }

            /// <summary>
            /// The returned task is discarded; the response is delivered through the request's
            /// TaskCompletionSource instead.
            /// </summary>
            private void ConnectedQualityServiceOnNewAuthenticationRequest(object sender,
                ConnectedQualityAuthenticationRequest request)
            {
                ExecuteAuthenticationRequests(request);
            }

            /// <summary>
            /// Requests for other Ids are ignored. Off the main thread, the method re-invokes
            /// itself there and returns. An unreachable URL completes the request at once with
            /// ConnectionUrlNotReachable and null data. Otherwise it logs in when not
            /// authenticated, or refreshes the token when authenticated, then clears the pending
            /// request and completes it. The result is Success when EncryptedLoginData is non-empty
            /// and Canceled when its length is 0.
            /// </summary>
            private async Task ExecuteAuthenticationRequests(ConnectedQualityAuthenticationRequest request)
            {
                if (request.Id == this.Id)
                {
                    if (!_MainThreadService.CheckAccess())
                        await _MainThreadService.InvokeAsync(async () => await ExecuteAuthenticationRequests(request));
                    else
                    {
                        if (!IsUrlReachable)
                        {
                            _ConnectedQualityService.ClearAuthenticationRequest();
                            request.TaskCompletionSource.SetResult(
                                new ConnectedQualityAuthenticationResponse
                                {
                                    ConnectionData = null,
                                    RequestResult = ConnectedQualityRequestResult.ConnectionUrlNotReachable
                                });
                            return;
                        }

                        if (!IsAuthenticated)
                        {
                            await OnAuthenticateAsync();
                        }
                        else
                        {
                            await RefreshAccessTokenAsync();
                        }
                        _ConnectedQualityService.ClearAuthenticationRequest();
                        request.TaskCompletionSource.SetResult(
                            new ConnectedQualityAuthenticationResponse
                            {
                                ConnectionData = Data,
                                RequestResult = Data.EncryptedLoginData.Length != 0
                                    ? ConnectedQualityRequestResult.Success : ConnectedQualityRequestResult.Canceled
                            });
                    }
                }
            }

            /// <summary>
            /// Sets IsBusy around the service call, so all three commands are disabled while it
            /// runs. The view model leaves the list only through the parent's ConnectionRemoved
            /// handler.
            /// </summary>
            private async Task OnRemoveConnectionAsync()
            {
                _Logger.LogDebug("Removing cq-server {id} with url {name} - {url}", Id, DisplayName, Url);

                IsBusy = true;
                try
                {
                    await _ConnectedQualityService.RemoveConnectionAsync(Data);
                }
                finally
                {
                    IsBusy = false;
                }
            }

            /// <summary>
            /// Creates the web browser view model through lazy initialization with seven parameters
            /// and publishes it on the parent, which is where the login UI and CancelLogin find it.
            /// The last parameter is a single pattern built from the URL; for Url "X" it is "X*".
            /// </summary>
            private async Task OnAuthenticateAsync()
            {
                _Logger.LogDebug("Starting login for cq-server {id} with url {name} - {url}", Id, DisplayName, Url);

                IsBusy = true;
                _Parent.Browser =_SimpleComponentModelService.GetContractedViewModelLazyInitialize<IWebBrowserUiContract>()
                    .AddLazyParameter<string>(null)
                    .AddLazyParameter(true)
                    .AddLazyParameter(true)
                    .AddLazyParameter(WebBrowserDownloadLocation.SuiteTemp)
                    .AddLazyParameter(false)
                    .AddLazyParameter(false)
                    .AddLazyParameter((IList<string>) new List<string>{$"{Data.Url}*"})
                    .LazyInitialize();

                try
                {
                    var result = await _ConnectedQualityService.LoginAsync(_Parent.Browser,
                        Data);
                    // A false second tuple item only shows the login-problems message; it throws
                    // nothing, and the logging below still runs.
                    if (result.Item2 == false)
                    {
                        _SuiteDialogService.ShowUIMessageBox(ResourcesLocalization.Localize(LocalizationKey.Service_Connectedquality_Loginproblems_Hint),
                        ResourcesLocalization.Localize(LocalizationKey.Service_Connectedquality_Loginproblems_Caption),
                        EUIMessageBoxButton.OK, EUIMessageBoxIcon.ERROR);
                    }

                    _Logger.LogDebug("Login for cq-server {id} with url {name} - {url} done with result {result}", Id,
                        DisplayName, Url, result.Item2);
                }
                catch (InvalidOperationException ioe)
                {
                    _Logger.LogError(ioe, "Invalid configuration entry_Data_Url={entryDataUrl}", Url);
                    _SuiteDialogService.ShowUIMessageBox(ResourcesLocalization.Localize(LocalizationKey.Service_Connectedquality_Dataerror_Hint),
                    ResourcesLocalization.Localize(LocalizationKey.Service_Connectedquality_Dataerror_Caption),
                    EUIMessageBoxButton.OK, EUIMessageBoxIcon.ERROR);
                }
                finally
                {
                    // Clearing Browser here makes the parent's CancelLogin a no-op once the login
                    // has finished.
                    _Parent.Browser = null;
                    IsBusy = false;
                }
            }

            /// <summary>
            /// Logs out by Id and keeps the commands disabled for the duration of the call.
            /// </summary>
            private async Task OnLogoutAsync()
            {
                _Logger.LogDebug("Starting logout for cq-server {id} with url {name} - {url}", Id, DisplayName, Url);

                IsBusy = true;

                try
                {
                    await _ConnectedQualityService.LogoutAsync(Data.Id);
                }
                finally
                {
                    IsBusy = false;
                }
            }

            /// <summary>
            /// CanExecuteChanged for all three commands is raised through the main thread service,
            /// because IsBusy can change in async continuations.
            /// </summary>
            private void InvalidateCommands()
            {
                _MainThreadService.CheckAccessAndInvokeAsync(() =>
                {
                    _LogoutCommand.RaiseCanExecuteChanged();
                    _AuthenticateCommand.RaiseCanExecuteChanged();
                    _DeleteCommand.RaiseCanExecuteChanged();
                });
            }


            /// <summary>
            /// Stops Data's timer before the refresh. It then replaces Data with the returned
            /// object, and the Data setter re-raises DisplayName and Url if the reference changed.
            /// An InvalidOperationException is logged and shown as a data error instead of
            /// propagating.
            /// </summary>
            private async Task RefreshAccessTokenAsync()
            {
                try
                {
                    Data.StopTimer();
                    _Logger.LogDebug("Starting refresh of access token for cq-server {id} with url {name} - {url}", Id,
                        DisplayName, Url);
                    var result = await _ConnectedQualityService.RefreshAccessTokenAsync(Data);
                    Data = result.Item1;
                    _Logger.LogDebug(
                        "Refresh of access token done for cq-server {id} with url {name} - {url} with result {result}",
                        Id,
                        DisplayName, Url, result.Item2);
                }
                catch (InvalidOperationException ioe)
                {
                    _Logger.LogError(ioe, "Invalid configuration entry_Data_Url={entryDataUrl}", Url);
                    _SuiteDialogService.ShowUIMessageBox(ResourcesLocalization.Localize(LocalizationKey.Service_Connectedquality_Dataerror_Hint),
                    ResourcesLocalization.Localize(LocalizationKey.Service_Connectedquality_Dataerror_Caption),
                    EUIMessageBoxButton.OK, EUIMessageBoxIcon.ERROR);
                }
            }

        }
        /// <summary>
        /// Validation shared by stored and new entries. Url must pass the format rule, must not be
        /// used by a sibling, and must pass the reachability rule fed by the last check.
        /// DisplayName must be non-empty and unused.
        /// </summary>
        internal abstract class ConnectedQualitySettingsEntryViewModelBase : ValidationViewModel
        {
            private readonly StringNotEmptyRule _NameNotEmptyRule = new StringNotEmptyRule();
            private readonly UrlValidationRule _UrlValidationRule = new UrlValidationRule();
            private readonly IConnectedQualitySettingsStepItemUiContract _Parent;
            private readonly IConnectedQualityServiceContract _ConnectedQualityService;
            private string _DisplayName;
            protected string _Url;
            private bool _IsUrlReachable;
            private bool _CheckingConnection;
            private readonly ConnectedQualityUrlConnectionRule _ConnectedQualityUrlConnectionRule;
            private ConnectedQualityEntryData _Data;
            private readonly ILogger<ConnectedQualitySettingsNewEntryViewModel> _Logger;
            /// <summary>
            /// Replaced on every check, after the previous one is cancelled, so only the newest
            /// check may publish its result.
            /// </summary>
            private CancellationTokenSource _UrlValidationCancellationTokenSource;
            /// <summary>
            /// Each reachability check holds a context from this synchronizer for its whole run.
            /// </summary>
            private readonly AsyncRefreshSynchronizer _AsyncUrlValidationSynchronizer;

            protected ConnectedQualitySettingsEntryViewModelBase(IConnectedQualitySettingsStepItemUiContract parent,
                IConnectedQualityServiceContract connectedQualityService, ConnectedQualityEntryData data, ILoggerFactory loggerFactory)
            {
                if (data == null) throw new ArgumentNullException(nameof(data));
                if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));
                _Parent = parent ?? throw new ArgumentNullException(nameof(parent));
                _ConnectedQualityService =
                    connectedQualityService ?? throw new ArgumentNullException(nameof(connectedQualityService));
                // Empty values start out ignored, so a blank entry shows no errors.
                // UpdateDisplayName and UpdateUrlValue flip these flags once one field is filled
                // in.
                _ConnectedQualityUrlConnectionRule =
                    new ConnectedQualityUrlConnectionRule {IgnoreEmptyValues = true};
                _UrlValidationRule.IgnoreEmptyValues = true;
                _UrlValidationRule.IgnoreTrailingSlash = true;
                _NameNotEmptyRule.IgnoreEmptyValues = true;
                AddValidationRules(nameof(Url), _UrlValidationRule,
                   new ValidationActionRule(IsUrlNotUsed),
                    _ConnectedQualityUrlConnectionRule);
                AddValidationRules(nameof(DisplayName), _NameNotEmptyRule,
                    new ValidationActionRule(IsNameNotUsed));
                _Data = data;
                _DisplayName = _Data.DisplayName;
                _Url = _Data.Url;
                _Logger = new Logger<ConnectedQualitySettingsNewEntryViewModel>(loggerFactory);
                _AsyncUrlValidationSynchronizer = new AsyncRefreshSynchronizer(_Logger);
            }

            public async Task CheckConnectionAsync()
            {
                await CheckConnectionAsync(Url);
            }

            /// <summary>
            /// Trims trailing slashes and cancels the previous check. An empty URL first sets the
            /// rule's result to Success, yet the service is still asked. If a newer check has
            /// started by the time the answer arrives, the result is returned without touching the
            /// rule, validation or IsUrlReachable. CheckingConnection is always reset and IsValid
            /// re-raised. Exceptions are logged and rethrown.
            /// </summary>
            protected async Task<ConnectionCheckResult> CheckConnectionAsync(string url)
            {
                try
                {
                    url = url?.TrimEnd('/');

                    _UrlValidationCancellationTokenSource?.Cancel();

                    var token = _UrlValidationCancellationTokenSource = new CancellationTokenSource();
                    using (await _AsyncUrlValidationSynchronizer.GetRefreshContextAsync(100, false))
                    {
                        if (String.IsNullOrEmpty(url))
                            _ConnectedQualityUrlConnectionRule.LastConnectionCheckResult =
                                ConnectionCheckResult.Success;

                        CheckingConnection = true;

                        try
                        {
                            var result = await _ConnectedQualityService.IsUrlReachableAsync(url);

                            if (token.IsCancellationRequested) return result;

                            _ConnectedQualityUrlConnectionRule.LastConnectionCheckResult = result;

                            this.Validate(url, nameof(Url));

                            IsUrlReachable = result == ConnectionCheckResult.Success;
                            return result;
                        }
                        finally
                        {
                            CheckingConnection = false;
                            OnPropertyChanged(nameof(IsValid));
                        }
                    }
                }
                catch (Exception ex)
                {
                    _Logger.LogError(ex, "CQD Connectivity check failed unexpectedly");
                    throw;
                }
            }

            /// <summary>
            /// With Url empty, the name and reachability rules ignore empties, while the URL rule
            /// ignores them only when the new name is empty. For example, setting the name "A"
            /// while Url is "" stops the URL rule ignoring empties, and the explicit Url validation
            /// below then runs, so the empty URL is no longer ignored.
            /// </summary>
            protected virtual bool UpdateDisplayName(string value, [CallerMemberName] string propertyName = null)
            {
                _NameNotEmptyRule.IgnoreEmptyValues = String.IsNullOrEmpty(Url);
                _ConnectedQualityUrlConnectionRule.IgnoreEmptyValues = _NameNotEmptyRule.IgnoreEmptyValues;
                _UrlValidationRule.IgnoreEmptyValues = string.IsNullOrEmpty(value);

                var result = this.SetValidatedProperty(ref _DisplayName, value, true, propertyName);
                if (result)
                {
                    Data.DisplayName = value;
                    UpdateDataProperties();
                }

                if (string.IsNullOrEmpty(Url))
                    this.Validate(Url, nameof(Url));

                OnPropertyChanged(nameof(IsValid));

                return result;
            }

            /// <summary>
            /// The reachability rule's result is reset to Success so the previous URL's outcome
            /// does not fail the new text before its own check runs. An accepted value is trimmed
            /// and stored on Data, and a check is started without awaiting it. For "X/", _Url keeps
            /// "X/" while Data.Url becomes "X". A rejected value that leaves a Url error marks the
            /// entry unreachable.
            /// </summary>
            protected virtual bool UpdateUrlValue(string value, [CallerMemberName] string propertyName = null)
            {
                _UrlValidationRule.IgnoreEmptyValues = String.IsNullOrEmpty(DisplayName);
                _NameNotEmptyRule.IgnoreEmptyValues = String.IsNullOrEmpty(value);
                _ConnectedQualityUrlConnectionRule.LastConnectionCheckResult = ConnectionCheckResult.Success;
                _ConnectedQualityUrlConnectionRule.IgnoreEmptyValues = _NameNotEmptyRule.IgnoreEmptyValues;
                var result = this.SetValidatedProperty(ref _Url, value, true, propertyName);
                if (result)
                {
                    value = value?.TrimEnd('/');
                    Data.Url = value;
                    CheckConnectionAsync(value);
                }
                else if (Errors.Any(pair => pair.First == nameof(Url)))
                {
                    IsUrlReachable = false;
                }

                if (string.IsNullOrEmpty(DisplayName))
                    this.Validate(DisplayName, nameof(DisplayName));
                OnPropertyChanged(nameof(IsValid));

                return result;
            }

            protected void UpdateDataProperties()
            {
                OnPropertyChanged(nameof(DisplayName));
                OnPropertyChanged(nameof(Url));
            }

            /// <summary>
            /// The comparison is case-insensitive through ToUpperInvariant; an empty name, or a
            /// parent without entries, passes. The entry itself is skipped, so a name "Lab" fails
            /// only when another entry is named, say, "LAB". A pending new entry is not in the list
            /// and is compared against every entry.
            /// </summary>
            private bool IsNameNotUsed(string name)
            {
                var lowerValue = name?.ToUpperInvariant();
                return string.IsNullOrEmpty(lowerValue) ||
                       _Parent?.HasEntries != true ||
                       !_Parent.ConfiguredConnections.Any(entry =>
                           entry != this && entry.DisplayName.ToUpperInvariant()
                               .Equals(lowerValue, StringComparison.InvariantCulture));
            }

            /// <summary>
            /// Same rule as for names, applied to the URL text as typed. Trailing slashes are not
            /// trimmed here, so "X/" and "X" count as different.
            /// </summary>
            private bool IsUrlNotUsed(string url)
            {
                var lowerValue = url?.ToUpperInvariant();

                return string.IsNullOrEmpty(lowerValue) ||
                       _Parent?.HasEntries != true ||
                       !_Parent.ConfiguredConnections.Any(entry =>
                           entry != this && entry.Url.ToUpperInvariant()
                               .Equals(lowerValue,StringComparison.InvariantCulture));
            }

            public Guid Id => Data.Id;
            public string DisplayName
            {
                get => _DisplayName; 
                set => UpdateDisplayName(value, nameof(DisplayName));
            }

            public string Url
            {
                get => _Url; 
                set => UpdateUrlValue(value, nameof(Url));
            }

            public bool IsUrlReachable
            {
                get => _IsUrlReachable; 
                set => SetProperty(ref _IsUrlReachable, value);
            }

            public bool CheckingConnection
            {
                get => _CheckingConnection; 
                private set => SetProperty(ref _CheckingConnection, value);
            }

            /// <summary>
            /// True only with no validation errors, both fields filled in, no check running, and a
            /// successful last reachability result.
            /// </summary>
            public bool IsValid => Errors.Count == 0 && !String.IsNullOrEmpty(DisplayName) && !string.IsNullOrEmpty(Url) && !CheckingConnection && IsUrlReachable;

            /// <summary>
            /// The setter compares references and re-raises DisplayName and Url only when a
            /// different object is assigned.
            /// </summary>
            public ConnectedQualityEntryData Data
            {
                get => _Data;
                set
                {
                    if (_Data != value)
                    {
                        _Data = value;
                        UpdateDataProperties();
                    }
                }
            }
        }

        /// <summary>
        /// The pending new-connection input. It starts from an empty ConnectedQualityEntryData,
        /// which AddConnection later hands to the stored entry.
        /// </summary>
        internal class ConnectedQualitySettingsNewEntryViewModel : ConnectedQualitySettingsEntryViewModelBase,
            IConnectedQualitySettingsNewEntryUiContract
        {
            public ConnectedQualitySettingsNewEntryViewModel(IConnectedQualitySettingsStepItemUiContract parent,
               IConnectedQualityServiceContract connectedQualityService, ILoggerFactory loggerFactory) : base(parent,
                connectedQualityService, new ConnectedQualityEntryData(), loggerFactory)
            {
            }

            /// <summary>
            /// Called when the sibling list changes. Both fields are revalidated, and they are
            /// copied into Data only when both pass. A reachability check is started either way,
            /// without being awaited.
            /// </summary>
            internal void InvalidateInput()
            {
                var validUrl = this.Validate(Url, nameof(Url));
                var validDisplayName = this.Validate(DisplayName, nameof(DisplayName));

                if (validUrl && validDisplayName)
                {
                    Data.Url = Url;
                    Data.DisplayName = DisplayName;
                    UpdateDataProperties();
                }

                CheckConnectionAsync();
            }
        }
    }
}
