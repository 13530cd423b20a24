/*
 * A wizard page view model that runs a license activation or an online revocation and mirrors its
 * progress, log and result. LazyInitialize must be called with the parent wizard and a manipulator
 * before the page is selected. It subscribes to the parent's property changes and to its log
 * collection. Selecting the page forward or directly rebuilds the product list and starts
 * StartActivationAsync. That method resets the parent's progress and log on the main thread,
 * awaits the manipulator, and writes the outcome back to the parent's ActionState. New log entries
 * either highlight the matching product row or set a global step text, and Dispose detaches the
 * handlers and disposes the rows.
 */
using System;
using System.Collections.Generic;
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
using ILoggerFactory = Microsoft.Extensions.Logging.ILoggerFactory;


namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

#nullable enable

/// <summary>
/// Non-shared creation gives each resolution its own instance, with its own parent subscriptions
/// and product list.
/// </summary>
[ViewModelExport(typeof(IActivateLicenseWizardItemUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class ActivateLicenseWizardItemViewModel : UIWizardItemViewModel, IActivateLicenseWizardItemUiContract, ILazyInitialization<(ILicenseWizardEx, ILicenseManipulator)>
{
    #region Fields

    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly IUIWeakEventListenerService _WeakEventListenerService;
    private readonly ILogger<ActivateLicenseWizardItemViewModel> _Logger;


    /// <summary>
    /// Stays null until LazyInitialize and is set back to null by Dispose; every member that uses
    /// _Parent! relies on being initialized.
    /// </summary>
    private ILicenseWizardEx? _Parent;
    private ILicenseManipulator? _LicenseManipulator;
    private bool _ShowDetails = true;
    private ILocalizationData? _CurrentStep;
    private IActivatedProductUiContract? _CurrentlyActivatedProduct;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ActivateLicenseWizardItemViewModel"/> class.
    /// </summary>
    [ImportingConstructor]
    public ActivateLicenseWizardItemViewModel([Import] IMainThreadServiceContract mainThreadService,
        [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
        [Import] IUIWeakEventListenerService weakEventListenerService,
        [Import] ILoggerFactory loggerFactory)
    {
        _MainThreadService = mainThreadService;
        _SimpleComponentModelService = simpleComponentModelService;
        _WeakEventListenerService = weakEventListenerService;

        Header = new ResourcesLocalizationData(LocalizationKey.Activation);
        ForwardHereButtonMode = EUIWizardButtonMode.Default;
        // A retry reruns the whole activation through StartActivationAsync, including clearing the
        // log and progress.
        RetryActivationCommand = new DelegateCommand(OnRetryActivationCommand);

        _Logger = new Logger<ActivateLicenseWizardItemViewModel>(loggerFactory);
        _Logger.LogTrace("ViewModel is created");
    }


    #endregion

    #region Methods

    public void LazyInitialize((ILicenseWizardEx, ILicenseManipulator) parameters)
    {
        // Repeated calls are ignored, so handlers are attached at most once and the first
        // parameters win; Dispose does not reset IsInitialized.
        if (IsInitialized)
        {
            return;
        }

        _LicenseManipulator = parameters.Item2;
        _Parent = parameters.Item1;
        // Both subscriptions keep this instance reachable from the parent until Dispose removes
        // them.
        _Parent.PropertyChanged += OnParentPropertyChanged;
        _Parent.Log.CollectionChanged += OnLogCollectionChanged;

        // Hide the header tab panel if we are in active, revoke or timelimit mode
        if (_Parent.LicenseWizardMode is LicenseWizardMode.Active
            or LicenseWizardMode.OnlineRevocation
            or LicenseWizardMode.TimeLimit)
        {
            IsTabPanelVisible = false;
        }

        // Set the text of the forward here button
        ForwardHereButtonText = _Parent.LicenseWizardMode == LicenseWizardMode.OnlineRevocation
            ? new ResourcesLocalizationData(LocalizationKey.Revoke)
            : new ResourcesLocalizationData(LocalizationKey.Activate);
        IsInitialized = true;
        _Logger.LogTrace("ViewModel is initialized");
    }

    public void Dispose()
    {
        if (_Parent is not null)
        {
            _Parent.PropertyChanged -= OnParentPropertyChanged;
            _Parent.Log.CollectionChanged -= OnLogCollectionChanged;
        }

        _Parent = null;
        // Product rows are disposed even when no parent was ever set.
        DisposeItemsToActivate();
    }

    public override Task<bool> OnSelectAsync(UIWizardItemViewModel? deselectedItem, EUIWizardNavigationType navigationType)
    {
        // Call the base function which includes the navigation logic
        var result = base.OnSelectAsync(deselectedItem, navigationType);

        // If the user navigates here with the-forward-here button or via the navigation panel, start the activation
        if (navigationType == EUIWizardNavigationType.Forward ||
            navigationType == EUIWizardNavigationType.Direct)
        {
            _Logger.LogDebug("Entered license activation page");
            // The rows are rebuilt before the run starts, so log entries arriving during
            // activation are matched against the current rows.
            InitializeProductList();
            // Clears any support content left over from an earlier failed run.
            SecondaryContent = null;
            // The returned task is not awaited, so selection completes with the base result while
            // activation continues in the background.
            StartActivationAsync().ConfigureAwait(false);
        }

        return result;
    }

    public override Task<bool> OnDeselectAsync(UIWizardItemViewModel? selectedItem, EUIWizardNavigationType navigationType)
    {
        // Call the base function which includes the navigation logic
        var result = base.OnDeselectAsync(selectedItem, navigationType);

        // Set the corresponding action state to NotAttempted, so on re-entry a new activation will be started
        if (navigationType == EUIWizardNavigationType.Backward)
        {
            // Only backward navigation resets the state; leaving forward keeps Successful or
            // Failed on the parent.
            _Parent!.ActionState = LicenseActionState.NotStarted;
        }

        return result;
    }

    private void InitializeProductList()
    {
        var activatableItems = _LicenseManipulator!.GetActivatableItems();
        _Logger.LogDebug("Generating product list with {count} items for activation", activatableItems.Count);
        // The old rows are disposed here, but ItemsToActivate keeps referencing them until the new
        // list is assigned below.
        DisposeItemsToActivate();

        var items = activatableItems.Select(activatable => new ActivatableProductViewModel(activatable, _Parent!, _MainThreadService, _WeakEventListenerService)).ToList();

        // Add a dummy entry at the end to display the overall license refresh activity log
        var refreshTitle = new ResourcesLocalizationData(LocalizationKey.RefityingLicenseActivity).GetLocalizedAndFormatted();
        // The refresh log identifier serves both as the entry's id and as its string id, so log
        // entries with that id can land on this row.
        var refreshEntry = new Activatable(LicenseJobContextLogIdentifiers.LicenseRefreshLogID, null, LicenseJobContextLogIdentifiers.LicenseRefreshLogID.ToString(), refreshTitle, null, LicenseLockCriteria.MachineBiosAndVolume);
        items.Add(new ActivatableProductViewModel(refreshEntry, _Parent!, _MainThreadService, _WeakEventListenerService));

        // ItemsToActivate is an auto property that raises no notification itself, hence the
        // explicit OnPropertyChanged below.
        ItemsToActivate = items;
        CurrentlyActivatedItem = null;
        OnPropertyChanged(nameof(ItemsToActivate));
    }

    private void DisposeItemsToActivate()
    {
        if (ItemsToActivate is not null)
        {
            foreach (var item in ItemsToActivate)
            {
                item.Dispose();
            }
        }
    }

    private void OnLogCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Runs on every log change, including Clear.
        var lastEntry = _Parent!.Log.LastOrDefault();

        // An empty log, such as right after Clear in StartActivationAsync, gives default and
        // resets both the highlighted row and the step text.
        if (lastEntry == default)
        {
            CurrentlyActivatedItem = null;
            CurrentStep = null;
            return;
        }

        // The message is localized with the fixed "en" culture for the log, whatever the UI
        // language is.
        _Logger.LogDebug("Activation message for {id}: {date} - {message} - {state}",
            lastEntry.Id, lastEntry.Date, lastEntry.Message.GetLocalizedAndFormatted(System.Globalization.CultureInfo.GetCultureInfo("en")), lastEntry.State);

        // Search for the activatable log entry and set the associated ViewModel as the currently active item.
        // This will cause the GUI to scroll to the correct entry.
        // If the id is empty, the message is a global one, which does not belong to a certain activatable.
        // In this case we display the message in the CurrentStep property which is shown beside the progress spinner.
        if (lastEntry.Id == Guid.Empty)
        {
            CurrentStep = lastEntry.Message;
        }
        else
        {
            // If no row has this id, the result is null and the highlight is cleared; CurrentStep
            // keeps its previous text in this branch.
            CurrentlyActivatedItem = ItemsToActivate!.FirstOrDefault(item => item.Guid == lastEntry.Id);
        }
    }

    /// <summary>
    /// An ICommand callback cannot return a task, hence async void; it retries every item the
    /// manipulator returns, not only the failed ones.
    /// </summary>
    private async void OnRetryActivationCommand()
    {
        _Logger.LogInformation("Retrying license activation for failed items");
        await StartActivationAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Notifications are marshalled to the main thread at ApplicationIdle priority because the
    /// parent may raise them from the background activation.
    /// </summary>
    private void OnParentPropertyChanged(object? sender, PropertyChangedEventArgs e) =>
        _MainThreadService.Invoke(() =>
            {
                switch (e.PropertyName)
                {
                    case nameof(ILicenseWizardEx.ActionState):
                        // Update the state of the viewmodel, since the parent's action state may have changed
                        OnPropertyChanged(nameof(ActivationState));
                        OnPropertyChanged(nameof(ActivationStateMessage));
                        break;

                    // Progress is matched by its ILicenseJobContext member name.
                    case nameof(ILicenseJobContext.Progress):
                        OnPropertyChanged(nameof(Progress));
                        break;
                }
            },
            MainThreadPriority.ApplicationIdle);

    /// <summary>
    /// The parent state must be reset before ManipulateAsync runs, so that the log handler and the
    /// bindings start from an empty log and zero progress.
    /// </summary>
    private async Task StartActivationAsync()
    {
        await _MainThreadService.InvokeAsync(() =>
        {
            // Reset the job context result and the log
            _Parent!.Progress = 0;
            _Parent.Log.Clear();

            _Parent.ActionState = LicenseActionState.InProgress;
        }, MainThreadPriority.ApplicationIdle);

        // The stopwatch scope ends when the method returns, so the completion message is logged
        // after the final main-thread update.
        using var _ = _Logger.LogInformationStopwatch("Starting license activation", Array.Empty<object>(), "License activation done", Array.Empty<object>());

        // Start the asynchronous license creation
        bool result = await _LicenseManipulator!.ManipulateAsync().ConfigureAwait(false);

        // Cleanup called functions from the main thread
        await _MainThreadService.InvokeAsync(() =>
        {
            // Setting ActionState fires OnParentPropertyChanged, which refreshes ActivationState
            // and ActivationStateMessage.
            _Parent!.ActionState = result ? LicenseActionState.Successful : LicenseActionState.Failed;
            CurrentlyActivatedItem = null;
            CurrentStep = null;
            // Support content is offered only after a failure; on success it is cleared.
            SecondaryContent = _Parent.ActionState == LicenseActionState.Failed
                ? _SimpleComponentModelService.GetContractedViewModel<ISupportSecondaryContentUiContract>()
                : null;
        }, MainThreadPriority.ApplicationIdle);
    }

    /// <summary>
    /// OnlineRevocation uses the revocation texts; every other wizard mode uses the activation
    /// texts.
    /// </summary>
    private ResourcesLocalizationData GetActivationStateMessage()
    {
        if (_Parent!.LicenseWizardMode == LicenseWizardMode.OnlineRevocation)
        {
            return GetRevocationStateText();
        }

        return GetActivationStateText();
    }

    private ResourcesLocalizationData? GetTitle()
    {
        if (_Parent!.LicenseWizardMode == LicenseWizardMode.OnlineRevocation)
        {
            return new ResourcesLocalizationData(LocalizationKey.RevokeLicenseInProgress);
        }

        return new ResourcesLocalizationData(LocalizationKey.LicenseActivation);
    }

    private ResourcesLocalizationData? GetActivationStateText()
    {
        // NotStarted and any other unlisted state map to null, so no message is shown.
        return ActivationState switch
        {
            LicenseActionState.InProgress => new ResourcesLocalizationData(LocalizationKey.LicenseActivationInformationInProgress),
            LicenseActionState.Failed => new ResourcesLocalizationData(LocalizationKey.LicenseActivationInformationFailed),
            LicenseActionState.Successful => new ResourcesLocalizationData(LocalizationKey.LicenseActivationInformationSucceeded),
            _ => null
        };
    }

    private ResourcesLocalizationData? GetRevocationStateText()
    {
        return ActivationState switch
        {
            LicenseActionState.InProgress => new ResourcesLocalizationData(LocalizationKey.RevokeLicenseInProgressText),
            LicenseActionState.Failed => new ResourcesLocalizationData(LocalizationKey.RevokeLicenseFailedText),
            LicenseActionState.Successful => new ResourcesLocalizationData(LocalizationKey.RevokeLicenseSucceededText),
            _ => null
        };
    }

    #endregion

    #region Properties

    /// <summary>
    /// These getters read the parent on every access; change notifications come only from
    /// OnParentPropertyChanged.
    /// </summary>
    public double Progress => _Parent!.Progress;

    /// <summary>
    /// Replaced only by InitializeProductList; it is null until the page is first selected.
    /// </summary>
    public IEnumerable<IActivatedProductUiContract>? ItemsToActivate { get; private set; }

    public IActivatedProductUiContract? CurrentlyActivatedItem
    {
        get => _CurrentlyActivatedProduct;
        set => SetProperty(ref _CurrentlyActivatedProduct, value);
    }

    public ILocalizationData? CurrentStep
    {
        get => _CurrentStep;
        private set => SetProperty(ref _CurrentStep, value);
    }

    public bool ShowDetails
    {
        get => _ShowDetails;
        set => SetProperty(ref _ShowDetails, value);
    }

    /// <summary>
    /// ActivationStateMessage builds a new localization object on each read.
    /// </summary>
    public LicenseActionState ActivationState => _Parent!.ActionState;
    public ILocalizationData? ActivationStateMessage => GetActivationStateMessage();

    public ICommand RetryActivationCommand { get; }

    public ILocalizationData? Title => GetTitle();

    public bool IsInitialized { get; private set; }

    #endregion
}
