/*
 * One row of the license assignment list: it shows an activatable's name, version and id, plus
 * what its license will be bound to, either the machine name or a selected dongle. Lock criteria
 * come from the activatable itself in NoLicense mode and from the wizard in other modes. It
 * listens to property changes on both the wizard and the license service. It re-raises the
 * validity, source and icon notifications on the main thread so that bindings re-read the computed
 * getters. Only dongle-bound rows are validated, and reading IsValid also updates ValidationError.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

#nullable enable

internal class AssignLicenseActivatableIdViewModel : UIViewModel, IAssignLicenseProductUiContract
{
    #region Fields

    private readonly Activatable _Activatable;
    private readonly ILicenseWizardEx _Parent;
    private readonly ILicenseServiceContract _LicenseService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly string _MachineName;
    /// <summary>
    /// When this is false, ValidationError stays null even for invalid dongle rows; only the
    /// IsValid result reflects the problem.
    /// </summary>
    private readonly bool _ShowErrorToolTip;
    private ILocalizationData? _ValidationError;

    #endregion

    #region Constructors

    public AssignLicenseActivatableIdViewModel(Activatable activatable,
        ILicenseWizardEx parent,
        ILicenseServiceContract licenseService,
        IMainThreadServiceContract mainThreadService,
        string machineName,
        bool showErrorToolTip = false)
    {
        _ShowErrorToolTip = showErrorToolTip;
        _Activatable = activatable;
        _Parent = parent;
        _LicenseService = licenseService;
        _MainThreadService = mainThreadService;
        _MachineName = machineName;

        Name = activatable.Name;
        DisplayVersion = activatable.DisplayVersion;
        Id = activatable.Id;

        parent.PropertyChanged += OnParentPropertyChanged;
        // The same handler serves both sources; it checks only the property name, not the sender.
        _LicenseService.PropertyChanged += OnParentPropertyChanged;
    }

    #endregion

    #region Methods

    public void Dispose()
    {
        _Parent.PropertyChanged -= OnParentPropertyChanged;
        _LicenseService.PropertyChanged -= OnParentPropertyChanged;
    }

    /// <summary>
    /// The task from InvokeAsync is discarded, so the notifications are raised later on the main
    /// thread.
    /// </summary>
    private void OnParentPropertyChanged(object? sender, PropertyChangedEventArgs e) =>
        _MainThreadService.InvokeAsync(() =>
            {
                // Changes to the dongle selection or the dongle list affect validity, source and
                // icon, but not the lock criteria.
                if (e.PropertyName is nameof(ILicenseActivationWizardUiContract.DongleLockCriteriaTargetId)
                    or nameof(ILicenseActivationWizardUiContract.Dongles))
                {
                    OnPropertyChanged(nameof(IsValid));
                    OnPropertyChanged(nameof(ActivationSource));
                    OnPropertyChanged(nameof(ActivationSourceIcon));
                }

                if (e.PropertyName is nameof(ILicenseActivationWizardUiContract.LockCriteria))
                {
                    OnPropertyChanged(nameof(IsValid));
                    OnPropertyChanged(nameof(LockCriteria));
                    OnPropertyChanged(nameof(ActivationSource));
                    OnPropertyChanged(nameof(ActivationSourceIcon));
                }
            },
            MainThreadPriority.ApplicationIdle);

    /// <summary>
    /// A getter with a side effect: every IsValid read recomputes ValidationError. For example,
    /// with criteria Dongle and a target id "A" while the service lists only "B", the result is
    /// false. A null LockCriteria is not Dongle, so the row counts as valid.
    /// </summary>
    private bool Validate()
    {
        // Dongle
        if (LockCriteria != LicenseLockCriteria.Dongle)
        {
            ValidationError = null;
            return true;
        }

        // The user has to select a dongle
        bool success = !string.IsNullOrWhiteSpace(_Parent.DongleLockCriteriaTargetId) &&
                       _LicenseService.Dongles.Contains(_Parent.DongleLockCriteriaTargetId, StringComparer.InvariantCulture);
        // The formatter delegate calls GetActivationSource when the message is formatted, so the
        // text reflects the selection at that moment.
        ValidationError = _ShowErrorToolTip && !success ? new ResourcesLocalizationData(LocalizationKey.PleaseSelectADongleInTheTablePane, _ => GetActivationSource()) : null;
        return success;
    }

    private Enum GetActivationSourceIcon()
    {
        // In case the activation criteria is not Dongle we use the machine name for the license
        if (LockCriteria != LicenseLockCriteria.Dongle)
        {
            return SuiteIcons.Pc;
        }

        // Dongle is not yet selected
        return string.IsNullOrWhiteSpace(_Parent.DongleLockCriteriaTargetId) ? SuiteIcons.WarningRound : SuiteIcons.Tick;
    }

    private string GetActivationSource()
    {
        // In case the activation criteria is dongle we take the selected dongle
        if (LockCriteria == LicenseLockCriteria.Dongle)
        {
            // No selection with dongles present asks the user to pick one, a selection returns its
            // id, and no selection with no dongles gives the None text.
            if (string.IsNullOrEmpty(_Parent.DongleLockCriteriaTargetId) && _LicenseService.Dongles.Any())
            {
                return LocalizationKey.PleaseSelectADongle.Localize();
            }

            if (!string.IsNullOrWhiteSpace(_Parent.DongleLockCriteriaTargetId))
            {
                return _Parent.DongleLockCriteriaTargetId;
            }

            return LocalizationKey._None.Localize();
        }

        // In all other cases we take the machine name
        return _MachineName;
    }

    /// <summary>
    /// In NoLicense mode each activatable keeps its own criteria; in other modes all rows share the
    /// wizard's choice.
    /// </summary>
    private LicenseLockCriteria? GetLockCriteria() => _Parent.LicenseWizardMode == LicenseWizardMode.NoLicense ? _Activatable.LockCriteria : _Parent.LockCriteria;

    #endregion

    #region Properties

    public string Name { get; }
    public string DisplayVersion { get; }
    public LicenseLockCriteria? LockCriteria => GetLockCriteria();
    public string Id { get; }
    public string ActivationSource => GetActivationSource();
    public bool IsValid => Validate();
    public Enum ActivationSourceIcon => GetActivationSourceIcon();

    public ILocalizationData? ValidationError
    {
        get => _ValidationError;
        private set => SetProperty(ref _ValidationError, value);
    }

    #endregion
}
