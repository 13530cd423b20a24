/*
 * Drives the wizard page where the user chooses which products to revoke for an activation or
 * entitlement. LazyInitialize stores the parent wizard and identifiers, builds a view model for
 * each matching product, and creates the online/offline switch as secondary content. Each change
 * to a product's selection rebuilds the parent's ProductsToRevoke list, and forward navigation is
 * enabled only when that list is non-empty. A tri-state select-all box is kept in step with the
 * revocable products. The page subscribes to the parent's PropertyChanged to refresh IsOnline, and
 * Dispose removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

[ViewModelExport(typeof(ISelectLicenseToRevokeWizardItemUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class SelectLicenseToRevokeViewModel : UIWizardItemViewModel, ISelectLicenseToRevokeWizardItemUiContract, ISuiteDialogServiceDependency, ILazyInitialization<(ILicenseWizardEx parent, string activationId, string entitlementId)>, IDisposable
{
    private readonly ILicenseServiceContract _LicenseService;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private ILicenseWizardEx _Parent;
    private readonly ILogger<SelectLicenseToRevokeViewModel> _Logger;
    private string _ActivationId;
    private string _EntitlementId;
    /// <summary>
    /// Starts as an empty list so the filtered product lists can be built before initialization.
    /// </summary>
    private IReadOnlyList<LicenseRevocableProductViewModel> _Products = [];
    /// <summary>
    /// Tri-state: true when every revocable product is marked, false when none are, and null when
    /// they are mixed.
    /// </summary>
    private bool? _SelectAllRevocableProducts;
    /// <summary>
    /// This is set while select-all pushes one value to every product, so OnItemSelectionChanged
    /// does not recompute the select-all state during the loop.
    /// </summary>
    private bool _UpdatingAllRevocableProducts;

    [ImportingConstructor]
    public SelectLicenseToRevokeViewModel([Import] ILicenseServiceContract licenseService, [Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] ILoggerFactory loggerFactory)
    {
        _LicenseService = licenseService;
        _SimpleComponentModelService = simpleComponentModelService;

        _Logger = new Logger<SelectLicenseToRevokeViewModel>(loggerFactory);

        BackwardHereButtonText = new Resources.ResourcesLocalizationData(Resources.LocalizationKey.KBack);
        IsBackwardHereButtonVisible = false;
        CanSelect = true;
        // Forward navigation starts disabled and is enabled only once at least one product is
        // marked for revocation.
        CanDeselectForward = false;
        IsTabPanelVisible = false;

        _Logger.LogTrace("ViewModel is created");
    }

    public void LazyInitialize((ILicenseWizardEx parent, string activationId, string entitlementId) parameters)
    {
        if (IsInitialized)
        {
            return;
        }

        _Parent = parameters.parent;
        // Mode changes on the parent must raise IsOnline for this page; Dispose detaches this
        // handler.
        _Parent.PropertyChanged += OnParentPropertyChanged;

        _ActivationId = parameters.activationId;
        _EntitlementId = parameters.entitlementId;
        // UpdateProductList uses _ActivationId, _EntitlementId and _Parent, so these are assigned
        // before it runs.
        UpdateProductList();

        SecondaryContent = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<ISwitchOnlineOfflineRevocationSecondaryContentUiContract>()
            .AddLazyParameter(parameters.parent)
            .AddLazyParameter(parameters.activationId)
            .LazyInitialize();

        IsInitialized = true;

        _Logger.LogDebug("ViewModel is initialized");
    }

    public void Dispose()
    {
        // Guards against Dispose being called before LazyInitialize, when no subscription exists
        // yet.
        if (_Parent != null)
        {
            _Parent.PropertyChanged -= OnParentPropertyChanged;
        }
    }

    private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ILicenseWizardEx.LicenseWizardMode))
        {
            OnPropertyChanged(nameof(IsOnline));
        }
    }

    private void UpdateProductList()
    {
        // Without an entitlement id, products are matched by activation id; otherwise they are
        // matched by entitlement id, which can include products of other activations. Each item is
        // given the current activation id in both cases.
        if (string.IsNullOrEmpty(_EntitlementId))
        {
            _Products = _LicenseService.Products
                .Where(p => p.ActivationId == _ActivationId)
                .Select(p => new LicenseRevocableProductViewModel(p, _ActivationId, OnItemSelectionChanged))
                .ToList();
        }
        else
        {
            _Products = _LicenseService.Products
                .Where(p => p.EntitlementId == _EntitlementId)
                .Select(p => new LicenseRevocableProductViewModel(p, _ActivationId, OnItemSelectionChanged))
                .ToList();
        }

        // Call once without a product to just update the state
        OnItemSelectionChanged(null);

        // Select all on first time
        UpdateSelectionStateOfAllSelection(true);
    }

    /// <summary>
    /// Besides being the per-item callback, this is called once with null after the list is built,
    /// which sets the initial parent selection and forward state.
    /// </summary>
    private void OnItemSelectionChanged(ILicenseRevocableProductUiContract product)
    {
        _Logger.LogDebug("Item activate changed");

        // The list is rebuilt from the Revoke flag of every product, including those outside
        // RevocableProducts, so the parent holds the whole current selection.
        _Parent.ProductsToRevoke = [.. _Products.Where(p => p.Revoke).Select(p => p.Model)];
        CanDeselectForward = _Parent.ProductsToRevoke.Any();

        // A null product or a change made by select-all skips this step. A single user change
        // passes its new state as the value to compare against.
        if (!_UpdatingAllRevocableProducts && product != null)
        {
            UpdateSelectionStateOfAllSelection(product.Revoke);
        }
    }

    private void UpdateSelectionStateOfAllSelection(bool revoke)
    {
        var revocableProducts = RevocableProducts;
        // Example: with revocable flags true, true, false and revoke true, neither All check
        // holds, so the box becomes null. With all three true it becomes true, and with all false
        // it becomes false. With no revocable products both checks hold, so the result equals
        // revoke.
        _SelectAllRevocableProducts = revocableProducts.All(rp => rp.Revoke == revoke)
            ? revoke
            : revocableProducts.All(rp => rp.Revoke != revoke) ? !revoke : null;
        // The field is set directly rather than through the setter, so computing the state never
        // pushes it back onto the items; the change is therefore announced manually.
        OnPropertyChanged(nameof(SelectAllRevocableProducts));
    }

    private List<LicenseRevocableProductViewModel> GetFilteredProducts(bool selected)
    {
        // RevocableProducts excludes the current activation's products and network products, while
        // SelectedProducts holds only the current activation's products. Each property access
        // builds a new list.
        if (!selected)
        {
            // Return all products except of the selected product without network
            return _Products.Where(p => p.ActivationId != _ActivationId && !p.IsNetwork).ToList();
        }
        // Return only the selected product
        return _Products.Where(p => p.ActivationId == _ActivationId).ToList();
    }

    /// <summary>
    /// Gets or sets the state of the select all check box
    /// </summary>
    /// <remarks>
    /// The Value is determined base on the states of the single items
    /// On true all items are selected, on false all items are deselected, on null some items are selected some are not
    /// </remarks>
    public bool? SelectAllRevocableProducts
    {
        get => _SelectAllRevocableProducts;
        set
        {
            // A null value from the UI only updates the field; only true or false is pushed to the
            // products.
            if (SetProperty(ref _SelectAllRevocableProducts, value) && value.HasValue)
            {
                SetRevocableProductRevocationState(value.Value);
            }
        }
    }

    /// <summary>
    /// Set revocation state of all revocable products
    /// </summary>
    private void SetRevocableProductRevocationState(bool revoke)
    {
        // While this flag is set, OnItemSelectionChanged does not recompute select-all, and the
        // finally block resets it even if an item throws.
        _UpdatingAllRevocableProducts = true;

        try
        {
            foreach (var revocableProduct in RevocableProducts)
            {
                revocableProduct.Revoke = revoke;
            }
        }
        finally
        {
            _UpdatingAllRevocableProducts = false;
        }
    }

    public bool IsInitialized { get; set; }

    /// <summary>
    /// This reads the parent, so it needs LazyInitialize to have run first.
    /// </summary>
    public bool IsOnline => _Parent.LicenseWizardMode == LicenseWizardMode.OnlineActivation;

    public IReadOnlyList<ILicenseRevocableProductUiContract> RevocableProducts => GetFilteredProducts(false);

    public IReadOnlyList<ILicenseRevocableProductUiContract> SelectedProducts => GetFilteredProducts(true);
}
