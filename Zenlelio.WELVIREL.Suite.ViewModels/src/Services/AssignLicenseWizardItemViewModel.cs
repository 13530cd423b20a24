/*
 * Runs the wizard page where the user chooses how licenses are locked: to one of the dongles the
 * license service reports, or to this PC. The page is lazily initialized with the parent wizard,
 * listens to its property changes and writes the chosen dongle id and lock criteria back to it.
 * Dongle list changes arrive through a weak listener on the license service's Dongles property. On
 * each entry the page rebuilds its per-product child view models, reconciles the selected dongle
 * with the current list, and recomputes on the main thread whether forward navigation is allowed.
 * Dispose detaches from the parent and the listener and disposes the children.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    [ViewModelExport(typeof(IAssignLicenseWizardItemUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class AssignLicenseWizardItemViewModel : UIWizardItemViewModel, IAssignLicenseWizardItemUiContract, IProductsUiContract, ILazyInitialization<ValueTuple<ILicenseWizardEx>>, IDisposable
    {
        #region Private Fields

        private readonly ILicenseServiceContract _LicenseService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly IEnvironmentServiceContract _EnvironmentService;

        /// <summary>
        /// Listens only to the license service's Dongles property, and Dispose unregisters it.
        /// </summary>
        private readonly IUIWeakPropertyEventListener _LicenseServicePropertyEventListener;

        /// <summary>
        /// Stays true until the first OnSelectAsync, so a lone dongle is picked automatically only
        /// on the first forward entry.
        /// </summary>
        private bool _IsFirstEntry = true;
        private ILicenseWizardEx? _Parent;
        private string? _SelectedDongle;
        /// <summary>
        /// Null means no choice has been made yet; OnSelectAsync seeds it in offline mode, and any
        /// non-null value is written to the parent as LockCriteria.
        /// </summary>
        private bool? _IsPcBound;
        /// <summary>
        /// Raised around programmatic changes to SelectedDongle, so UpdateDongleAndPcBoundSetting
        /// does not switch IsPcBound to false for a selection the user did not make.
        /// </summary>
        private bool _LockUpdateToDongle;

        private readonly ILogger<AssignLicenseWizardItemViewModel> _Logger;

        #endregion Private Fields

        #region Constructor

        [ImportingConstructor]
        public AssignLicenseWizardItemViewModel(
            [Import(AllowDefault = false)] ILicenseServiceContract licenseService,
            [Import(AllowRecomposition = false, AllowDefault = false)] IUIWeakEventListenerService weakEventListenerService,
            [Import(AllowDefault = false)] IMainThreadServiceContract mainThreadService,
            [Import(AllowDefault = false)] IEnvironmentServiceContract environmentService,
            [Import(AllowDefault = false)] ILoggerFactory loggerFactory)
        {
            _LicenseService = licenseService;
            _MainThreadService = mainThreadService;
            _EnvironmentService = environmentService;

            _LicenseServicePropertyEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _LicenseServicePropertyEventListener.PropertyChanged += OnLicenseServiceDonglesPropertyChanged;
            _LicenseServicePropertyEventListener.Register(licenseService, nameof(ILicenseServiceContract.Dongles));

            Header = new ResourcesLocalizationData(LocalizationKey.S_ASSIGN_LICENSE_TO_DEVICE__DIALOG_WIZARD_TITLE);
            BackwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.B_BACKWARD_LICENSE_ASSIGNMENT_BUTTON);

            ForwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.B_ACTIVATE_LICENSE_MANUALLY);
            ForwardHereButtonMode = EUIWizardButtonMode.Highlight;

            CanSelect = true;

            _Logger = new Logger<AssignLicenseWizardItemViewModel>(loggerFactory);
            _Logger.LogTrace("ViewModel is created");
        }

        #endregion Constructor

        #region ILazyInitialization

        /// <summary>
        /// Runs once; later calls return at once. The explicit UpdateDongleAndPcBoundSetting call
        /// is needed because the SelectedDongle setter forwards to the parent only while the page
        /// is selected.
        /// </summary>
        public void LazyInitialize(ValueTuple<ILicenseWizardEx> parameters)
        {
            if (IsInitialized)
            {
                return;
            }

            _Parent = parameters.Item1;
            _Parent.PropertyChanged += OnParentPropertyChanged;

            if (ShouldSetActiveDongle())
            {
                UpdateDongleAndPcBoundSetting(SelectedDongle);
            }

            // The back button starts hidden in online mode and visible otherwise.
            IsBackwardHereButtonVisible = !IsOnline;
            UpdateCanDeselect();

            IsInitialized = true;

            _Logger.LogTrace("ViewModel is initialized");
        }

        #endregion ILazyInitialization

        #region IDisposable

        public void Dispose()
        {
            (_Parent as INotifyPropertyChanged)?.PropertyChanged -= OnParentPropertyChanged;
            _Parent = null;

            // Unregistering stops further OnLicenseServiceDonglesPropertyChanged calls.
            _LicenseServicePropertyEventListener.Unregister();

            DisposeActivatableIdsToAssign();
        }

        #endregion IDisposable

        #region UIWizardItemViewModel

        /// <summary>
        /// Runs on every entry to the page; the children are rebuilt from the parent's current
        /// activatable items, so they reflect any changes made on other pages.
        /// </summary>
        public override Task<bool> OnSelectAsync(UIWizardItemViewModel? deselectedItem, EUIWizardNavigationType navigationType)
        {
            var activatables = _Parent?.GetActivatableItems();

            // The previous children are disposed before the list is replaced; otherwise they would
            // never be disposed.
            DisposeActivatableIdsToAssign();

            ActivatableIdsToAssign = activatables?
                .Select(activatable => new AssignLicenseActivatableIdViewModel(activatable, _Parent!, _LicenseService, _MainThreadService, _EnvironmentService.MachineName))
                .ToList();

            OnPropertyChanged(nameof(ActivatableIdsToAssign));

            if (navigationType == EUIWizardNavigationType.Forward && _IsFirstEntry && ShouldSetActiveDongle())
            {
                UpdateDongleAndPcBoundSetting(SelectedDongle);
            }
            else
            {
                // Restores the selection from the parent. For example, with Dongles ["A","B"] and
                // a parent target "C", FirstOrDefault gives null, Contains(null) is false, and
                // both the selection and the parent's target are cleared to an empty string.
                SelectedDongle = Dongles?.FirstOrDefault(dongle => string.Equals(dongle, _Parent!.DongleLockCriteriaTargetId, StringComparison.InvariantCulture));

                // When Dongles is null this test is not false, so the selection is left as it is.
                if (Dongles?.Contains(SelectedDongle) == false)
                {
                    _LockUpdateToDongle = true;
                    SelectedDongle = string.Empty;
                    _Parent!.DongleLockCriteriaTargetId = SelectedDongle;
                    _LockUpdateToDongle = false;
                }
            }

            _IsFirstEntry = false;

            if (!IsOnline)
            {
                // Only an unset choice is defaulted: PC binding when no dongle is known (null or
                // empty list), dongle binding otherwise. The setter then writes ThisPc or Dongle
                // to the parent.
                if (IsPcBound == null)
                {
                    IsPcBound = Dongles is null or { Count: 0 };
                }
            }

            UpdateCanDeselect();

            _Logger.LogTrace("Entered assign lock criteria");

            return base.OnSelectAsync(deselectedItem, navigationType);
        }

        #endregion UIWizardItemViewModel

        #region Private Methods

        /// <summary>
        /// Each child is cast to IDisposable and disposed; the list itself is left in place until
        /// OnSelectAsync replaces it.
        /// </summary>
        private void DisposeActivatableIdsToAssign()
        {
            if (ActivatableIdsToAssign != null)
            {
                foreach (var activatableToAssignVm in ActivatableIdsToAssign)
                {
                    ((IDisposable)activatableToAssignVm).Dispose();
                }
            }
        }

        /// <summary>
        /// The items are read on the calling thread and evaluated on the main thread at background
        /// priority, and the result is not awaited. Forward is allowed when there is at least one
        /// item and either no item needs a dongle lock or a non-blank dongle id is set. For
        /// example, items [ThisPc, Dongle] with target "" gives false.
        /// </summary>
        private void UpdateCanDeselect()
        {
            var activatableItems = _Parent!.GetActivatableItems();

            _ = _MainThreadService.InvokeAsync(() =>
            {
                var canDeselectForward = activatableItems?.Count > 0 &&
                    (activatableItems.All(activatable => activatable.LockCriteria != LicenseLockCriteria.Dongle) || !string.IsNullOrWhiteSpace(_Parent!.DongleLockCriteriaTargetId));

                CanDeselectForward = canDeselectForward;

                return canDeselectForward;
            },
            MainThreadPriority.Background);
        }

        /// <summary>
        /// Besides answering, it selects the dongle when exactly one exists, with the lock flag set
        /// so IsPcBound is not touched; it returns true only for that count.
        /// </summary>
        private bool ShouldSetActiveDongle()
        {
            if (Dongles?.Count == 1)
            {
                _LockUpdateToDongle = true;
                SelectedDongle = Dongles[0];
                OnPropertyChanged(nameof(SelectedDongle));
                _LockUpdateToDongle = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reconciles the selection only while the page is shown: a dongle that has disappeared is
        /// cleared, then a single remaining dongle is picked. Dongles is always re-raised so
        /// bindings refresh.
        /// </summary>
        private void OnLicenseServiceDonglesPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (IsSelected)
            {
                _Logger.LogDebug("Dongles changed");

                // Comparing with != true also clears the selection when Dongles has become null.
                if (Dongles?.Contains(SelectedDongle) != true)
                {
                    _LockUpdateToDongle = true;
                    SelectedDongle = string.Empty;
                    OnPropertyChanged(nameof(SelectedDongle));
                    _LockUpdateToDongle = false;
                }

                ShouldSetActiveDongle();
            }

            OnPropertyChanged(nameof(Dongles));
        }

        private void OnParentPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ILicenseWizardEx.LicenseWizardMode):
                    OnPropertyChanged(nameof(IsOnline));
                    // In online mode the back button appears only after a failed action.
                    IsBackwardHereButtonVisible = !IsOnline || _Parent!.ActionState == LicenseActionState.Failed;
                    break;

                case nameof(ILicenseWizardEx.ActionState):
                    IsBackwardHereButtonVisible = _Parent!.ActionState == LicenseActionState.Failed;
                    break;

                case nameof(ILicenseWizardEx.DongleLockCriteriaTargetId):
                case nameof(ILicenseWizardEx.LockCriteria):
                    UpdateCanDeselect();
                    break;
            }
        }

        /// <summary>
        /// Always pushes the id to the parent. When the user changes the selection and dongles
        /// exist, a true IsPcBound is switched to false, which sets the parent's LockCriteria to
        /// Dongle.
        /// </summary>
        private void UpdateDongleAndPcBoundSetting(string? value)
        {
            if (_Parent == null)
            {
                return;
            }

            _Parent.DongleLockCriteriaTargetId = value;

            if (!_LockUpdateToDongle && Dongles!.Count > 0)
            {
                if (IsPcBound ?? false)
                {
                    IsPcBound = false;
                }
            }
        }

        #endregion Private Methods

        #region Public Properties

        public string? PcBondName => _EnvironmentService.MachineName;

        public IReadOnlyList<string>? Dongles => _LicenseService.Dongles;

        public string? SelectedDongle
        {
            get => _SelectedDongle;
            set
            {
                // The parent is updated only when the value actually changed and the page is
                // currently selected.
                if (SetProperty(ref _SelectedDongle, value))
                {
                    if (IsSelected)
                    {
                        UpdateDongleAndPcBoundSetting(value);
                    }
                }
            }
        }

        public IReadOnlyList<IAssignLicenseProductUiContract>? ActivatableIdsToAssign { get; private set; }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Needs a parent; only OnlineActivation counts as online here.
        /// </summary>
        public bool IsOnline => _Parent!.LicenseWizardMode == LicenseWizardMode.OnlineActivation;

        /// <summary>
        /// False when the parent has no ActivatableIds; true for an empty list, since All holds on
        /// no elements.
        /// </summary>
        public bool HasExtendedInfoItems => _Parent!.ActivatableIds?.All(id => id.ExtendedInfo != null) ?? false;

        public bool? IsPcBound
        {
            get => _IsPcBound;
            set
            {
                // Setting null changes the field but leaves the parent's LockCriteria as it was;
                // true maps to ThisPc and false to Dongle.
                if (SetProperty(ref _IsPcBound, value) && _IsPcBound != null)
                {
                    _Parent!.LockCriteria = _IsPcBound == true ? LicenseLockCriteria.ThisPc : LicenseLockCriteria.Dongle;
                }
            }
        }

        #endregion Public Properties
    }
}
