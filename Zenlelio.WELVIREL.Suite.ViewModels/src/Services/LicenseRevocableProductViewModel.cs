/*
 * Wraps one ILicenseProduct for a revocation list: the name, version, id and licensing fields read
 * straight through to Model, and only Revoke keeps its own state. Revoke starts true when the
 * product's ActivationId equals the id handed to the constructor, and each real change of it
 * raises PropertyChanged before calling the optional select callback with this instance.
 */
using System;
using System.ComponentModel.Composition;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    [ViewModelExport(typeof(ILicenseRevocableProductUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class LicenseRevocableProductViewModel : UIViewModel, ILicenseRevocableProductUiContract
    {
        private readonly Action<ILicenseRevocableProductUiContract> _SelectAction;
        private bool _Revoke;

        /// <summary>
        /// Throws ArgumentNullException for a null model; a null selectAction is allowed and just
        /// means Revoke changes only raise PropertyChanged.
        /// </summary>
        public LicenseRevocableProductViewModel(ILicenseProduct model, string id, Action<ILicenseRevocableProductUiContract> selectAction)
        {
            Model = model ?? throw new ArgumentNullException(nameof(model));
            _SelectAction = selectAction;
            // mark current product to revoke, for that we check the current ActivationId with the parameter 'id'
            if (Model.ActivationId == id)
            {
                _Revoke = true;
            }
        }

        public string Name => Model.Name;

        public string DisplayVersion => Model.DisplayVersion;

        public bool Revoke
        {
            get => _Revoke;

            set
            {
                // Setting the same value again returns here, so neither the notification nor the
                // callback fires.
                if (_Revoke == value)
                {
                    return;
                }

                _Revoke = value;
                OnPropertyChanged(nameof(Revoke));
                _SelectAction?.Invoke(this);
            }
        }

        public string ActivationId => Model.ActivationId;

        public bool IsNetwork => Model.IsNetwork;

        public LicenseLockCriteria LockCriteria => Model.LockCriteria;

        public string Id => Model.Id;

        public string EntitlementId => Model.EntitlementId;

        public ILicenseProduct Model { get; }
    }
}
