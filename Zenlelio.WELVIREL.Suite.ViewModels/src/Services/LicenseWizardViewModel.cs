/*
 * Drives a license wizard for online or offline activation, revocation and response-file import,
 * and acts as the shared job context that its wizard items and license jobs read and write. The
 * constructor checks its dependencies and may turn an online mode into its offline counterpart. It
 * then calls SwitchWizardTo, which clears the shared state, fetches a fresh item list for the mode
 * from the items provider, disposes the old items and swaps the new ones in. Job progress is
 * reported through ActionState, Progress and Log. Each change of ActionState refreshes the finish
 * button's text and whether it is enabled.
 */
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Extensions;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Microsoft.Extensions.Logging;

/// <summary>
/// Implements several job-context interfaces so that one instance can be handed to every license
/// job, which then shares the same activatable ids, lock criteria, directories and log.
/// </summary>
internal class LicenseWizardViewModel : UIWizardViewModel<UIWizardItemViewModel>, ILicenseWizardEx, IRevokeAndUninstallLicenseJobContext,
    IExportActivationInformationLicenseJobContext, IImportActivatedInformationAndInstallLicenseJobContext, IActivateAndInstallLicenseJobContext,
    IExportRevocationInformationAndUninstallLicenseJobContext
{
    #region Private Fields

    private readonly string? _ActivationId;
    private readonly string? _EntitlementId;
    /// <summary>
    /// Ids given by the caller; only OnlineAutomaticActivation mode copies them into
    /// ActivatableIds.
    /// </summary>
    private readonly IReadOnlyList<ILicenseActivatableId>? _AutomaticActivatableIds;
    private readonly ISuiteDialogServiceContract _DialogService;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    /// <summary>
    /// Builds the item list for each wizard mode and receives this instance as the context for
    /// those items.
    /// </summary>
    private readonly ILicenseWizardItemsProvider _LicenseActivationWizardItemsProvider;
    private IThreadSafeObservableCollection<ILicenseActivatableId> _ActivatableIds;
    private double _Progress;
    private LicenseActionState _ActivationState;
    private string _DongleLockCriteriaTargetId;
    private LicenseWizardMode _LicenseWizardMode;
    private string _ExportDirectory;
    private LicenseLockCriteria _LockCriteria;
    private IList<ILicenseProduct> _RevocableProducts;
    private IReadOnlyList<(Guid Id, string fileName)> _ImportFileNames;
    private readonly ILogger<LicenseWizardViewModel> _Logger;
    private bool _AddingActivationCode;
    #endregion

    public LicenseWizardViewModel(LicenseWizardMode mode, ISuiteDialogServiceContract dialogService, IEnvironmentServiceContract environmentService,
        ILicenseWizardItemsProvider licenseLicenseActivationWizardItemsProvider, ILoggerFactory loggerFactory, bool isOnline, string? activationId = null, string? entitlementId = null, IReadOnlyList<ILicenseActivatableId>? automaticActivatableIds = null)
    {
        _ActivatableIds = new ThreadSafeObservableCollection<ILicenseActivatableId>();
        _DongleLockCriteriaTargetId = string.Empty;
        _RevocableProducts = new List<ILicenseProduct>();
        this._DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        this._EnvironmentService = environmentService ?? throw new ArgumentNullException(nameof(environmentService));
        this._LicenseActivationWizardItemsProvider = licenseLicenseActivationWizardItemsProvider ??
                                                     throw new ArgumentNullException(nameof(licenseLicenseActivationWizardItemsProvider));
        _Logger = new Logger<LicenseWizardViewModel>(loggerFactory);
        Log = new ThreadSafeObservableCollection<LicenseJobContextLogEntry>();
        // SwitchWizardTo sets Title again for the final mode, so this first value is overwritten
        // before the constructor ends.
        Title = isOnline
            ? new ResourcesLocalizationData(LocalizationKey.String514)
            : new ResourcesLocalizationData(LocalizationKey.String598);
        this.IsFinishForwardButtonVisible = true;
        IsOnline = isOnline;
        // Without a connection the online modes fall back to their offline forms: OnlineActivation
        // becomes OfflineActivationExport and OnlineRevocation becomes OfflineRevocation. Other
        // modes pass through unchanged.
        if (mode == LicenseWizardMode.OnlineActivation && !isOnline)
        {
            mode = LicenseWizardMode.OfflineActivationExport;
        }
        else if (mode == LicenseWizardMode.OnlineRevocation && !isOnline)
        {
            mode = LicenseWizardMode.OfflineRevocation;
        }
        // These fields have to be set before SwitchWizardTo, because the revocation and automatic
        // modes pass them on or read them while building items.
        this._ActivationId = activationId;
        this._EntitlementId = entitlementId;
        this._AutomaticActivatableIds = automaticActivatableIds;

        SwitchWizardTo(mode);
        _Logger.LogTrace("ViewModel created");
    }

    /// <summary>
    /// Returns false to keep the window open.
    /// </summary>
    public override Boolean OnClosing()
    {
        // A request-file item, if there is one, makes the closing decision on its own, and the
        // in-progress check below is then skipped.
        if (Items.FirstOrDefault(i => i is IGenerateRequestFileWizardItemUiContract) is IGenerateRequestFileWizardItemUiContract firstItem)
        {
            return firstItem.OnClosing();
        }
        if (ActionState == LicenseActionState.InProgress)
        {
            _DialogService.ShowUIMessageBox(ResourcesLocalization.Localize(LocalizationKey.CloseLicenseWizardText), ResourcesLocalization.Localize(LocalizationKey.CloseLicenseWizardText), EUIMessageBoxButton.OK, EUIMessageBoxIcon.WARNING);
            return false;
        }
        return base.OnClosing();
    }

    #region ILicenseWizard implementation

    public IReadOnlyList<Activatable> GetActivatableItems()
    {
        // Flattens every activatable id into activatable entries. For example, an id whose
        // ExtendedInfo lists three products, two of them marked Activate, yields two entries,
        // while an id without ExtendedInfo yields exactly one.
        var activatables = ActivatableIds
            .SelectMany(activatable =>
            {
                if (activatable.ExtendedInfo != null)
                {
                    return activatable.ExtendedInfo.Products
                        .Where(product => product.Activate)
                        .Select(product => new Activatable(
                            product.Guid,
                            activatable, 
                            product.Id,
                            product.Name,
                            product.DisplayVersion,
                            product.LockCriteria
                        ));

                }

                // Without product details the id serves as both product id and name, and a fresh
                // Guid identifies the entry. Thales ids take the wizard's current LockCriteria,
                // and all other technologies take None.
                return activatable.Technology == LicenseTechnology.Thales ? [new Activatable(Guid.NewGuid(), activatable, activatable.Id, activatable.Id, null, this.LockCriteria)] : [new Activatable(Guid.NewGuid(), activatable, activatable.Id, activatable.Id, null, LicenseLockCriteria.None)];
            })
            .ToList();

        return activatables;
    }

    #endregion

    #region ILicenseWizard methods

    /// <summary>
    /// Also used to move between modes while the wizard is open, and every switch starts from a
    /// reset state with a new Id.
    /// </summary>
    public void SwitchWizardTo(LicenseWizardMode newWizardMode)
    {
        this._Logger.LogDebug($"Switching wizard from {{oldMode}} to mode {{newMode}}", this.LicenseWizardMode, newWizardMode);
        // Runs before the new items are built, so anything the provider or the automatic ids add
        // afterwards is not cleared.
        this.ResetWizard();
        this.LicenseWizardMode = newWizardMode;

        IReadOnlyList<UIWizardItemViewModel> items;
        switch (newWizardMode)
        {
            case LicenseWizardMode.OnlineActivation:
                items = this._LicenseActivationWizardItemsProvider.ProvideOnlineActivationWizardItems(this).ToArray();
                this.Title = new ResourcesLocalizationData(LocalizationKey.String514);
                break;
            case LicenseWizardMode.OfflineActivationExport:
                items = this._LicenseActivationWizardItemsProvider.ProvideOfflineActivationExportWizardItems(this).ToArray();
                this.Title = new ResourcesLocalizationData(LocalizationKey.String598);
                break;
            case LicenseWizardMode.OfflineActivationImport:
                items = this._LicenseActivationWizardItemsProvider.ProvideResponseFileImportWizardItems(this).ToArray();
                this.Title = new ResourcesLocalizationData(LocalizationKey.ResponseFileImport);
                break;
            case LicenseWizardMode.OnlineRevocation:
                items = this._LicenseActivationWizardItemsProvider.ProvideOnlineRevocationWizardItems(this, this._ActivationId, this._EntitlementId).ToArray();
                this.Title = new ResourcesLocalizationData(LocalizationKey.String704);
                break;
            case LicenseWizardMode.OfflineRevocation:
                items = this._LicenseActivationWizardItemsProvider.ProvideOfflineRevocationWizardItems(this, this._ActivationId).ToArray();
                this.Title = new ResourcesLocalizationData(LocalizationKey.String839);
                break;
            case LicenseWizardMode.OnlineAutomaticActivation:
                items = this._LicenseActivationWizardItemsProvider.ProvideOnlineAutomaticActivationWizardItems(this).ToArray();
                this.Title = new ResourcesLocalizationData(LocalizationKey.String514);
                // Runs after ResetWizard has emptied ActivatableIds, so the automatic ids are the
                // only entries present.
                foreach (var activatableId in this._AutomaticActivatableIds)
                {
                    ActivatableIds.Add(activatableId);
                }
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(newWizardMode), newWizardMode, null);
        }

        // At this point Items still holds the previous mode's items. They and their secondary
        // content are disposed before being replaced, and the new items were already created
        // above.
        foreach (var item in this.Items)
        {
            (item as IDisposable)?.Dispose();
            (item.SecondaryContent as IDisposable)?.Dispose();
        }

        this.Id = Guid.NewGuid();
        // Replaces the items and selects the first new one; an empty list passes null as the
        // selection.
        this.ReplaceItemsAsync([.. items], items.FirstOrDefault());

        this.UpdateFinishButton();
    }

    #endregion

    private void ResetWizard()
    {
        this._Logger.LogDebug("Resetting license wizard settings");

        ActionState = LicenseActionState.NotStarted;
        Progress = 0;
        Log.Clear();
        ActivatableIds.Clear();
        DongleLockCriteriaTargetId = string.Empty;
        // The export directory falls back to the user's desktop after every reset.
        ExportDirectory = _EnvironmentService.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        LockCriteria = LicenseLockCriteria.None;
        ImportFileNames = [];
    }

    private void UpdateFinishButton()
    {
        FinishForwardButtonText = GetFinishButtonText();
        RaiseGetCanFinishChanged();
    }

    /// <summary>
    /// The checks run in order, so a successful action overrides the text for the offline export
    /// and offline revocation modes.
    /// </summary>
    private ResourcesLocalizationData GetFinishButtonText()
    {
        if (ActionState == LicenseActionState.Successful)
        {
            return new ResourcesLocalizationData(LocalizationKey.String491);
        }
        if (_LicenseWizardMode is LicenseWizardMode.OfflineActivationExport or LicenseWizardMode.OfflineRevocation)
        {
            return new ResourcesLocalizationData(LocalizationKey.String654);
        }
        return new ResourcesLocalizationData(LocalizationKey.String492);
    }

    #region Properties Implementation of ILicenseWizard

    public Boolean IsOnline { get; }

    public Guid Id { get; private set; }

    public Double Progress
    {
        get => this._Progress;
        set => this.SetProperty(ref this._Progress, value);
    }

    public IThreadSafeObservableCollection<LicenseJobContextLogEntry> Log { get; }

    public LicenseActionState ActionState
    {
        get => this._ActivationState;
        set
        {
            // SetProperty reports whether the value changed, so the finish button is refreshed
            // only on a real state change.
            if (this.SetProperty(ref this._ActivationState, value))
            {
                this.UpdateFinishButton();
            }
        }
    }

    public IThreadSafeObservableCollection<ILicenseActivatableId> ActivatableIds
    {
        get => this._ActivatableIds;
        set => this.SetProperty(ref this._ActivatableIds, value);
    }

    public IList<ILicenseProduct> ProductsToRevoke
    {
        get => this._RevocableProducts;
        set => this.SetProperty(ref this._RevocableProducts, value);
    }

    public String DongleLockCriteriaTargetId
    {
        get => this._DongleLockCriteriaTargetId;
        set => this.SetProperty(ref this._DongleLockCriteriaTargetId, value);
    }

    public LicenseWizardMode LicenseWizardMode
    {
        get => this._LicenseWizardMode;
        private set => this.SetProperty(ref this._LicenseWizardMode, value);
    }

    public String ExportDirectory
    {
        get => this._ExportDirectory;
        set => this.SetProperty(ref this._ExportDirectory, value);
    }

    public LicenseLockCriteria LockCriteria
    {
        get => this._LockCriteria;
        set => this.SetProperty(ref this._LockCriteria, value);
    }

    public IReadOnlyList<(Guid Id, String fileName)> ImportFileNames
    {
        get => this._ImportFileNames;
        set => this.SetProperty(ref this._ImportFileNames, value);
    }

    public Boolean AddingActivationCode
    {
        get => this._AddingActivationCode;
        set => this.SetProperty(ref this._AddingActivationCode, value);
    }
    #endregion

    /// <summary>
    /// Finishing is possible only once a job has left NotStarted and InProgress. The ActionState
    /// setter raises the change notification for this.
    /// </summary>
    protected override Boolean GetCanFinish() => ActionState != LicenseActionState.NotStarted && ActionState != LicenseActionState.InProgress;
}
