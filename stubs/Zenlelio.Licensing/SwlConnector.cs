// Stand-in for the outside Zenlelio.Licensing connector (Zenlelio.Licensing.EnforcementNet:
// SwlConnector), which no registry serves. It is a licence runtime, so it always refuses: the
// constructor succeeds (the caller waits on it), callbacks, SCP configuration, shutdown and
// dispose do nothing, it is never online, its feature and device lists are empty, and every
// other call throws ZenlelioLicensingException with the error code "refused", whatever the
// input, date or setting. Only the members that the callers in SuiteThalesApi use are here.

using Zenlelio.Licensing.Data.Exceptions;
using Zenlelio.Licensing.Data.TransferObjects;
using Zenlelio.Licensing.Data.TransferObjects.V2;

namespace Zenlelio.Licensing.EnforcementNet
{
    public class SwlConnector : ISwlConnector
    {
        public const string REFUSED_ERROR_CODE = "refused";

        private readonly NativeLibrary.LogMessageDelegate _LogError;

        public SwlConnector(NativeLibrary.LogMessageDelegate logMessage, NativeLibrary.LogMessageDelegate logError,
            NativeLibrary.LogMessageDelegate logDebug, SwlEnvironment environment, string servers, string? stageKey)
        {
            _LogError = logError;
        }

        public void RegisterDongleAppCallback(Action<string, int> callback)
        {
        }

        public void CreateScpConfiguration(string customerId, string machineName)
        {
        }

        public void SyncCloudServedLease() => throw Refused();

        public void Shutdown()
        {
        }

        public void CreatePersistence() => throw Refused();

        public Task<GetActivatableItemsResponse> GetActivatableItems(List<string> itemIds, string deviceName, bool includeFnpTrustedStorage, bool includeLease) => throw Refused();

        public IEnumerable<IFeature> GetAllFeatureList() => [];

        public Task<ActivationResponseV2> Activate(Dictionary<string, int> itemIdsWithQuantity, LockingCriterion lockingCriterion, string customDongleValue, string fnpTrustedStorageRequest) => throw Refused();

        public string GetActivationRequestFileContent(Dictionary<string, int> itemIdsWithQuantity, LockingCriterion lockingCriterion, string customDongleValue, string fnpTrustedStorageRequest) => throw Refused();

        public ActivationResponseV2 ProcessActivationFile(string fileName) => throw Refused();

        public Task<PermissionTicketResponse> RequestPermissionTicket(string activationId) => throw Refused();

        public void OfflineInstallLicenseString(bool networkLicense, string licenseString) => throw Refused();

        public string OfflineRevocateOneStep(bool networkLicense, string activationId) => throw Refused();

        public string OfflineRevocate(bool networkLicense, string permissionTicket, string activationId) => throw Refused();

        public string OfflineRevocate(bool networkLicense, List<string> permissionTickets, string activationId) => throw Refused();

        public Task SubmitRevocationProof(string activationId, RevocationProofItem revocationProof) => throw Refused();

        public Task<AssociateFingerprintResponse_V3_0> AssignFingerprint(List<string> itemIds) => throw Refused();

        public Task<DeassignFingerprintResponse> DeassignFingerprint(List<string> itemIds) => throw Refused();

        public void AddCustomDevice(string customDeviceId) => throw Refused();

        public void RemoveCustomDevice(string customDeviceId) => throw Refused();

        public List<string> GetCustomDeviceList() => [];

        public Task<bool> IsOnline => Task.FromResult(false);

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        private ZenlelioLicensingException Refused()
        {
            const string message = "The licence runtime is not available: the request is refused.";
            _LogError?.Invoke(message);
            return new ZenlelioLicensingException(message) { ErrorCode = REFUSED_ERROR_CODE };
        }
    }
}
