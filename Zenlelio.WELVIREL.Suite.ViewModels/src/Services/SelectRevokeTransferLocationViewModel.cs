/*
 * Lets the user pick the transfer location for a revocation, via the base class, and lists the
 * products the parent wizard marked for revocation. OnSelect wraps each product of the parent's
 * ProductsToRevoke in a LicenseRevocableProductViewModel, and forward navigation depends only on
 * the base's folder path check.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using JetBrains.Annotations;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    /// <summary>
    /// This view model is a wizard item of the "Revocation parameter, Details" step.
    /// </summary>
    [ViewModelExport(typeof(ISelectRevokeTransferLocationWizardItemUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class SelectRevokeTransferLocationViewModel : SelectBaseTransferLocationViewModel, ISelectRevokeTransferLocationWizardItemUiContract
    {
        #region ...fields...

        private readonly Microsoft.Extensions.Logging.ILogger<SelectRevokeTransferLocationViewModel> _Logger;
        private IReadOnlyList<ILicenseRevocableProductUiContract> _Products;

        #endregion

        #region ...init...

        /// <summary>
        /// Initializes a new instance of this class.
        /// Used by the import constructor as well as used by inheritors.
        /// </summary>
        [ImportingConstructor]
        public SelectRevokeTransferLocationViewModel([Import] IDirectoryServiceContract directoryService,
            [Import][UsedImplicitly] ISuiteDialogServiceContract dialogServiceContract,
            [Import][UsedImplicitly] Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
            : base(directoryService, dialogServiceContract, loggerFactory)
        {
            // The header reuses the activation step's localization key while the forward button
            // shows the deactivate text.
            Header = new ResourcesLocalizationData(LocalizationKey.SelectActivateTransferLocationViewModel_Header);
            ForwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.DeactivateButtonText);
            ForwardHereButtonMode = EUIWizardButtonMode.Primary;
            IsBackwardHereButtonVisible = false;

            _Logger = new Microsoft.Extensions.Logging.Logger<SelectRevokeTransferLocationViewModel>(loggerFactory);
            _Logger.LogTrace("ViewModel is created");
        }

        #endregion

        #region ...methods...

        protected override void OnSelect()
        {
            // If the parent's ProductsToRevoke is null, the Select below throws
            // ArgumentNullException.
            var products = _Parent.ProductsToRevoke;
            // Passing each product's own ActivationId as the id makes every wrapper start with
            // Revoke true, and the null callback means toggling it only raises PropertyChanged.
            Products = products.Select(item => new LicenseRevocableProductViewModel(item, item.ActivationId, null)).ToList();
            _Logger.LogDebug("Number of Products to revoke: {number}", Products.Count);
        }

        protected override void UpdateCanDeselectForward()
        {
            // Unlike the activation step there are no per-item checks, so the products never block
            // moving forward.
            CanDeselectForward = (InvalidFolderPathMessage == null);
        }

        #endregion

        #region ...properties...

        public IReadOnlyList<ILicenseRevocableProductUiContract> Products
        {
            get => _Products;

            // Set through SetProperty, so bindings see each new list built on selection.
            private set => SetProperty(ref _Products, value);
        }

        #endregion
    }
}
