/*
 * Offers one maintenance fix option for an installed software item as a command. LazyInitialize
 * stores the item, the software and the option, derives a display name from the option, and
 * registers a weak listener on the data service's IsAdapterRunning. Running the command finds the
 * matching entry in the data service's software list and asks its legacy adapter to apply the fix.
 * It then posts an info or error notification and refreshes the item's maintenance status.
 * IsRunning blocks re-entry during a run and, together with IsAdapterRunning, decides whether the
 * command can run.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    /// <summary>
    /// With the NonShared creation policy, every import gets a fresh instance, so each fix option
    /// keeps its own IsRunning state.
    /// </summary>
    [ViewModelExport(typeof(IMaintenanceCorrectSystemItemUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class MaintenanceCorrectSystemItemViewModel : UIViewModel, IMaintenanceCorrectSystemItemUiContract, ILazyInitialization<(string fixOption, IInstalledSoftwareItemUiContract, ISoftware)>
    {
        private readonly ISoftwareDataServiceContract _SoftwareDataService;
        private readonly INotificationServiceContract _NotificationService;
        private readonly IMainThreadServiceContract _MainThreadService;
        /// <summary>
        /// Created in the constructor and never replaced. Its predicate is re-evaluated from the
        /// IsRunning setter and from the adapter listener.
        /// </summary>
        private readonly DelegateCommand _CorrectSystemCommand;
        private IInstalledSoftwareItemUiContract _InstalledSoftwareItem;
        private ISoftware _Software;
        private bool _IsRunning;
        private readonly IUIWeakPropertyEventListener _SoftwareDataServiceEventListener;
        private readonly ILogger<MaintenanceCorrectSystemItemViewModel> _Logger;

        /// <summary>
        /// Creates a new instance of <see cref="MaintenanceCorrectSystemItemViewModel"/>.
        /// </summary>
        [ImportingConstructor]
        public MaintenanceCorrectSystemItemViewModel([Import] ISoftwareDataServiceContract softwareDataService, [Import] INotificationServiceContract notificationService, [Import] IUIWeakEventListenerService weakEventListenerService, [Import] IMainThreadServiceContract mainThreadService, [Import] ILoggerFactory loggerFactory)
        {
            _SoftwareDataService = softwareDataService;
            _NotificationService = notificationService;
            _MainThreadService = mainThreadService;
            // The command can run only when this item has no run in progress and the data service
            // reports no adapter running.
            _CorrectSystemCommand = new DelegateCommand(OnCorrectSystemAsync, () => !IsRunning && !_SoftwareDataService.IsAdapterRunning);
            _SoftwareDataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _SoftwareDataServiceEventListener.PropertyChanged += OnSoftwareDataServiceIsRunningPropertyChanged;
            _Logger = loggerFactory.CreateLogger<MaintenanceCorrectSystemItemViewModel>();
            _Logger.LogTrace("ViewModel is created");
        }

        /// <inheritdoc/>
        public void LazyInitialize((string fixOption, IInstalledSoftwareItemUiContract, ISoftware) parameters)
        {
            // A repeated call is ignored, so the first item, software and option are kept.
            if (IsInitialized)
            {
                return;
            }

            // The checks run in order (item, then software, then option) and throw before the
            // listener is registered, so a failed call leaves the instance uninitialized.
            _InstalledSoftwareItem = parameters.Item2 ?? throw new ArgumentNullException(nameof(parameters), "InstalledSoftwareItem is null");
            _Software = parameters.Item3 ?? throw new ArgumentNullException(nameof(parameters), "Software is null");
            FixOption = parameters.fixOption ?? throw new ArgumentNullException(nameof(parameters), "FixOption is null");
            _SoftwareDataServiceEventListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsAdapterRunning));
            // Name is fixed here and is used as the title of every notification this item posts.
            Name = GetTextForFixOption(FixOption);
            IsInitialized = true;
            _Logger.LogTrace("ViewModel is lazy initialized");
        }

        private void OnSoftwareDataServiceIsRunningPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // There is no property name check here, so every change the listener forwards
            // re-evaluates the command on the main thread at background priority.
            _MainThreadService.CheckAccessAndInvoke(() =>
            {
                _CorrectSystemCommand.RaiseCanExecuteChanged();
            }, MainThreadPriority.Background);
        }

        /// <summary>
        /// async void: an exception from the adapter or the refresh is caught and logged here, and
        /// IsRunning is reset in every case, so the command is enabled again.
        /// </summary>
        private async void OnCorrectSystemAsync()
        {
            // The list is copied with ToArray before searching. The match needs both the same name
            // and the same major version, and the adapter must be an ILegacySoftwareAdapter.
            var legacySoftwareAdapter = _SoftwareDataService.SoftwareList.ToArray().FirstOrDefault(software => software.Name == _Software.Name && software.MajorVersion == _Software.MajorVersion)?.SoftwareAdapter as ILegacySoftwareAdapter;
            if (legacySoftwareAdapter == null)
            {
                // Returns without touching IsRunning or posting any notification when no matching
                // legacy adapter is found.
                return;
            }

            // Set before the first await, so the command is disabled for the whole run.
            IsRunning = true;
            try
            {
                var result = await legacySoftwareAdapter.CorrectMaintenanceSystemAsync(FixOption).ConfigureAwait(false);
                // A null result is treated as a failure and takes the error branch.
                if (result != null && result.ResultStatusOk)
                {
                    _NotificationService.AddNotification(new NotificationData(NotificationType.Info, new StringSerializableLocalizationData(Name.GetLocalizedAndFormatted(CultureInfo.CurrentCulture)), new ResourcesSerializableLocalizationData(LocalizationKey.SYSTEM_STATUS_CORRECTED), false), true);
                }
                else
                {
                    ISerializableLocalizationData resultMessage;
                    // Covers both a null result and an empty message. For example, a failed result
                    // with an empty ErrorMessage shows the generic retry-or-contact-support text
                    // instead of a blank line.
                    if (string.IsNullOrEmpty(result?.ErrorMessage))
                    {
                        resultMessage = new ResourcesSerializableLocalizationData(LocalizationKey.ACTION_NOT_COMPLETED__PLEASE_RETRY_OR_CONTACT_ZENLELIO_SUPPORT);
                    }
                    else
                    {
                        resultMessage = new StringSerializableLocalizationData(result.ErrorMessage);
                    }

                    _NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error, new StringSerializableLocalizationData(Name.GetLocalizedAndFormatted(CultureInfo.CurrentCulture)), resultMessage, context: NotificationContext.Maintenance, reason: NotificationReason.CorrectSystemFailed), removeNotificationToastItemAutomatically: true);
                }

                // Runs after either notification. An exception here is caught and logged just like
                // one from the adapter.
                await _InstalledSoftwareItem.RefreshMaintenanceStatusAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                _Logger.LogError(exception, "Failed to correct the system with fix option {fixOption}", FixOption);
            }
            finally
            {
                // Because of ConfigureAwait(false), this code may resume off the UI thread, so the
                // reset is marshalled back to the main thread before the command is re-evaluated.
                await _MainThreadService.CheckAccessAndInvokeAsync(() =>
                {
                    IsRunning = false;
                }, MainThreadPriority.Background).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The two listed option strings map to resource keys. Any other option, including an
        /// unknown one, is shown as its raw text.
        /// </summary>
        private static ISerializableLocalizationData GetTextForFixOption(string fixOption)
        {
            switch (fixOption)
            {
                case "RESET_USB":
                    return new ResourcesSerializableLocalizationData(LocalizationKey.MISSING_COMPONENT_USB_RESET);
                case "RESET_CT_FIREWALL":
                    return new ResourcesSerializableLocalizationData(LocalizationKey.MISSING_COMPONENT_FIREWALL_EXCEPTION);
                default:
                    return new StringSerializableLocalizationData(fixOption);
            }
        }

        /// <inheritdoc/>
        public ILocalizationData Name { get; private set; }

        /// <inheritdoc/>
        public string FixOption { get; private set; }

        /// <inheritdoc/>
        public ICommand CorrectSystemCommand => _CorrectSystemCommand;

        /// <inheritdoc/>
        public bool IsRunning
        {
            get => _IsRunning;
            private set
            {
                // The command is re-evaluated only when SetProperty reports that the value
                // actually changed.
                if (SetProperty(ref _IsRunning, value, nameof(IsRunning)))
                {
                    _CorrectSystemCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <inheritdoc/>
        public bool IsInitialized { get; private set; }
    }
}
