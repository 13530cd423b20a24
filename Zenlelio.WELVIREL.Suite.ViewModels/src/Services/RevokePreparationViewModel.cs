/*
 * Prepares the revocation of every license product that shares one activation id, as a wizard
 * item. The importing constructor stores the services, picks the portal address from the
 * command-line environment and sets the header and back-button text. LazyInitialize must then be
 * called with the license and activation id; it sets the forward text and fills the license's
 * ProductsToRevoke. For an online license it also attaches a secondary content view model built
 * from the same two values. The hyperlink command opens the stored address in the default browser.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;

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
    /// This class is a wizard item for the licensing revocation wizard.
    /// </summary>
    [ViewModelExport(typeof(IRevokePreparationWizardItemUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class RevokePreparationViewModel : UIWizardItemViewModel, IRevokePreparationWizardItemUiContract, ILazyInitialization<(ILicenseWizardEx License, string ActivationId)>
    {
        #region ...fields...

        private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly ILicenseServiceContract _LicenseService;
        private readonly Microsoft.Extensions.Logging.ILogger<RevokePreparationViewModel> _Logger;

        private bool _ShowDetails;

        #endregion

        #region ...init...

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        [ImportingConstructor]
        public RevokePreparationViewModel(
            [Import][UsedImplicitly] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
            [Import][UsedImplicitly] ISimpleComponentModelServiceContract simpleComponentModelService,
            [Import][UsedImplicitly] ILicenseServiceContract licenseService,
            [Import][UsedImplicitly] ICommandLineOptionsServiceContract commandLineOptionsService,
            [Import][UsedImplicitly] Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
        {
            _DefaultApplicationLauncher = defaultApplicationLauncher;
            _SimpleComponentModelService = simpleComponentModelService;
            _LicenseService = licenseService;

            _Logger = new Microsoft.Extensions.Logging.Logger<RevokePreparationViewModel>(loggerFactory);

            OpenHyperlinkToZenlelioPortalLicenseActivationCommand = new DelegateCommand(OnClickHyperlink);

            // Only the Staging environment gets the first address; every other value gets the
            // second, and the choice stays fixed for the life of the instance since the property
            // has no setter.
            ZenlelioPortalLicenseActivationUrl = commandLineOptionsService.Environment == ApplicationEnvironment.Staging
                ? "https://offline-license.example/" :
                  "https://portal-stage.example/software-license/activation";

            BackwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.BackText);
            Header = new ResourcesLocalizationData(LocalizationKey.RevokePreparationViewModel_Header);
            CanSelect = true;
            CanDeselectForward = true;
            // The forward button text is not set here but in LazyInitialize.
            IsTabPanelVisible = false;

            _Logger.LogTrace("ViewModel is created");
        }

        #endregion

        #region ...methods...

        public void LazyInitialize((ILicenseWizardEx License, string ActivationId) parameters)
        {
            // Only the first call does any work; later calls return here even if they bring a
            // different license or activation id.
            if (IsInitialized)
            {
                return;
            }
            ForwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.DeactivateButtonText);
            // Keeps the service products whose ActivationId equals the given one: for products
            // with ids A, A and B and id A the list holds two items, with no match it is empty,
            // and when Products is null ProductsToRevoke becomes null.
            parameters.License.ProductsToRevoke = _LicenseService.Products?.Where(
                p => p.ActivationId == parameters.ActivationId)
                .ToList();

            // Cleared first so that an offline license ends with no secondary content.
            SecondaryContent = null;
            if (parameters.License.IsOnline)
            {
                SecondaryContent= _SimpleComponentModelService.GetContractedViewModelLazyInitialize<ISwitchOnlineOfflineRevocationSecondaryContentUiContract>()
                    .AddLazyParameter(parameters.License)
                    .AddLazyParameter(parameters.ActivationId)
                    .LazyInitialize();
            }

            // Set only after all steps succeed, so a call that throws before here leaves the item
            // uninitialized and a later call runs again.
            IsInitialized = true;
            _Logger.LogDebug("ViewModel is initialized with product {activationId}", parameters.ActivationId);
        }

        private void OnClickHyperlink()
        {
            _Logger.LogDebug("Open URL {url}", ZenlelioPortalLicenseActivationUrl);
            _DefaultApplicationLauncher.OpenUrlInDefaultBrowser(ZenlelioPortalLicenseActivationUrl, null);
        }

        #endregion

        #region ...properties...

        public bool IsInitialized { get; private set; }

        public bool ShowDetails
        {
            get => _ShowDetails;
            set => SetProperty(ref _ShowDetails, value);
        }

        public string ZenlelioPortalLicenseActivationUrl { get; }
        public ICommand OpenHyperlinkToZenlelioPortalLicenseActivationCommand { get; }

        #endregion
    }
}
