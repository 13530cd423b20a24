/*
 * Drives the online/offline toggle for revoking the license of one activation id in the license
 * wizard. LazyInitialize stores the wizard and that id once and subscribes to wizard property
 * changes. Mode changes update IsOnline, and changes to ProductsToRevoke recompute
 * AnyLeaseLicenses and IsEnabled. The switch command asks the wizard to move to the opposite
 * revocation mode.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using static Zenlelio.WELVIREL.UI.UIViewModel<Zenlelio.WELVIREL.Suite.UiContracts.ISwitchOnlineOfflineRevocationSecondaryContentUiContract>;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

[ViewModelExport(typeof(ISwitchOnlineOfflineRevocationSecondaryContentUiContract))]
[System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
internal class SwitchOnlineOfflineRevocationSecondaryContentViewModel : UIViewModel, ISwitchOnlineOfflineRevocationSecondaryContentUiContract,
    ILazyInitialization<(ILicenseWizardEx LicenseWizard, string ActivationId)>
{
    private bool _IsEnabled = true;

    private ILicenseWizardEx _LicenseWizard;
    private bool _IsOnline;
    private string _ActivationId;
    private bool _AnyLeaseLicenses;

    public SwitchOnlineOfflineRevocationSecondaryContentViewModel()
    {
        this.SwitchBetweenOnlineOfflineCommand = new DelegateCommand(OnSwitchBetweenOnlineOffline);
    }

    /// <inheritdoc/>
    public void LazyInitialize((ILicenseWizardEx LicenseWizard, string ActivationId) parameters)
    {
        // Repeat calls are ignored, so the handler is attached only once and the first activation
        // id is kept.
        if (this.IsInitialized)
            return;

        this._LicenseWizard = parameters.LicenseWizard;
        this._LicenseWizard.PropertyChanged += this.OnLicenseWizardPropertyChanged;
        this._ActivationId = parameters.ActivationId;

        // SetMode runs first because UpdateIsEnabled reads IsOnline.
        this.SetMode();
        this.UpdateIsEnabled();

        this.IsInitialized = true;
    }

    private void OnSwitchBetweenOnlineOffline()
    {
        // Online toggles to offline revocation and anything else toggles to online revocation.
        this._LicenseWizard.SwitchWizardTo(this.IsOnline ? LicenseWizardMode.OfflineRevocation : LicenseWizardMode.OnlineRevocation);
    }

    private void OnLicenseWizardPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ILicenseWizardEx.LicenseWizardMode))
        {
            this.SetMode();
        }

        if (e.PropertyName == nameof(ILicenseWizardEx.ProductsToRevoke))
        {
            this.UpdateIsEnabled();
        }
    }

    private void SetMode()
    {
        // Only the two revocation modes change IsOnline; other modes keep the last value.
        this.IsOnline = this._LicenseWizard.LicenseWizardMode switch
        {
            LicenseWizardMode.OnlineRevocation => true,
            LicenseWizardMode.OfflineRevocation => false,
            _ => this.IsOnline,
        };
    }

    private void UpdateIsEnabled()
    {
        // Computed before IsEnabled, which reads it.
        this.AnyLeaseLicenses = this._LicenseWizard.ProductsToRevoke.Any(product => product.LockCriteria == LicenseLockCriteria.LockOnRemoteSessionLogon);
        // True only for a single product whose ActivationId matches this view's id, and with no
        // remote-session-logon product unless offline; for example, one matching lease product
        // while online gives false, and the same product while offline gives true.
        this.IsEnabled = this._LicenseWizard.ProductsToRevoke.Count == 1 && this._LicenseWizard.ProductsToRevoke[0].ActivationId == this._ActivationId && (!this.AnyLeaseLicenses || !this.IsOnline);
    }

    public bool IsEnabled
    {
        get => this._IsEnabled;
        private set => this.SetProperty(ref this._IsEnabled, value, nameof(this.IsEnabled));
    }

    public ICommand SwitchBetweenOnlineOfflineCommand { get; }

    public bool IsOnline
    {
        get => this._IsOnline;
        set => this.SetProperty(ref this._IsOnline,value, nameof(this.IsOnline));
    }

    /// <inheritdoc/>
    public bool IsInitialized { get; private set; }
    
    public bool AnyLeaseLicenses
    {
        get => this._AnyLeaseLicenses;
        private set => this.SetProperty(ref this._AnyLeaseLicenses, value, nameof(this.AnyLeaseLicenses));
    }
}
