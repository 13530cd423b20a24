/*
 * View model for one maintenance status entry of installed software. A new instance is created for
 * each import and filled later through LazyInitialize with the status result, the installed
 * software item and the software. It exposes the result's name, status, fix option and message,
 * plus a primary action command that is enabled only while the software data service reports no
 * running adapter. Depending on the fix option, the action switches the installed software item's
 * tab, or asks the matching legacy software adapter to correct the system, posts a success or
 * error notification and refreshes the maintenance status. A weak listener on IsAdapterRunning
 * re-evaluates the command on the main thread.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(IMaintenanceStatusItemUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class MaintenanceStatusItemViewModel : UIViewModel, IMaintenanceStatusItemUiContract, ILazyInitialization<(IMaintenanceStatusResult, IInstalledSoftwareItemUiContract, ISoftware)>
    {
        readonly ISoftwareDataServiceContract _SoftwareDataService;
        readonly INotificationServiceContract _NotificationService;
        readonly IMainThreadServiceContract _MainThreadService;
        readonly DelegateCommand _PrimaryActionCommand;
        IMaintenanceStatusResult _MaintenanceStatusResult;
        ISoftware _Software;
        IInstalledSoftwareItemUiContract _InstalledSoftwareItem;
        bool _IsPrimaryActionRunning;
        readonly IUIWeakPropertyEventListener _SoftwareDataServiceEventListener;
        readonly ILogger<MaintenanceStatusItemViewModel> _Logger;

        [ImportingConstructor]
        public MaintenanceStatusItemViewModel(
            [Import] ISoftwareDataServiceContract softwareDataService,
            [Import] INotificationServiceContract notificationService,
            [Import] IUIWeakEventListenerService weakEventListenerService,
            [Import] IMainThreadServiceContract mainThreadService,
            [Import] ILoggerFactory loggerFactory
            )
        {
            _SoftwareDataService = softwareDataService;
            _NotificationService = notificationService;
            _MainThreadService = mainThreadService;
            // The can-execute check reads only IsAdapterRunning. It is re-evaluated when that
            // property changes and when IsPrimaryActionRunning changes.
            _PrimaryActionCommand = new DelegateCommand(OnPrimaryActionAsync, () => (!_SoftwareDataService.IsAdapterRunning));
            _SoftwareDataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
            // The handler is attached here, but events only arrive after LazyInitialize registers
            // the listener on the service.
            _SoftwareDataServiceEventListener.PropertyChanged += OnSoftwareDataServiceIsAdapterRunningPropertyChanged;
            _Logger = new Logger<MaintenanceStatusItemViewModel>(loggerFactory);
            _Logger.LogTrace("ViewModel is created");
        }

        #region Properties

        /// <summary>
        /// These properties read the status result directly, so they need LazyInitialize first;
        /// before it they throw a NullReferenceException.
        /// </summary>
        public string ResultName => _MaintenanceStatusResult.ResultName;
        public MaintenanceStatus Status => _MaintenanceStatusResult.Status;
        public MaintenanceFixOption FixOption => _MaintenanceStatusResult.FixOption;
        public string Message => _MaintenanceStatusResult.Message;
        public ICommand PrimaryActionCommand => _PrimaryActionCommand;

        public bool IsInitialized { get; private set; }

        public bool IsPrimaryActionRunning
        {
            get => _IsPrimaryActionRunning;
            private set
            {
                if (SetProperty(ref _IsPrimaryActionRunning, value))
                {
                    _PrimaryActionCommand.RaiseCanExecuteChanged();
                }
            }
        }

        #endregion

        #region Methods

        public void LazyInitialize((IMaintenanceStatusResult, IInstalledSoftwareItemUiContract, ISoftware) parameters)
        {
            // A second call is ignored even with different parameters, so the listener is
            // registered only once.
            if (IsInitialized)
            {
                return;
            }
            // The values are checked and stored in order. If a later one is null, the earlier ones
            // stay assigned but IsInitialized stays false, so a new call can retry.
            _MaintenanceStatusResult = parameters.Item1 ?? throw new ArgumentNullException(nameof(parameters), "MaintenanceStatusResult is null");
            _InstalledSoftwareItem = parameters.Item2 ?? throw new ArgumentNullException(nameof(parameters), "InstalledSoftwareItem is null");
            _Software = parameters.Item3 ?? throw new ArgumentNullException(nameof(parameters), "Software is null");

            _SoftwareDataServiceEventListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsAdapterRunning));
            IsInitialized = true;
            _Logger.LogTrace("ViewModel is lazy initialized");
        }

        void OnSoftwareDataServiceIsAdapterRunningPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The listener is registered for IsAdapterRunning only, so no name check is needed.
            // CheckAccessAndInvoke runs the raise on the main thread, whichever thread changed the
            // property.
            _MainThreadService.CheckAccessAndInvoke(() => { _PrimaryActionCommand.RaiseCanExecuteChanged(); });
        }

        /// <summary>
        /// Async void: an exception here, including the one for an unknown fix option, is not
        /// returned to the caller but caught and logged, and IsPrimaryActionRunning is reset in
        /// every case; one from the maintenance status refresh is logged by
        /// RefreshMaintenanceStatusAsync.
        /// </summary>
        async void OnPrimaryActionAsync()
        {
            // Set before the switch, so the flag stays true for the whole action, including while
            // the adapter call is awaited.
            IsPrimaryActionRunning = true;

            try
            {
                switch (FixOption)
                {
                    case MaintenanceFixOption.CheckUpdate:
                        // switch to applications tab
                        _InstalledSoftwareItem.SelectedTabIndex = 3;
                        break;

                    case MaintenanceFixOption.ResolveByTool:
                        // fix with software adapter and refresh maintenance status
                        await ResolveByToolAsync().ConfigureAwait(false);
                        break;

                    case MaintenanceFixOption.None:
                        break;

                    default:
                        throw new InvalidOperationException($"Unknown primary action: {FixOption}");
                }
            }
            catch (Exception exception)
            {
                _Logger.LogError(exception, "Failed to run the primary action {fixOption}", FixOption);
            }
            finally
            {
                // Resets the running flag on the UI thread for every option, including None, and
                // after a failure.
                await _MainThreadService.CheckAccessAndInvokeAsync(() =>
                {
                    // After the ConfigureAwait(false) awaits this code may run on a pool thread,
                    // so the flag is reset through the main thread service.
                    IsPrimaryActionRunning = false;
                }).ConfigureAwait(false);
            }
        }

        async Task ResolveByToolAsync()
        {
            // Searches a snapshot of SoftwareList for an entry that matches both name and major
            // version. If none matches, or its adapter is not an ILegacySoftwareAdapter, there is
            // no correction and no notification, but the status is still refreshed.
            var softwareAdapter = _SoftwareDataService.SoftwareList.ToArray()
                .FirstOrDefault(software => software.Name == _Software.Name && software.MajorVersion == _Software.MajorVersion)?.SoftwareAdapter as ILegacySoftwareAdapter;

            if (softwareAdapter != null)
            {
                ICorrectSystemResult correctSystemResult = await softwareAdapter.CorrectMaintenanceSystemAsync(_MaintenanceStatusResult.Fix).ConfigureAwait(false);
                // A null result counts as a failure. Example: a result with ResultStatusOk false
                // and an empty ErrorMessage shows the k_334 resource text; with a non-empty
                // message, that message is shown instead.
                if (correctSystemResult != null && correctSystemResult.ResultStatusOk)
                {
                    _NotificationService.AddNotification(new NotificationData(NotificationType.Success, new StringSerializableLocalizationData(ResultName),
                        new ResourcesSerializableLocalizationData(LocalizationKey.k_333_SystemWasModified), false), true);
                }
                else
                {
                    _NotificationService.AddNotification(new NotificationData(NotificationType.Error, new StringSerializableLocalizationData(ResultName),
                        string.IsNullOrEmpty(correctSystemResult?.ErrorMessage) ? new ResourcesSerializableLocalizationData(LocalizationKey.k_334_ErrorApplicationWasNotModified) :
                        new StringSerializableLocalizationData(correctSystemResult.ErrorMessage), false), true);
                }

            }

            // Runs after success, after failure and when no adapter was found. It does not run
            // when the adapter call throws, because that exception leaves the method first.
            await _InstalledSoftwareItem.RefreshMaintenanceStatusAsync().ConfigureAwait(false);
        }

        #endregion
    }
}
