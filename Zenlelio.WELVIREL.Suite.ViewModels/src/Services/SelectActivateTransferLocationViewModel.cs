/*
 * Lets the user pick the transfer location for an activation, via the base class, and shows one
 * assign view model per activatable item of the surrounding job. OnSelect reads the items from the
 * parent, which must be an IActivateAndInstallLicenseJobContext. It wraps each item in an
 * AssignLicenseActivatableIdViewModel and subscribes to its PropertyChanged. Forward navigation is
 * allowed only while the base reports no folder path problem and every item is valid, and an
 * item's IsValid change triggers the check again.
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
    /// This view model is a wizard item of the "Activation parameter, Details" step.
    /// </summary>
    [ViewModelExport(typeof(ISelectActivateTransferLocationWizardItemUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class SelectActivateTransferLocationViewModel : SelectBaseTransferLocationViewModel, ISelectActivateTransferLocationWizardItemUiContract

    {
        #region ...fields...

        private readonly ILicenseServiceContract _LicenseService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly IEnvironmentServiceContract _EnvironmentService;

        /// <summary>
        /// Null until the first OnSelect replaces it with a new list.
        /// </summary>
        private IReadOnlyList<IAssignLicenseProductUiContract> _ActivatableIdsToAssign;

        private readonly Microsoft.Extensions.Logging.ILogger<SelectActivateTransferLocationViewModel> _Logger;

        #endregion

        #region ...init...

        /// <summary>
        /// Initializes a new instance of this class.
        /// Used by the import constructor as well as used by inheritors.
        /// </summary>
        [ImportingConstructor]
        public SelectActivateTransferLocationViewModel([Import] IDirectoryServiceContract directoryService,
            [Import][UsedImplicitly] ISuiteDialogServiceContract dialogServiceContract,
            [Import][UsedImplicitly] ILicenseServiceContract licenseService,
            [Import][UsedImplicitly] IMainThreadServiceContract mainThreadService,
            [Import][UsedImplicitly] IEnvironmentServiceContract environmentService,
            [Import][UsedImplicitly] Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
            : base(directoryService, dialogServiceContract, loggerFactory)
        {
            _LicenseService = licenseService;
            _MainThreadService = mainThreadService;
            _EnvironmentService = environmentService;

            Header = new ResourcesLocalizationData(LocalizationKey.SelectActivateTransferLocationViewModel_Header);
            ForwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.FinishText);
            ForwardHereButtonMode = EUIWizardButtonMode.Primary;
            IsBackwardHereButtonVisible = false;

            _Logger = new Microsoft.Extensions.Logging.Logger<SelectActivateTransferLocationViewModel>(loggerFactory);
            _Logger.LogTrace("ViewModel is created");
        }

        #endregion

        #region ...methods...

        protected override void OnSelect()
        {
            // The direct cast throws InvalidCastException when the parent is not an activation job
            // context.
            var activatables = ((IActivateAndInstallLicenseJobContext)_Parent).GetActivatableItems();
            // Each wrapper gets the parent, the license and main thread services, this machine's
            // name and true, and every selection builds a fresh list.
            ActivatableIdsToAssign = activatables.Select(activatable => new AssignLicenseActivatableIdViewModel(activatable, _Parent, _LicenseService, _MainThreadService, _EnvironmentService.MachineName, true)).ToList();
            _Logger.LogDebug("Number of ActivatableIds to assign: {number}", ActivatableIdsToAssign.Count);

            foreach(var id in ActivatableIdsToAssign)
            {
                // Subscribing lets an item's validity change re-run UpdateCanDeselectForward
                // without the user leaving the step.
                id.PropertyChanged += OnLicenseActivatableIdPropertyChanged;
            }
        }

        protected override void UpdateCanDeselectForward()
        {
            // All is true for an empty list, so with no activatable items only the folder check
            // counts; the list must already be set by OnSelect, because All throws
            // ArgumentNullException on null.
            CanDeselectForward = (InvalidFolderPathMessage == null) &&
                                 (ActivatableIdsToAssign.All(id => id.IsValid));
        }

        private void OnLicenseActivatableIdPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes of the items are ignored, since only IsValid feeds the
            // forward check.
            if (e.PropertyName == nameof(IAssignLicenseProductUiContract.IsValid))
            {
                UpdateCanDeselectForward();
            }
        }

        #endregion

        #region ...properties...

        public IReadOnlyList<IAssignLicenseProductUiContract> ActivatableIdsToAssign
        {
            get => _ActivatableIdsToAssign;

            // Assigned through SetProperty so that bindings are notified of the new list.
            private set => SetProperty(ref _ActivatableIdsToAssign, value);
        }

        #endregion
    }
}
