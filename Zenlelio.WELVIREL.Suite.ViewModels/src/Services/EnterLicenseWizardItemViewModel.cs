/*
 * Backs the license-entry page of a wizard. The user types an activation code, the license service
 * resolves it, and the resulting activatable ids are merged into the parent wizard's
 * ActivatableIds list. That list is the state this page reads and writes. After construction,
 * LazyInitialize must be called with the parent before any member that dereferences _Parent is
 * used, and the page then follows the parent's mode changes to swap its secondary content. Adding
 * runs OnAddActivationCode and then AddOrUpdateActivatableId, while deleting runs
 * OnDeleteActivationCode. Both paths end in RefreshActivationCodes, which drops the cached
 * ActivationCodes list, raises change notifications and, on the main thread, updates the command
 * and forward-button state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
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
using Zenlelio.WELVIREL.UI.Extensions;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    /// <summary>
    /// MEF NonShared creation policy means every import of this contract gets its own instance
    /// rather than a shared singleton.
    /// </summary>
    [ViewModelExport(typeof(IEnterLicenseWizardItemUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class EnterLicenseWizardItemViewModel : UIWizardItemViewModel, IEnterLicenseWizardItemUiContract, ILazyInitialization<ValueTuple<ILicenseWizardEx>>
    {
        private readonly ILicenseServiceContract _LicenseService;
        private readonly ISuiteDialogServiceContract _DialogService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly DelegateCommand _AddActivationCodeCommand;
        /// <summary>
        /// Null until LazyInitialize runs. Members that use it with the null-forgiving operator
        /// assume initialization has already happened.
        /// </summary>
        private ILicenseWizardEx? _Parent;
        private string _ActivationCode = string.Empty;
        private ILocalizationData? _InvalidActivationCodeMessage;
        /// <summary>
        /// Cache behind ActivationCodes. Null means the list is rebuilt from the parent on the next
        /// read.
        /// </summary>
        private IReadOnlyList<ILicenseActivatableProductUiContract>? _ActivationCodes;
        private readonly ILogger<EnterLicenseWizardItemViewModel> _Logger;

        [ImportingConstructor]
        public EnterLicenseWizardItemViewModel([Import] ILicenseServiceContract licenseService, [Import] ISuiteDialogServiceContract dialogService, [Import] IMainThreadServiceContract mainThreadService, [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
#pragma warning disable SA1114
#pragma warning disable SA1115
            [SuppressMessage("Style", "IDE0058:Ausdrucksergebniswert kann ignoriert werden", Justification = "<Wird erstellt>")]
            [Import] ILoggerFactory loggerFactory)
#pragma warning restore SA1114
#pragma warning restore SA1115
        {
            _LicenseService = licenseService;
            _DialogService = dialogService;
            _MainThreadService = mainThreadService;
            _SimpleComponentModelService = simpleComponentModelService;
            _Logger = new Logger<EnterLicenseWizardItemViewModel>(loggerFactory);
            Header = new ResourcesLocalizationData(LocalizationKey.EnterLicense);
            BackwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.GoBackToImportShortCutKeys);
            // The command runs OnAddActivationCode and asks CanAddActivationCode for its enabled
            // state. That state is only re-queried when RaiseCanExecuteChanged is called, which is
            // why the code calls it after every relevant change.
            _AddActivationCodeCommand = new DelegateCommand(OnAddActivationCode, CanAddActivationCode);
            // Moving forward is blocked until RefreshActivationCodes finds at least one
            // activatable item on the parent.
            CanDeselectForward = false;
            _Logger.LogTrace(@"ViewModel is created");
        }

        /// <summary>
        /// Idempotent: a second call returns immediately, even if it passes a different parent.
        /// </summary>
        public void LazyInitialize(ValueTuple<ILicenseWizardEx> parameters)
        {
            if (IsInitialized)
            {
                return;
            }

            _Parent = parameters.Item1;

            ForwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.GoToInstalllation);
            ForwardHereButtonMode = EUIWizardButtonMode.Primary;
            // Dispose detaches this handler again, so the parent's event no longer holds a
            // reference to this instance.
            _Parent.PropertyChanged += OnParentPropertyChanged;

            // Sets the initial secondary content here, because OnParentPropertyChanged only fires
            // on later changes of the mode.
            SetSecondaryContent((_Parent.LicenseWizardMode == LicenseWizardMode.OnlineActivation));

            IsInitialized = true;
            _Logger.LogTrace(@"ViewModel is initialized");
        }

        public void Dispose()
        {
            if (_Parent != null)
            {
                _Parent.PropertyChanged -= OnParentPropertyChanged;
            }
        }

        #region IUIWizardItemViewModel methods
        
        /// <summary>
        /// Every entry into the page rebuilds the list from the parent's current ids and clears any
        /// error left from an earlier visit.
        /// </summary>
        public override Task<bool> OnSelectAsync(UIWizardItemViewModel? deselectedItem, EUIWizardNavigationType navigationType)
        {
            _Logger.LogDebug("Entered enter license page with {navigationType}", navigationType);
            RefreshActivationCodes();
            InvalidActivationCodeMessage = null;
            return base.OnSelectAsync(deselectedItem, navigationType);
        }
        #endregion 
        private void OnParentPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only a change of the wizard mode matters here; other parent properties are ignored.
            if (e.PropertyName == nameof(ILicenseWizardEx.LicenseWizardMode))
            {
                SetSecondaryContent((_Parent!.LicenseWizardMode == LicenseWizardMode.OnlineActivation));
                // IsOnline is computed from the parent's mode, so its binding must be told to
                // re-read it.
                OnPropertyChanged(nameof(IsOnline));
            }
        }

        private void SetSecondaryContent(bool isOnline)
        {
            // In online mode, creates a lazily initialized view model with the parent, false and
            // the parent's IsOnline as parameters. In any other mode, null removes the secondary
            // content.
            SecondaryContent = isOnline
                ? _SimpleComponentModelService.GetContractedViewModelLazyInitialize<ISwitchOnlineOfflineActivationSecondaryContentUiContract>().AddLazyParameter(_Parent!).AddLazyParameter(false).AddLazyParameter(_Parent!.IsOnline).LazyInitialize()
                : null;
        }

        private void OnDeleteActivationCode(ILicenseActivatableProductUiContract item)
        {
            // Looks for a top-level id whose Id equals the item's Id. When there is none, the item
            // is a product nested inside an entitlement.
            ILicenseActivatableId? parentActivatableId = _Parent!.ActivatableIds.SingleOrDefault(activatableId => activatableId.Id == item.Id);

            // Any matching top-level entry that is not a product id, including one without
            // ExtendedInfo, is removed as a whole.
            if (parentActivatableId is not null && parentActivatableId.ExtendedInfo?.Type != LicenseActivatableIdType.ProductId)
            {
                _Logger.LogDebug(@"Deleted wibu or offline key");
                _Parent.ActivatableIds.Remove(parentActivatableId);
            }
            else
            {
                (ILicenseActivatableId id, ILicenseActivatableProduct? product) productPairToRemove
                    = parentActivatableId is null
                    ? _Parent!.ActivatableIds.Where(activatableId => activatableId.ExtendedInfo?.Type == LicenseActivatableIdType.EntitlementId)
                    .Select(activatableId => (activatableId, activatableId.ExtendedInfo?.Products.SingleOrDefault(p => p.Id == item.Id)!))
                        .Where(pair => pair.Item2 is not null).Single()
                    : (parentActivatableId, parentActivatableId.ExtendedInfo!.Products[0]);

                // The pair to remove has already been resolved. A nested product is located inside
                // the one entitlement id that contains it, while a top-level product id
                // contributes its first product. This step collects every (owner, product) pair,
                // across all ids, that shares that product's EntitlementId. Example: entitlement E
                // holds A and B, and a separately added product key holds C of E, which gives
                // three pairs.
                List<(ILicenseActivatableId id, ILicenseActivatableProduct? product)> productsToRemove = _Parent!.ActivatableIds
                    .Where(activatableId => activatableId.ExtendedInfo != null)
                    .SelectMany(activatableId => activatableId.ExtendedInfo.Products
                        .Where(p => p.EntitlementId == productPairToRemove.product!.EntitlementId)
                        .Select(p => (activatableId, p)))
                        .ToList();

                // When the product is one of several with the same entitlement, the user is asked
                // whether to delete the whole entitlement.
                if (productsToRemove.Count > 1)
                {
                    IUIMessageBox controlledMessageBox = _DialogService.CreateUIMessageBox();
                    controlledMessageBox.Icon = EUIMessageBoxIcon.INFORMATION;
                    controlledMessageBox.Instruction = ResourcesLocalization.Localize(LocalizationKey.DeleteEntitlementInstruction);
                    controlledMessageBox.Text = ResourcesLocalization.Localize(LocalizationKey.DeleteEntitlementText, productPairToRemove.product!.EntitlementId);
                    controlledMessageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.YES, ResourcesLocalization.Localize(LocalizationKey.DeleteEntitlementYes), EUIMessageBoxButtonStandardAction.DEFAULT));
                    controlledMessageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.NO, ResourcesLocalization.Localize(LocalizationKey.DeleteEntitlementNo), EUIMessageBoxButtonStandardAction.CANCEL));
                    controlledMessageBox.Caption = string.Empty;
                    controlledMessageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.DeleteEntitlementQuestion);
                    controlledMessageBox.IsDetailsExpanded = true;
                    controlledMessageBox.DetailsExpandedLabel = ResourcesLocalization.Localize(LocalizationKey.DeleteEntitlementDetailsExpanded);
                    controlledMessageBox.DetailsCollapsedLabel = ResourcesLocalization.Localize(LocalizationKey.DeleteEntitlementDetailsCollapsed);
                    // Builds one detail line per product name. Example: two products named N and
                    // one named M give the lines "2 x N" and "M".
                    foreach (IGrouping<string?, (ILicenseActivatableId id, ILicenseActivatableProduct? product)> productsWithSameName in productsToRemove.GroupBy(pair => pair.product!.Name))
                    {
                        string? line = productsWithSameName.Key;
                        if (productsWithSameName.Count() > 1)
                        {
                            line = productsWithSameName.Count().ToString() + @" x " + line;
                        }

                        controlledMessageBox.DetailsExpandedTexts.Add(line!);
                    }

                    // Any result other than YES, including closing the dialog, narrows the
                    // deletion to the single selected pair.
                    controlledMessageBox.ShowDialog();
                    if (controlledMessageBox.Result != EUIMessageBoxResult.YES)
                    {
                        productsToRemove = [productPairToRemove];
                        _Logger.LogDebug(@"Delete single product key not whole entitlement");
                    }
                }

                // Removes each product from its owner's product list. An owner whose list becomes
                // empty is dropped from the parent entirely.
                foreach ((ILicenseActivatableId id, ILicenseActivatableProduct? product) in productsToRemove)
                {
                    id.ExtendedInfo.Products.Remove(product);
                    if (id.ExtendedInfo.Products.Count == 0)
                    {
                        _Parent.ActivatableIds.Remove(id);
                    }

                    _Logger.LogDebug(@"Deleted product");
                }
            }

            RefreshActivationCodes();
        }

        /// <summary>
        /// Shared by add, delete and page entry so that the bound list, the flags, the command and
        /// the forward button all stay consistent with the parent's ids.
        /// </summary>
        private void RefreshActivationCodes()
        {
            _Logger.LogDebug(@"Refreshing activation codes");
            // Clearing the cache before notifying makes the ActivationCodes getter rebuild from
            // the current ids.
            _ActivationCodes = null;
            OnPropertyChanged(nameof(ActivationCodes));
            OnPropertyChanged(nameof(HasWibuActivationCodes));
            OnPropertyChanged(nameof(HasExtendedInfoItems));
            // Command and button updates are queued on the main thread at Render priority. The
            // forward text becomes ActivateAndInstall as soon as the parent holds any id, and
            // otherwise falls back to GoToInstalllation.
            _MainThreadService.InvokeAsync(() =>
                {
                    _AddActivationCodeCommand.RaiseCanExecuteChanged();
                    CanDeselectForward = _Parent!.GetActivatableItems().Count > 0;
                    ForwardHereButtonText = new ResourcesLocalizationData(_Parent!.ActivatableIds.Count > 0
                        ? LocalizationKey.ActivateAndInstall
                        : LocalizationKey.GoToInstalllation);
                },
                MainThreadPriority.Render);
        }

        private bool CanAddActivationCode()
        {
            // Adding is enabled only when no add is running, no existing id uses the Wibu
            // technology, and the box holds non-whitespace text. So once such an id is present, no
            // further codes can be entered.
            return !AddingActivationCode && _Parent!.ActivatableIds.All(id => id.Technology != LicenseTechnology.Wibu) && !string.IsNullOrWhiteSpace(ActivationCode);
        }

        private async void OnAddActivationCode()
        {
            // Raising the flag before the await disables the command, so the same code cannot be
            // submitted twice while the service call is in flight.
            AddingActivationCode = true;
            _AddActivationCodeCommand.RaiseCanExecuteChanged();
            // The code is trimmed before resolving. The second argument is true only in
            // OfflineActivationExport mode.
            ActivatableIdResponse response = await _LicenseService.ResolveActivatableIdAsync(ActivationCode.Trim(), _Parent!.LicenseWizardMode == LicenseWizardMode.OfflineActivationExport).ConfigureAwait(false);

            InvalidActivationCodeMessage = null;
            // Only the first invalid entry's message is shown. Valid entries in the same response
            // are still processed below.
            if (response.Invalid != null && response.Invalid.Any())
            {
                InvalidLicenseActivatableId invalidItem = response.Invalid[0];
                InvalidActivationCodeMessage = invalidItem.Message;
            }

            // With nothing valid, the typed code stays in the box so the user can correct it.
            if (response.Valid == null || !response.Valid.Any())
            {
                AddingActivationCode = false;
                _Logger.LogDebug(@"Key {key} doesn't contain valid items", ActivationCode);
                return;
            }

            // Only the first valid entry's technology is checked. A Wibu entry is refused whenever
            // the parent already holds any id, and nothing from the response is added.
            if (_Parent.ActivatableIds.Any() && response.Valid[0].Technology == LicenseTechnology.Wibu)
            {
                InvalidActivationCodeMessage = new ResourcesLocalizationData(LocalizationKey.WibuTicketNotAllowedWithThales);
                AddingActivationCode = false;
                _Logger.LogDebug(@"Tried to add wibu ticket to thales: {message}", InvalidActivationCodeMessage);
                return;
            }

            foreach (ILicenseActivatableId validId in response.Valid)
            {
                ILicenseActivatableId? sameId = _Parent.ActivatableIds.SingleOrDefault(activatableId => activatableId.Id == validId.Id);

                AddOrUpdateActivatableId(sameId, validId);
            }

            // The setter still sees AddingActivationCode as true, so it keeps any message set
            // while merging, such as a duplicate offline key. It then clears the flag itself,
            // which makes the next line normally a no-op.
            ActivationCode = string.Empty;
            AddingActivationCode = false;
            RefreshActivationCodes();
        }

        /// <summary>
        /// Merges one resolved id into the parent list. If the same Id already exists, it is
        /// replaced, or it is left alone when the new id is not an entitlement. A new entitlement
        /// absorbs product keys that were added earlier for it. A new product key is folded into
        /// its entitlement when that entitlement is already present.
        /// </summary>
        private void AddOrUpdateActivatableId(ILicenseActivatableId? sameId, ILicenseActivatableId validId)
        {
            if (sameId is not null)
            {
                // Re-entering a known non-entitlement id changes nothing. Only in
                // OfflineActivationExport mode is the user told about the duplicate.
                if (validId.ExtendedInfo?.Type != LicenseActivatableIdType.EntitlementId)
                {
                    if (_Parent!.LicenseWizardMode == LicenseWizardMode.OfflineActivationExport)
                    {
                        InvalidActivationCodeMessage = new ResourcesLocalizationData(LocalizationKey.DuplicateOfflineKey);
                        _Logger.LogDebug(@"Duplicate offline key: {message}", InvalidActivationCodeMessage);
                    }

                    return;
                }

                // Copies each existing product's Activate choice onto the freshly resolved product
                // with the same Id. Every existing product must have exactly one match, or Single
                // throws.
                if (sameId.ExtendedInfo?.Products.Count > 0)
                {
                    foreach ((ILicenseActivatableProduct sameIdProduct, ILicenseActivatableProduct duplicateProduct) in from ILicenseActivatableProduct sameIdProduct in sameId.ExtendedInfo.Products let duplicateProduct = validId.ExtendedInfo!.Products.Single(p => p.Id == sameIdProduct.Id) select (sameIdProduct, duplicateProduct))
                    {
                        duplicateProduct.Activate = sameIdProduct.Activate;
                    }

                    _Logger.LogDebug(@"Duplicate online key");
                }

                // The stale entry is removed, and the fresh one is inserted at the front at the
                // end of this method.
                _Parent!.ActivatableIds.Remove(sameId);
            }
            else if (validId.ExtendedInfo is not null)
            {
                if (validId.ExtendedInfo.Type == LicenseActivatableIdType.EntitlementId)
                {
                    // ToList snapshots the matches, because the loop removes items from the
                    // collection it would otherwise still be enumerating.
                    foreach (ILicenseActivatableId productIdToActivate in _Parent!.ActivatableIds.Where(activatableId => activatableId.ExtendedInfo?.Type == LicenseActivatableIdType.ProductId && activatableId.ExtendedInfo.Products.Count == 1 && activatableId.ExtendedInfo.Products[0].EntitlementId == validId.Id).ToList())
                    {
                        ILicenseActivatableProduct? productToDelete = productIdToActivate.ExtendedInfo!.Products[0];
                        // The product key's Activate flag is kept on the matching product inside
                        // the new entitlement before the separate key entry is dropped.
                        validId.ExtendedInfo.Products.Single(product => product.Id == productToDelete.Id).Activate = productToDelete.Activate;
                        _Parent.ActivatableIds.Remove(productIdToActivate);
                    }

                    _Logger.LogDebug(@"Merge already added single Product Keys with the parent EntitlementId");
                }
                else
                {
                    // A product key entered on its own is always marked for activation.
                    validId.ExtendedInfo.Products[0].Activate = true;
                    // Looks for an entitlement already in the list that owns this product key's
                    // product.
                    ILicenseActivatableId? sameEntitlementId = _Parent!.ActivatableIds.SingleOrDefault(activatableId => activatableId.ExtendedInfo?.Type == LicenseActivatableIdType.EntitlementId && activatableId.Id == validId.ExtendedInfo.Products[0].EntitlementId && activatableId.ExtendedInfo is not null);
                    if (sameEntitlementId is not null)
                    {
                        ILicenseActivatableProduct? product = sameEntitlementId.ExtendedInfo!.Products.SingleOrDefault(product => product.Id == validId.Id);
                        // If the product is missing from that entitlement, it is put first in the
                        // entitlement's list. If it is already there, it is just marked for
                        // activation.
                        if (product is null)
                        {
                            if (sameEntitlementId.ExtendedInfo.Products.Count > 0)
                            {
                                sameEntitlementId.ExtendedInfo.Products.Insert(0, validId.ExtendedInfo.Products[0]);
                            }
                            else
                            {
                                sameEntitlementId.ExtendedInfo.Products.Add(validId.ExtendedInfo.Products[0]);
                            }

                            _Logger.LogDebug(@"Added missing product to entitlement");
                        }
                        else
                        {
                            product.Activate = true;
                            _Logger.LogDebug(@"Activate existing product");
                        }

                        // The entitlement is taken out and becomes the item to insert, so it moves
                        // to the front, and the product key is not added as a separate entry.
                        _Parent.ActivatableIds.Remove(sameEntitlementId);
                        validId = sameEntitlementId;
                    }
                }
            }

            // Newest entries go first. Example: adding Y to [X] gives [Y, X].
            if (_Parent!.ActivatableIds.Count > 0)
            {
                _Parent.ActivatableIds.Insert(0, validId);
            }
            else
            {
                _Parent.ActivatableIds.Add(validId);
            }

            _Logger.LogDebug(@"Added new product or entitlement");
        }

        /// <summary>
        /// Ids without ExtendedInfo take precedence. If any exist, only those are shown, each as a
        /// simple item. Otherwise, every product of every id with products is flattened into one
        /// list. Example: an entitlement with A and B plus a product key with C gives A, B, C.
        /// </summary>
        private IReadOnlyList<ILicenseActivatableProductUiContract> GetActivationCodes(ICollection<ILicenseActivatableId>? parentActivatableIds)
        {
            if (parentActivatableIds is null || parentActivatableIds.Count < 1)
            {
                return [];
            }

            List<SimpleLicenseActivatableProductViewModel> simpleActivatableProducts = parentActivatableIds.Where(id => id.ExtendedInfo is null).Select(p => new SimpleLicenseActivatableProductViewModel(p, OnDeleteActivationCode)).ToList();

            if (simpleActivatableProducts.Any())
            {
                return simpleActivatableProducts;
            }

            return parentActivatableIds.Where(id => id.ExtendedInfo is not null && id.ExtendedInfo.Products?.Count > 0).SelectMany(id => id.ExtendedInfo.Products.Select(p => new ExtendedLicenseActivatableProductViewModel(p, OnDeleteActivationCode, OnItemActivateChanged))).ToList();
        }

        /// <summary>
        /// The passed flag is not used. Forward is allowed when any listed code is still marked for
        /// activation.
        /// </summary>
        private void OnItemActivateChanged(bool activate)
        {
            CanDeselectForward = ActivationCodes.Any(code => code.Activate);
        }

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        public string ActivationCode
        {
            get => _ActivationCode;
            set
            {
                // Nothing else happens when the value does not change.
                if (!SetProperty(ref _ActivationCode, value))
                {
                    return;
                }

                // Typing clears the previous error, but not while an add is running. That keeps a
                // message produced by OnAddActivationCode when it resets the box.
                if (!AddingActivationCode)
                {
                    InvalidActivationCodeMessage = null;
                }
                AddingActivationCode = false;
                // The command's enabled state depends on the text, so it is re-queried on the main
                // thread after every edit.
                _MainThreadService.InvokeAsync(_AddActivationCodeCommand.RaiseCanExecuteChanged, MainThreadPriority.Render);
            }
        }

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        public ILocalizationData? InvalidActivationCodeMessage
        {
            get
            {
                return _InvalidActivationCodeMessage;
            }
            private set
            {
                SetProperty(ref _InvalidActivationCodeMessage, value);
            }
        }

        [SuppressMessage("Usage", "CA2227:Sammlungseigenschaften müssen schreibgeschützt sein", Justification = "Required to be settable for ui binding")]
        public ICommand AddActivationCodeCommand
        {
            get { return _AddActivationCodeCommand; }
        }

        public IReadOnlyList<ILicenseActivatableProductUiContract> ActivationCodes
        {
            get
            {
                // Built on first read after each RefreshActivationCodes and reused until the next
                // refresh.
                return _ActivationCodes ??= GetActivationCodes(_Parent!.ActivatableIds);
            }
        }

        public bool HasWibuActivationCodes
        {
            get
            {
                // A null id list yields false.
                return _Parent!.ActivatableIds?.Any(id => id.Technology == LicenseTechnology.Wibu) is true;
            }
        }

        public bool HasExtendedInfoItems
        {
            get
            {
                // An empty list yields true, because All holds vacuously, and a null list yields
                // false.
                return _Parent!.ActivatableIds?.All(id => id.ExtendedInfo is not null) is true;
            }
        }

        public bool IsInitialized
        {
            get; private set;
        }

        public bool AddingActivationCode
        {
            // The flag is stored on the parent, so every reader of the parent sees the same busy
            // state.
            get => _Parent!.AddingActivationCode;
            private set
            {
                if (_Parent!.AddingActivationCode != value)
                {
                    _Parent.AddingActivationCode = value;
                    OnPropertyChanged(nameof(AddingActivationCode));
                }
            }
        }

        public bool IsOnline
        {
            get
            {
                // Derived from the wizard mode, not from the parent's own IsOnline value.
                return _Parent!.LicenseWizardMode == LicenseWizardMode.OnlineActivation;
            }
        }
    }
}
