/*
 * Talks to the local CodeMeter runtime through ICodeMeterApiContract to list license containers,
 * identify a container's kind, read its remote context and import remote updates. Each operation
 * opens a handle and then releases it: AccessSubsystem opens the whole runtime, locally or on a
 * named server, and AccessBox opens one container addressed by a "mask-serial" string that
 * CmSerial parses. The optional chosen container type is state shared between calls. It is set by
 * a constructor or by GetContainerType, it filters GetCmContainerList, and it supplies the firm
 * code that GetRemoteContext needs, so GetContainerType or the type constructor must run before
 * GetRemoteContext.
 */
using CodeMeter;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Zenlelio.WELVIREL.Suite.CodeMeterApi.Contracts;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi
{
    [ExcludeFromCodeCoverage]
    internal class CodeMeterWrapper : ICodeMeterWrapper
    {
        /// <summary>
        /// CmActId recorded for plain dongles, which expose neither CmAct nor cloud license
        /// information; it is the same "1000" value that JsonCmContainerType maps to CmDongle.
        /// </summary>
        public const string CM_ACT_ID_DONGLE_FALLBACK = "1000";

        private readonly ICodeMeterApiContract _CodeMeterApi;

        /// <summary>
        /// Acts as the list filter and as the source of the firm code for context reads; null means
        /// no filter. GetContainerType overwrites it with the type it detects.
        /// </summary>
        private JsonCmContainerType? _ChosenCmContainerType;

        public CodeMeterWrapper(ICodeMeterApiContract codeMeterApi)
        {
            _CodeMeterApi = codeMeterApi ?? throw new ArgumentNullException(nameof(codeMeterApi));
            _ChosenCmContainerType = null;
            CmContainerSerial = null;
        }

        /// <summary>
        /// The chained constructor has already null-checked codeMeterApi before the chosen type is
        /// stored here.
        /// </summary>
        public CodeMeterWrapper(ICodeMeterApiContract codeMeterApi, JsonCmContainerType cmContainerType) :
            this(codeMeterApi)
        {
            _ChosenCmContainerType = cmContainerType;
            CmContainerSerial = null;
        }

        /// <summary>
        /// Binds the wrapper to one container by its "mask-serial" string, which
        /// CheckIfContainerExists and GetContainerType address; no type filter is set.
        /// </summary>
        public CodeMeterWrapper(ICodeMeterApiContract codeMeterApi, string cmContainerSerial) : this(codeMeterApi)
        {
            _ChosenCmContainerType = null;
            CmContainerSerial = cmContainerSerial;
        }

        /// <summary>
        /// Requires a non-empty serial and then searches the local container list. That list is
        /// filtered by the chosen type if one is set, so a container of another type counts as
        /// absent.
        /// </summary>
        public bool CheckIfContainerExists()
        {
            return !string.IsNullOrEmpty(CmContainerSerial) && GetCmContainerList("").Contains(CmContainerSerial);
        }

        /// <summary>
        /// Retrieved all available CodeMeter processes running on this machine or on the network.
        /// https://docs.wibu.com/codemeter/ac8000422en
        /// </summary>
        /// <returns>Process name as string array.</returns>
        public string[] GetCmServers()
        {
            CmGetServersOption options = CmGetServersOption.CMGETSERVERS_OPT_LOCAL | CmGetServersOption.CMGETSERVERS_OPT_NETWORK;
            return _CodeMeterApi.CmGetServers(options);
        }

        /// <summary>
        /// Lists containers as "mask-serial" strings, e.g. mask 3 and serial 1234567 give
        /// "3-1234567". The runtime handle is used only to enumerate boxes; each box is then opened
        /// on its own to read its CmAct and cloud license information and classify it. Results come
        /// back in the SortedList's default string order, and a box reported twice would make Add
        /// throw.
        /// </summary>
        public string[] GetCmContainerList(string? server = "")
        {
            using HCMSysEntry? sysEntry = AccessSubsystem(server);
            CmBoxInfo[] cmBoxes = _CodeMeterApi.CmGetBoxes(sysEntry, CmGetBoxesOption.CMGETBOXES_OPT_NONE);

            _CodeMeterApi.CmRelease(sysEntry);

            SortedList<string?, string?> cmDongleList = [];
            foreach (CmBoxInfo cmBoxInfo in cmBoxes)
            {
                using HCMSysEntry? boxSysEntry = AccessBox($"{cmBoxInfo.BoxMask}-{cmBoxInfo.SerialNumber}");
                CmActLicenseInfo2? licenseInfo2 = _CodeMeterApi.CmGetInfoCmActLicenseInfo2(boxSysEntry);
                CmCloudLicenseInfo? cloudLicenseInfo = _CodeMeterApi.CmGetInfoCloudLicenseInfo(boxSysEntry);
                _CodeMeterApi.CmRelease(boxSysEntry);

                if (licenseInfo2 != null)
                {
                    // A non-zero telephone id is appended, e.g. CmActId "2000" with TelephoneId 5
                    // becomes "2000-5", and the chosen type's CmActId must equal that combined
                    // value.
                    string cmActId = licenseInfo2.CmActId;
                    if (licenseInfo2.TelephoneId != 0)
                    {
                        cmActId = $"{licenseInfo2.CmActId}-{licenseInfo2.TelephoneId}";
                    }

                    // With a filter set, a CmAct container is kept only when both the id and the
                    // firm code match.
                    if (_ChosenCmContainerType != null &&
                        (cmActId != _ChosenCmContainerType.CmActId || licenseInfo2.FirmCode != _ChosenCmContainerType.FirmCode))
                    {
                        continue;
                    }

                    cmDongleList.Add($"{cmBoxInfo.BoxMask}-{cmBoxInfo.SerialNumber}", "");
                }
                else if (cloudLicenseInfo != null)
                {
                    if (_ChosenCmContainerType != null &&
                        (cloudLicenseInfo.CmActId != _ChosenCmContainerType.CmActId || cloudLicenseInfo.FirmCode != _ChosenCmContainerType.FirmCode))
                    {
                        continue;
                    }

                    cmDongleList.Add($"{cmBoxInfo.BoxMask}-{cmBoxInfo.SerialNumber}", "");
                }
                else if (_ChosenCmContainerType == null || _ChosenCmContainerType.GetCmContainerType() ==
                         JsonCmContainerType.CmContainerType.CmDongle)
                {
                    // Reached for boxes with neither kind of license information, which are
                    // treated as dongles. With a filter set, GetCmContainerType decides, and it
                    // throws ArgumentException if the filter's firm code is below 6000000 or its
                    // CmActId is not four characters long.
                    cmDongleList.Add($"{cmBoxInfo.BoxMask}-{cmBoxInfo.SerialNumber}", "");
                }
            }

            return cmDongleList.Select(p => p.Key).ToArray()!;
        }

        /// <summary>
        /// Opens the container named by CmContainerSerial and classifies it: CmAct information is
        /// checked first, then cloud information, and otherwise it is a dongle with the fallback id
        /// and a firm code left at 0. A successful result also becomes the chosen type, which
        /// changes later list filtering and the firm code GetRemoteContext uses. Returns null when
        /// the box cannot be opened.
        /// </summary>
        public JsonCmContainerType? GetContainerType()
        {
            JsonCmContainerType cmContainerType = new();
            using HCMSysEntry? sysEntry = AccessBox(CmContainerSerial);
            if (sysEntry == null)
            {
                return null;
            }

            try
            {
                CmActLicenseInfo2? licenseInfo2 = _CodeMeterApi.CmGetInfoCmActLicenseInfo2(sysEntry);
                CmCloudLicenseInfo? cloudLicenseInfo = _CodeMeterApi.CmGetInfoCloudLicenseInfo(sysEntry);
                if (licenseInfo2 != null)
                {
                    cmContainerType.Name = "CmActLicense";
                    cmContainerType.FirmCode = licenseInfo2.FirmCode;
                    cmContainerType.CmActId = licenseInfo2.CmActId;
                }
                else if (cloudLicenseInfo != null)
                {
                    cmContainerType.Name = "CmCloudContainer";
                    cmContainerType.FirmCode = cloudLicenseInfo.FirmCode;
                    cmContainerType.CmActId = cloudLicenseInfo.CmActId;
                }
                else
                {
                    cmContainerType.Name = "CmDongle";
                    cmContainerType.CmActId = CM_ACT_ID_DONGLE_FALLBACK;
                }

                _ChosenCmContainerType = cmContainerType;
                return _ChosenCmContainerType;
            }
            finally
            {
                _CodeMeterApi.CmRelease(sysEntry);
            }
        }

        /// <summary>
        /// Reads the remote context of the box named by serial, for the chosen type's firm code
        /// only, and returns it as text through context. If the box cannot be opened, context stays
        /// "" and the result is false; otherwise the runtime call's result is returned.
        /// </summary>
        public bool GetRemoteContext(string? serial, out string? context)
        {
            context = "";
            using HCMSysEntry? boxSysEntry = AccessBox(serial);
            if (boxSysEntry == null)
            {
                return false;
            }

            try
            {
                // Precondition: a chosen type must exist, set either by the type constructor or by
                // an earlier GetContainerType call.
                uint[] firmCodes = [_ChosenCmContainerType!.FirmCode];
                return _CodeMeterApi.CmGetRemoteContextBuffer(boxSysEntry, CmGetContextFileOption.CMGETCONTEXTFILE_OPT_NONE, firmCodes, out context);
            }
            finally
            {
                _CodeMeterApi.CmRelease(boxSysEntry);
            }
        }

        /// <summary>
        /// Both public entry points share ImportUpdate, so registering a CmAct license and applying
        /// a remote update perform the same import.
        /// </summary>
        public bool RegisterCmActLicense(string update, out string newSerial)
        {
            return ImportUpdate(update, out newSerial);
        }

        public bool SetRemoteUpdate(string update, out string newSerial)
        {
            return ImportUpdate(update, out newSerial);
        }

        /// <summary>
        /// True when a local runtime handle can be obtained; the handle is disposed right away.
        /// </summary>
        public bool IsCodeMeterAvailable
        {
            get
            {
                using HCMSysEntry? sysEntry = AccessSubsystem();
                return sysEntry != null;
            }
        }

        /// <summary>
        /// Fixed at construction; only the serial constructor sets a value.
        /// </summary>
        public string? CmContainerSerial { get; }

        /// <summary>
        /// Decodes update as Base64 and imports it through the runtime. On success, newSerial is
        /// built as "mask-serial" from the first returned license entry; on failure it stays null.
        /// An update string that is not valid Base64 throws FormatException out of this method
        /// after the finally block has released the handle.
        /// </summary>
        private bool ImportUpdate(string update, out string newSerial)
        {
            newSerial = null!;
            using HCMSysEntry? sysEntry = AccessSubsystem();
            if (sysEntry == null)
            {
                return false;
            }

            try
            {
                byte[] updateBuffer = Convert.FromBase64String(update);
                bool importOk = _CodeMeterApi.CmExecuteRemoteUpdate(sysEntry, CmExecuteRemoteUpdateOption.CMEXECUTEREMOTEUPDATE_OPT_IMPORT, updateBuffer, null, out CmFas[]? licenseInfos);
                if (importOk)
                {
                    newSerial = $"{licenseInfos[0].Mask}-{licenseInfos[0].Serial}";
                }

                return importOk;
            }
            finally
            {
                _CodeMeterApi.CmRelease(sysEntry);
            }
        }

        /// <summary>
        /// Opens one container by its "mask-serial" string; an unparsable serial becomes mask 0 and
        /// serial 0 and is passed on as such.
        /// </summary>
        private HCMSysEntry AccessBox(string? serial)
        {
            CmSerial cmSerial = new(serial);
            CmAccess2 ca = new()
            {
                BoxMask = cmSerial._Mask,
                SerialNumber = cmSerial._Serial,
            };

            ca.Ctrl |= CmAccess.Option.CM_ACCESS_OFFLINE; // No attempt shall be made to connect to CodeMeter WebAdmin
            ca.Ctrl |= CmAccess.Option.CM_ACCESS_LOCAL; // Only local subsystems shall be used.

            return _CodeMeterApi.CmAccess2(CmAccessOption.CMACCESS_OPT_LOCAL, ca);
        }

        private HCMSysEntry AccessSubsystem()
        {
            return AccessSubsystem("");
        }

        /// <summary>
        /// A null or empty server opens the local runtime; any other value is used as the host
        /// name.
        /// </summary>
        private HCMSysEntry? AccessSubsystem(string? server)
        {
            CmAccess2 ca = new();
            ca.Ctrl |= CmAccess.Option.CM_ACCESS_SILENT; // No Dialogs

            if (string.IsNullOrEmpty(server))
            {
                return _CodeMeterApi.CmAccess2(CmAccessOption.CMACCESS_OPT_LOCAL, ca);
            }

            ca.Servername = server;

            return _CodeMeterApi.CmAccess2(CmAccessOption.CMACCESS_OPT_HOST, ca);
        }

        /// <summary>
        /// Parses "mask-serial", e.g. "3-1234567" gives mask 3 and serial 1234567. Extra
        /// dash-separated parts are ignored. Fewer than two parts, or a part that does not fit
        /// ushort or uint (such as "70000-1"), leave both values at 0.
        /// </summary>
        private class CmSerial
        {
            public readonly uint _Serial;
            internal readonly ushort _Mask;
            public CmSerial(string? serial)
            {
                string?[] entries = serial!.Split('-');
                if (entries.Length >= 2)
                {
                    try
                    {
                        _Mask = ushort.Parse(entries[0]!);
                        _Serial = uint.Parse(entries[1]!);
                    }
                    catch (Exception)
                    {
                        _Mask = 0;
                        _Serial = 0;
                    }
                }
                else
                {
                    _Mask = 0;
                    _Serial = 0;
                }
            }
        }
    }
}
