/*
 * Drives the secondary content of the license activation wizard, with a toggle between online
 * activation and offline export and a button that switches to offline license-file import.
 * LazyInitialize must run once with the wizard before anything else, because every command and
 * handler reads the stored wizard. After that, wizard property changes keep IsOnline in step with
 * the wizard mode, and changes to the activatable-id collection enable or disable the toggle.
 * AnyLeaseLicenses is set whenever any product in the activatable ids locks on remote session
 * logon.
 */
using System.Collections.Specialized;
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using static Zenlelio.WELVIREL.UI.UIViewModel<Zenlelio.WELVIREL.Suite.UiContracts.ISwitchOnlineOfflineActivationSecondaryContentUiContract>;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

[ViewModelExport(typeof(ISwitchOnlineOfflineActivationSecondaryContentUiContract))]
[System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
internal class SwitchOnlineOfflineActivationSecondaryContentViewModel : UIViewModel, ISwitchOnlineOfflineActivationSecondaryContentUiContract,
    ILazyInitialization<(ILicenseWizardEx LicenseWizard, bool IsImportButtonVisible, bool IsSwitchVisible)>
{
    /// <summary>
    /// Starts true so the content is usable before initialization, and LazyInitialize sets it true
    /// again.
    /// </summary>
    private bool _IsEnabled = true;
    
    private ILicenseWizardEx _LicenseWizard;
    private bool _IsOnline;
    private bool _IsSwitchVisible;
    private bool _IsImportButtonVisible;
    private bool _AnyLeaseLicenses;

    public SwitchOnlineOfflineActivationSecondaryContentViewModel()
    {
        this.SwitchBetweenOnlineOfflineCommand = new DelegateCommand(OnSwitchBetweenOnlineOffline);
        this.ImportLicenseFileCommand = new DelegateCommand(OnImportLicenseFile);
    }

    /// <inheritdoc/>
    public void LazyInitialize((ILicenseWizardEx LicenseWizard, bool IsImportButtonVisible, bool IsSwitchVisible) parameters)
    {
        // A second call returns early, so the wizard events are subscribed only once and the first
        // parameters win.
        if (this.IsInitialized)
            return;

        this._LicenseWizard = parameters.LicenseWizard;
        this._LicenseWizard.ActivatableIds.CollectionChanged += this.OnActivatableIdsCollectionChanged;
        this._LicenseWizard.PropertyChanged += this.OnLicenseWizardPropertyChanged;
        this.IsImportButtonVisible = parameters.IsImportButtonVisible;
        this.IsSwitchVisible = parameters.IsSwitchVisible;

        // Syncs IsOnline with the wizard's current mode; any mode other than the two handled ones
        // leaves it false here.
        this.SetMode();
        this.IsEnabled = true;

        this.IsInitialized = true;
    }
    
    private void OnImportLicenseFile()
    {
        this._LicenseWizard.SwitchWizardTo(LicenseWizardMode.OfflineActivationImport);
    }

    private void OnActivatableIdsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // A null collection makes the comparison false, so it takes the else branch just like an
        // empty one.
        if (this._LicenseWizard.ActivatableIds?.Count > 0)
        {
            this.IsEnabled = false;

            // Products from all ids are flattened, and ids with no ExtendedInfo or Products
            // contribute nothing; for example, two ids with one remote-session-logon product give
            // true.
            this.AnyLeaseLicenses = this._LicenseWizard.ActivatableIds
                .SelectMany(aid => aid.ExtendedInfo?.Products ?? [])
                .Any(product => product.LockCriteria == LicenseLockCriteria.LockOnRemoteSessionLogon);
        }
        else
        {
            this.IsEnabled = true;
            this.AnyLeaseLicenses = false;
        }
    }

    private void OnSwitchBetweenOnlineOffline()
    {
        // Online mode toggles to offline export and any other state toggles to online activation;
        // the wizard's mode change then feeds back through SetMode.
        this._LicenseWizard.SwitchWizardTo(this.IsOnline ? LicenseWizardMode.OfflineActivationExport : LicenseWizardMode.OnlineActivation);
    }

    private void OnLicenseWizardPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ILicenseWizardEx.LicenseWizardMode))
        {
            this.SetMode();
        }
        
        if (e.PropertyName == nameof(ILicenseWizardEx.AddingActivationCode))
        {
            // Enabled only when no code is being added and there are no activatable ids; for
            // example, not adding with 0 ids gives true, while not adding with 2 ids gives false.
            this.IsEnabled = !this._LicenseWizard.AddingActivationCode && !(this._LicenseWizard.ActivatableIds?.Count > 0);
        }
    }

    private void SetMode()
    {
        // Modes other than online activation and offline export, such as the import mode, keep the
        // previous value, so the toggle remembers its last side.
        this.IsOnline = this._LicenseWizard.LicenseWizardMode switch
        {
            LicenseWizardMode.OnlineActivation => true,
            LicenseWizardMode.OfflineActivationExport => false,
            _ => this.IsOnline,
        };
    }

    public bool IsEnabled
    {
        get => this._IsEnabled;
        private set => this.SetProperty(ref this._IsEnabled, value, nameof(this.IsEnabled));
    }

    public ICommand SwitchBetweenOnlineOfflineCommand { get; }

    public ICommand ImportLicenseFileCommand { get; }

    public bool IsOnline
    {
        get => this._IsOnline;
        set => this.SetProperty(ref this._IsOnline,value, nameof(this.IsOnline));
    }

    public bool IsImportButtonVisible
    {
        get => this._IsImportButtonVisible;
        private set => this.SetProperty(ref this._IsImportButtonVisible, value, nameof(this.IsImportButtonVisible));
    }

    public bool IsSwitchVisible
    {
        get => this._IsSwitchVisible;
        private set => this.SetProperty(ref this._IsSwitchVisible,value, nameof(this.IsSwitchVisible));
    }

    /// <inheritdoc/>
    public bool IsInitialized { get; private set; }

    public bool AnyLeaseLicenses
    {
        get => this._AnyLeaseLicenses;
        private set => this.SetProperty(ref this._AnyLeaseLicenses, value, nameof(this.AnyLeaseLicenses));
    }
}
