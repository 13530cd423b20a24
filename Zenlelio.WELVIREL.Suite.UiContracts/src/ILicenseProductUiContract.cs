/*
 * Lays out one license product for the overview and its details. It has identity strings, lock
 * criteria, a localized expiry date, features and additional values. Its commands close details,
 * open management, update, revoke, and export the license and log files, and it also holds a
 * progress value and a thread-safe log of LicenseJobContextLogEntry items.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LicenseProductViewModel).
    /// </summary>
    public interface ILicenseProductUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string Name { get; }

        string Version { get; }

        /// <summary>
        /// Nullable, unlike LockCriteria on ILicenseRevocableProductUiContract, so views must
        /// handle a product with no lock criteria.
        /// </summary>
        LicenseLockCriteria? LockCriteria { get; }

        string Id { get; }

        string EntitlementId { get; }

        string ActivationId { get; }

        ILocalizationData ExpiryDate { get; }

        IReadOnlyList<ILicenseFeatureUiContract> Features { get; }

        ILocalizationData UpdateLicenseDescription { get; }

        ICommand CloseLicenseDetailsCommand { get; }

        ICommand OpenLicenseManagementCommand { get; }

        ICommand UpdateLicenseCommand { get; }

        ICommand ExportLogfilesCommand { get; }

        ICommand RevokeLicenseCommand { get; }

        ICommand ExportLicenseCommand { get; }

        IReadOnlyList<ILicenseAdditionalValueUiContract> AdditionalValues { get; }

        bool IsCollectingSupportData { get; }

        bool IsActive { get; }

        bool IsNetwork { get; }

        bool IsInitialized { get; }

        /// <summary>
        /// This flag and Progress are the only settable members, so any holder of the contract can
        /// update them, not only the view.
        /// </summary>
        bool IsUpdateLicenseUrlCheckRunning { get; set; }

        bool HasDongleLicenseFileStored { get; }

        double Progress { get; set; }

        IThreadSafeObservableCollection<LicenseJobContextLogEntry> Log { get; }

        /// <summary>
        /// Nullable, so bindings must allow a missing path.
        /// </summary>
        string? ExportFilePath { get; }
    }
}
