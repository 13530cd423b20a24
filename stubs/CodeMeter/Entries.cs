// Stand-in for the outside CodeMeter .NET API: the access and entry types that the callers in SuiteCodeMeterApi
// fill or read. The stand-in Api returns none of the result types (no box, entry or licence
// information is ever granted). Types that callers only pass through carry no members.

namespace CodeMeter
{
    public class CmAccess
    {
        [Flags]
        public enum Option : uint
        {
            CM_ACCESS_LOCAL = 0x0001,
            CM_ACCESS_OFFLINE = 0x0002,
            CM_ACCESS_SILENT = 0x0004,
            CM_ACCESSCTRL_SUBSYS = 0x0100,
            CM_ACCESSCTRL_PRODUCT = 0x0200,
            CM_ACCESSCTRL_NOWBINDING = 0x0400,
            CM_ACCESSCTRL_PI = 0x0800,
        }

        public enum EntryOption : uint
        {
            CM_PEO_NAMETEXT = 1,
        }
    }

    public class CmAccess2
    {
        public CmAccess.Option Ctrl { get; set; }
        public string Servername { get; set; } = string.Empty;
        public ushort BoxMask { get; set; }
        public uint SerialNumber { get; set; }
        public uint FirmCode { get; set; }
        public uint ProductCode { get; set; }
        public uint ProductItemReference { get; set; }
    }

    public class CmBoxInfo
    {
        public ushort BoxMask { get; set; }
        public uint SerialNumber { get; set; }
        public byte MajorVersion { get; set; }
        public byte MinorVersion { get; set; }
    }

    public class CmBoxEntry
    {
    }

    public class CmBoxEntry2
    {
        public enum Status : uint
        {
            Deleted = 1,
        }

        [Flags]
        public enum Flags : uint
        {
            BORROWREDUCE = 0x0001,
        }

        public uint FirmCode { get; set; }
        public uint ProductCode { get; set; }
        public uint ProductItemRef { get; set; }
        public uint ModuleRef { get; set; }
        public uint LicenseQuantity { get; set; }
        public Flags LicenseQuantityFlags { get; set; }
        public uint FeatureMap { get; set; }
        public CmTime ExpirationTime { get; set; } = new();
        public CmTime TransferBorrowExpirationTime { get; set; } = new();
        public string FirmItemText { get; set; } = string.Empty;
    }

    public class CmPiEntryBase
    {
        public uint ProductCode { get; set; }
        public uint ProductItemRef { get; set; }
        public CmBoxEntry2.Status TransferStatus { get; set; }
    }

    public class CmEntryData
    {
        public uint Ctrl { get; set; }
        public byte[] Data { get; set; } = [];
        public uint DataLen { get; set; }
    }

    public class CmActLicenseInfo2
    {
        public string CmActId { get; set; } = string.Empty;
        public uint FirmCode { get; set; }
        public uint TelephoneId { get; set; }
    }

    public class CmCloudLicenseInfo
    {
        public string CmActId { get; set; } = string.Empty;
        public uint FirmCode { get; set; }
    }

    public class CmFas
    {
        public ushort Mask { get; set; }
        public uint Serial { get; set; }
    }

    public static class CmConvert
    {
        public static CmAccess.EntryOption ToGlobalEntryOption(uint ctrl)
        {
            return (CmAccess.EntryOption)ctrl;
        }
    }

    /// <summary>
    /// These classes and CmBoxEntry have no members in this stub. In the CodeMeter API they carry
    /// the fields of the structures their calls fill or read.
    /// </summary>
    public class CmLicenseInfo { }
    public class CmSerial { }
    public class CmCrypt { }
    public class CmCrypt2 { }
    public class CmCryptSim { }
    public class CmCryptSim2 { }
    public class CmPioCk { }
    public class CmSecureData { }
    public class CmVersion { }
    public class CmReserveFi { }
    public class CmCreateItem { }
    public class CmSignedListKeyInfo { }
    public class CmEnablingAppContext { }
    public class CmAuthenticate { }
    public class CmActFileInfo { }
    public class CmActFileInfo2 { }
    public class CmActSymKey { }
    public class CmActDigest { }
    public class CmActActivation { }
    public class CmLtRequest { }
    public class CmLtTransfer { }
    public class CmLtTransferOptions { }
    public class CmLtHistory { }
    public class CmNetInfoCluster { }
    public class CmNetInfoUserExt { }
}
