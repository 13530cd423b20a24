// Stand-in for the outside Zenlelio.Licensing connector: the transfer objects that the callers in
// SuiteThalesApi read (Zenlelio.Licensing.Data.TransferObjects and .V2). The stand-in connector never
// returns any of them; RevocationProofItem is also read from JSON by the callers.

namespace Zenlelio.Licensing.Data.TransferObjects
{
    public class InvalidItem
    {
        public string ItemId { get; set; }
        public string Reason { get; set; }
    }

    public class ActivatableItem
    {
        public enum LicenseBinding
        {
            Undefined,
            Hardware,
            Fingerprint,
        }

        public string ProductKey { get; set; }
        public string EntitlementId { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public bool IsFloating { get; set; }
        public string LicenseMode { get; set; }
        public List<string> LicenseBindings { get; set; }
    }

    public class GetActivatableItemsResponse
    {
        public List<ActivatableItem> ActivatableItems { get; set; }
        public List<InvalidItem> InvalidActivatableItems { get; set; }
    }

    public class PermissionTicketResponse
    {
        public string Item { get; set; }
        public string Data { get; set; }
        public List<string> DataList { get; set; }
    }

    public class RevokeProofs
    {
        public List<string> RevokeProof { get; set; }
    }

    public class RevocationProof
    {
        public string RevokeProof { get; set; }
        public RevokeProofs RevokeProofs { get; set; }
    }

    public class RevocationProofItem
    {
        public string Version { get; set; }
        public string ProductKey { get; set; }
        public RevocationProof Revocation { get; set; }
    }

    public class FingerprintFeature
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string ProductKeyId { get; set; }
    }

    public class AssociateFingerprintResponse_V3_0
    {
        public List<string> InvalidItemIds { get; set; }
        public List<InvalidItem> InvalidItems { get; set; }
        public string CustomerId { get; set; }
        public List<FingerprintFeature> Features { get; set; }
    }

    public class DeassignFingerprintResponse
    {
        public List<string> InvalidItemIds { get; set; }
        public List<InvalidItem> InvalidItems { get; set; }
    }
}

namespace Zenlelio.Licensing.Data.TransferObjects.V2
{
    using Zenlelio.Licensing.Data.TransferObjects;

    public class LicenseFileItem
    {
        public string EntitlementId { get; set; }
        public string ProductKeyId { get; set; }
        public string ActivationId { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
    }

    public class LicenseFile
    {
        public string DeviceId { get; set; }
        public string Extension { get; set; }
        public string LicenseString { get; set; }
        public string FileName { get; set; }
        public List<LicenseFileItem> Items { get; set; }
    }

    public class ActivationResponseV2
    {
        public List<LicenseFile> Licenses { get; set; }
        public List<InvalidItem> InvalidItems { get; set; }
    }
}
