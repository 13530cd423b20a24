/*
 * Declares the contract for an asynchronous licensing connector. Callers connect, query
 * activatable items and features, activate or build activation request content, install and revoke
 * licenses offline, assign fingerprints, manage custom devices and check online status. Many
 * results are tuples that pair successful items with InvalidItem entries, so one call can report
 * both. The interface extends IAsyncDisposable, so owners release it through DisposeAsync or await
 * using. The nested records and IFeature are the data shapes these methods exchange.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.SuiteThalesApi
{
    internal interface IThreadSafeSwlConnectorWrapper : IAsyncDisposable
    {
        /// <summary>
        /// Handlers get a csvList string and a count, as DongleChangeDelegate declares.
        /// </summary>
        event DongleChangeDelegate DongleChanged;

        bool CheckPersistenceKey();

        Task CreatePersistenceAsync();

        /// <summary>
        /// The timestamp defaults to null. LastSyncCloudServedLeaseTimestamp has the same type, so
        /// its value can be passed to a later call.
        /// </summary>
        Task ConnectAsync(DateTimeOffset? lastSyncCloudServedLeaseTimestamp = null);

        /// <summary>
        /// Both include flags default to false, so callers must opt in to the extra data.
        /// </summary>
        Task<(IReadOnlyList<ActivatableItem> ActivatableItems, IReadOnlyList<InvalidItem> InvalidItems)> GetActivatableItemsAsync(IReadOnlyList<string> itemIds, string deviceName = "", bool includeFnpTrustedStorage = false, bool includeLease = false);

        Task<IReadOnlyList<IFeature>> GetAllFeatureListAsync();

        /// <summary>
        /// The dictionary maps item ids to quantities, so each id appears at most once per call.
        /// </summary>
        Task<(IReadOnlyList<LicenseFile> Activated, IReadOnlyList<InvalidItem> Invalid)> ActivateAsync(
            IReadOnlyDictionary<string, int> itemIdsWithQuantity,
            LicenseLockCriteria lockCriteria,
            string customDongleValue = "",
            string fnpTrustedStorageRequest = "");

        /// <summary>
        /// Takes the same arguments as ActivateAsync but yields one string instead of license
        /// files.
        /// </summary>
        Task<string> GetActivationRequestFileContentAsync(
            IReadOnlyDictionary<string, int> itemIdsWithQuantity,
            LicenseLockCriteria lockCriteria,
            string customDongleValue = "",
            string fnpTrustedStorageRequest = "");

        Task<(IReadOnlyList<LicenseFile> ProcessedFiles, IReadOnlyList<InvalidItem> InvalidItems)> ProcessActivationFileAsync(string fileName);

        /// <summary>
        /// The list part of the result matches the type of the OfflineRevocateAsync overload that
        /// takes several tickets.
        /// </summary>
        Task<(string permissionTicket, string permissionTicketData, IReadOnlyList<string> permissionTicketList)> RequestPermissionTicketAsync(string activationId);

        Task OfflineInstallLicenseStringAsync(bool networkLic, string activatedLicenseString);

        Task<string> OfflineRevocateOneStepAsync(bool networkLic, string activationId);

        /// <summary>
        /// Both overloads return the same tuple, whose fields match SubmitRevocationProofAsync's
        /// parameters after activationId, so results can be forwarded.
        /// </summary>
        Task<(string version, string productKey, string revokeProof, IReadOnlyList<string> revokeProofs)> OfflineRevocateAsync(
            bool networkLic,
            string permissionTicket,
            string activationId);

        Task<(string version, string productKey, string revokeProof, IReadOnlyList<string> revokeProofs)> OfflineRevocateAsync(
            bool networkLic,
            IReadOnlyList<string> permissionTickets,
            string activationId);

        Task SubmitRevocationProofAsync(string activationId, string version, string productKey, string revokeProof, IReadOnlyList<string> revokeProofs);

        /// <summary>
        /// Each feature is a named tuple of name, version and product key id.
        /// </summary>
        Task<(IReadOnlyList<string> FingerprintItemIds, IReadOnlyList<InvalidItem> InvalidItems, string CustomerId, IReadOnlyList<(string Name, string Version, string ProductKeyId)> Features)> AssignFingerprintAsync(IReadOnlyList<string> itemIds);

        Task<(IReadOnlyList<string> FingerprintItemIds, IReadOnlyList<InvalidItem> InvalidItems)> DeassignFingerprintAsync(IReadOnlyList<string> itemIds);

        Task AddCustomDeviceAsync(string customDeviceId);

        Task RemoveCustomDeviceAsync(string customDeviceId);

        Task<IReadOnlyList<string>> GetCustomDeviceListAsync();

        Task<bool> GetIsOnlineAsync();

        string LastCallErrorMessage { get; }

        string LastCallErrorCode { get; }

        DateTimeOffset? LastSyncCloudServedLeaseTimestamp { get; }

        /// <summary>
        /// Nested in the interface, so outside code refers to it through
        /// IThreadSafeSwlConnectorWrapper.
        /// </summary>
        public delegate void DongleChangeDelegate(string csvList, int count);

        /// <summary>
        /// Every positional parameter has a default, so new ActivatableItem() is valid and its
        /// LockCriteria is None.
        /// </summary>
        public record ActivatableItem(string ProductKey = null, string EntitlementId = null, string ProductName = null, string ProductVersion = null, bool IsFloating = false, string LicenseMode = null, LicenseLockCriteria LockCriteria = LicenseLockCriteria.None);

        public record LicenseFileDetails(string EntitlementId = null, string ProductKeyId = null, string ActivationId = null, string ProductName = null, string ProductVersion = null);
        /// <summary>
        /// Items defaults to null rather than an empty list, so readers must check for null.
        /// </summary>
        public record LicenseFile(string DeviceId = null, string Extension = null, string LicenseString = null, string FileName = null, IReadOnlyList<LicenseFileDetails> Items = null);

        public record InvalidItem(string ItemId = null, string Reason = null);

        /// <summary>
        /// Read-only view of one feature. Consumed and NumLicenses are plain ints.
        /// </summary>
        public interface IFeature
        {
            string Name { get; }
            string Version { get; }
            string StartDate { get; }
            string ExpiryDate { get; }
            string Source { get; }
            string LicenseMode { get; }
            int Consumed { get; }
            int NumLicenses { get; }
            string FeatureDisplayName { get; }
            string ProductName { get; }
            string ProductVersion { get; }
            string ProductKey { get; }
            string ActivationId { get; }
            string LockCriteria { get; }
            string EntitlementId { get; }
            bool IsActive { get; }
        }
    }
}
