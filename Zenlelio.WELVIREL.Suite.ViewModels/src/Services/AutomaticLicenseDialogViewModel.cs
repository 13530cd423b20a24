/*
 * Runs a license dialog for automatic online activation. LazyInitialize resolves a string into
 * activatable ids through the license service, and CreateWizard passes them to a
 * LicenseWizardViewModel created in OnlineAutomaticActivation mode. The ids are null if
 * initialization has not succeeded.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    [ViewModelExport(typeof(IAutomaticLicenseDialogUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExcludeFromCodeCoverage]
    [method: ImportingConstructor]
    internal class AutomaticLicenseDialogViewModel(
        [Import(AllowDefault = false)] ISuiteDialogServiceExContract suiteDialogService,
        [Import(AllowDefault = false)] IEnvironmentServiceContract environmentServiceContract,
        [Import(AllowDefault = false)] IDirectoryServiceContract directoryService,
        [Import(AllowDefault = false)] ILicenseWizardItemsProvider licenseActivationWizardItemsProvider,
        [Import(AllowDefault = false)] ILicenseServiceContract licenseServiceContract,
        [Import(AllowDefault = false)] ILoggerFactory loggerFactory) : LicenseDialogBaseViewModel(suiteDialogService), IAutomaticLicenseDialogUiContract, ILazyInitialization<ValueTuple<string>>
    {
        #region Private Fields

        /// <summary>
        /// These fields capture the primary constructor parameters for use in CreateWizard.
        /// </summary>
        private readonly ISuiteDialogServiceExContract _SuiteDialogService = suiteDialogService;
        private readonly IEnvironmentServiceContract _EnvironmentServiceContract = environmentServiceContract;
        private readonly ILicenseWizardItemsProvider _LicenseActivationWizardItemsProvider = licenseActivationWizardItemsProvider;
        private readonly ILicenseServiceContract _LicenseServiceContract = licenseServiceContract;
        private readonly ILoggerFactory _LoggerFactory = loggerFactory;

        /// <summary>
        /// Set only by a successful LazyInitialize.
        /// </summary>
        private IReadOnlyList<ILicenseActivatableId>? _AutomaticActivatableIds;

        #endregion Private Fields

        #region ILazyInitialization

        /// <summary>
        /// Blocks on the asynchronous resolve. If there is no valid list or any invalid entry, it
        /// returns without setting IsInitialized, so a later call resolves again. For example, two
        /// valid ids and one invalid id leave the dialog uninitialized.
        /// </summary>
        public void LazyInitialize(ValueTuple<string> parameters)
        {
            if (IsInitialized)
            {
                return;
            }

            var response = _LicenseServiceContract.ResolveActivatableIdAsync(parameters.Item1, false).Result;

            if (response.Valid == null || (response.Invalid != null && response.Invalid.Any()))
            {
                return;
            }

            _AutomaticActivatableIds = response.Valid;

            IsInitialized = true;
        }

        #endregion ILazyInitialization

        #region LicenseDialogBaseViewModel

        /// <summary>
        /// The license service's online flag is read at the moment the wizard is created.
        /// </summary>
        protected override ILicenseWizard CreateWizard() => new LicenseWizardViewModel(LicenseWizardMode.OnlineAutomaticActivation, _SuiteDialogService, _EnvironmentServiceContract,
            _LicenseActivationWizardItemsProvider, _LoggerFactory, _LicenseServiceContract.IsOnline, automaticActivatableIds: _AutomaticActivatableIds);

        #endregion LicenseDialogBaseViewModel

        #region IAutomaticLicenseDialogUiContract

        /// <summary>
        /// True only after the resolved ids have been stored.
        /// </summary>
        public bool IsInitialized { get; private set; }

        #endregion IAutomaticLicenseDialogUiContract
    }
}
