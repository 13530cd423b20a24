/*
 * Central license contract: it refreshes license state, queries licenses and products, resolves
 * activatable IDs, and runs the activation, export, import, revocation and uninstall jobs, each
 * one driven by its own job context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ILicenseServiceContract : INotifyPropertyChanged
    {
        /// <summary>
        /// The yyyyMMdd_HHmmss format puts year, month, day, hour, minute and second into each file
        /// name, so the names sort chronologically; two requests made within the same second get
        /// the same name.
        /// </summary>
        public const string ACTIVATION_REQUEST_FILE_TEMPLATE = "ActivationRequest_{0:yyyyMMdd_HHmmss}.json";
        public const string REVOCATION_REQUEST_FILE_TEMPLATE = "RevocationRequest_{0:yyyyMMdd_HHmmss}.json";

        Task RefreshAsync(bool forceRefresh = false);

        IReadOnlyList<ILicense> GetLicenses(bool ignoreQuantity, bool? getOnlyActive, LicenseTechnology? technology, bool ignoreExpiryDate = false);

        Task<ActivatableIdResponse> ResolveActivatableIdAsync(string id, bool forceOffline);

        /// <summary>
        /// Activation, import and revocation return a bool, while the export operations return a
        /// LicenseExportResponse.
        /// </summary>
        Task<bool> ActivateAndInstallAsync(IActivateAndInstallLicenseJobContext context);
        Task<LicenseExportResponse> ExportActivationInformationAsync(IExportActivationInformationLicenseJobContext context);
        Task<bool> ImportActivatedInformationAndInstallAsync(IImportActivatedInformationAndInstallLicenseJobContext context);
        Task<bool> RevokeAndUninstallAsync(IRevokeAndUninstallLicenseJobContext context);
        Task<LicenseExportResponse> ExportRevocationInformationAndUninstallAsync(IExportRevocationInformationAndUninstallLicenseJobContext context);
        Task<LicenseExportResponse> ExportActivatedInformationAsync(IExportActivatedInformationLicenseJobContext context);

        string GetActivatedInformationFileName(IExportActivatedInformationLicenseJobContext context);

        bool IsRefreshing { get; }
        bool IsOnline { get; }
        DateTime? TimeOfLastRefresh { get; }
        IReadOnlyList<ILicense> ActiveLicenses { get; }
        IReadOnlyList<ILicenseProduct> Products { get; }
        IReadOnlyList<string> Dongles { get; }
    }
}
