// Stand-in for the outside CodeMeter .NET API: the option and error enumerations that the callers
// in SuiteCodeMeterApi pass. Where the callers spell one option two ways, both names stand for the same value.

namespace CodeMeter
{
    public enum CmAccessOption : uint
    {
        CM_ACCESS2_LOCAL = 0,
        CM_ACCESS2_REMOTE = 1,
        CM_ACCESS2_SEARCH_NET = 2,
        CMACCESS_OPT_LOCAL = CM_ACCESS2_LOCAL,
        CMACCESS_OPT_HOST = CM_ACCESS2_REMOTE,
    }

    public enum CmGetBoxesOption : uint
    {
        CM_GET_BOXES_ALL = 0,
        CMGETBOXES_OPT_NONE = CM_GET_BOXES_ALL,
    }

    [Flags]
    public enum CmGetServersOption : uint
    {
        CMGETSERVERS_OPT_LOCAL = 0x0001,
        CMGETSERVERS_OPT_NETWORK = 0x0002,
        CM_GSO_EXIST_NET = 0x0004,
        CM_GSO_PROBE_NET = 0x0008,
    }

    [Flags]
    public enum CmCheckEventsOption : uint
    {
        CM_CE_BOXADDED = 0x0001,
        CM_CE_BOXREMOVED = 0x0002,
    }

    public enum CmGetInfoOption : uint
    {
        CM_GI_LIST_ALL_PI = 1,
        CM_GI_LT_TRANSFER_OPTIONS,
        CM_GI_BOX_ENTRY_INFO2,
        CM_GI_ENTRY_DATA,
        CM_GI_PI_TEXT,
        CM_GI_LT_HISTORY,
        CM_GI_NETINFO_CLUSTER,
        CM_GI_NETINFO_USER_EXT,
        CM_GI_ACT_LICENSE_INFO2,
        CM_GI_CLOUD_LICENSE_INFO,
    }

    public enum CmGetContextFileOption : uint
    {
        CMGETCONTEXTFILE_OPT_NONE = 0,
    }

    public enum CmExecuteRemoteUpdateOption : uint
    {
        CMEXECUTEREMOTEUPDATE_OPT_IMPORT = 1,
    }

    public enum ErrorCodes2 : int
    {
        NoError = 0,
        NotAvailable = 1,
    }

    /// <summary>
    /// These enumerations have no members in this stub, so callers can only cast numbers to them.
    /// In the CodeMeter API they name the flags of their calls.
    /// </summary>
    public enum CmCryptOption : uint { }
    public enum CmGetBoxContentsOption : uint { }
    public enum CmGetLastErrorTextOption : uint { }
    public enum CmCreateProductItemOptionOption : uint { }
    public enum GlobalProgrammingOption : uint { }
    public enum CmValidateEntryOption : uint { }
    public enum CmEnablingWriteApplicationKeyOption : uint { }
    public enum CmActLicenseControlOption : uint { }
    public enum CmRevalidateOption : uint { }
    public enum CmLtFlags : uint { }
    public enum CmLtCleanupOption : uint { }
    public enum CmConvertTimeOption : uint { }
}
