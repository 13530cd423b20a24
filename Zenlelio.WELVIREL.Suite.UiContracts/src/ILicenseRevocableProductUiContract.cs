/*
 * Lays out one product in a revocation list: identity and version strings, lock criteria, a
 * network flag, a settable Revoke flag for the user's choice, and Model, the underlying
 * ILicenseProduct.
 */
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LicenseRevocableProductViewModel).
    /// </summary>
    public interface ILicenseRevocableProductUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string Name { get; }

        string DisplayVersion { get; }

        bool Revoke { get; set; }

        string ActivationId { get; }

        bool IsNetwork { get; }

        LicenseLockCriteria LockCriteria { get; }

        string Id { get; }

        string EntitlementId { get; }

        ILicenseProduct Model { get; }
    }
}
