// Stand-in for the outside Zenlelio.Licensing connector (Zenlelio.Licensing.EnforcementNet): the
// connector contract ISwlConnector, the feature contract IFeature, the log delegate and the
// enumerations that the callers in SuiteThalesApi use.

using Zenlelio.Licensing.Data.TransferObjects;
using Zenlelio.Licensing.Data.TransferObjects.V2;

namespace Zenlelio.Licensing.EnforcementNet
{
    public static class NativeLibrary
    {
        public delegate void LogMessageDelegate(string message);
    }

    public enum SwlEnvironment
    {
        Production,
        Staging,
    }

    public enum LockingCriterion
    {
        Machine,
        Fingerprint,
    }

    public interface IFeature
    {
        string Name { get; }
        string Version { get; }
        string Startdate { get; }
        string Expirydate { get; }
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

    public interface ISwlConnector : IDisposable
    {
        void RegisterDongleAppCallback(Action<string, int> callback);
        void CreateScpConfiguration(string customerId, string machineName);
        void SyncCloudServedLease();
        void Shutdown();
        void CreatePersistence();
        Task<GetActivatableItemsResponse> GetActivatableItems(List<string> itemIds, string deviceName, bool includeFnpTrustedStorage, bool includeLease);
        IEnumerable<IFeature> GetAllFeatureList();
        Task<ActivationResponseV2> Activate(Dictionary<string, int> itemIdsWithQuantity, LockingCriterion lockingCriterion, string customDongleValue, string fnpTrustedStorageRequest);
        string GetActivationRequestFileContent(Dictionary<string, int> itemIdsWithQuantity, LockingCriterion lockingCriterion, string customDongleValue, string fnpTrustedStorageRequest);
        ActivationResponseV2 ProcessActivationFile(string fileName);
        Task<PermissionTicketResponse> RequestPermissionTicket(string activationId);
        void OfflineInstallLicenseString(bool networkLicense, string licenseString);
        string OfflineRevocateOneStep(bool networkLicense, string activationId);
        string OfflineRevocate(bool networkLicense, string permissionTicket, string activationId);
        string OfflineRevocate(bool networkLicense, List<string> permissionTickets, string activationId);
        Task SubmitRevocationProof(string activationId, RevocationProofItem revocationProof);
        Task<AssociateFingerprintResponse_V3_0> AssignFingerprint(List<string> itemIds);
        Task<DeassignFingerprintResponse> DeassignFingerprint(List<string> itemIds);
        void AddCustomDevice(string customDeviceId);
        void RemoveCustomDevice(string customDeviceId);
        List<string> GetCustomDeviceList();
        Task<bool> IsOnline { get; }
    }
}
