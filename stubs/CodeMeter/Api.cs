// Stand-in for the outside CodeMeter .NET API (class CodeMeter.Api), which no registry serves.
// It is a licence runtime, so it always refuses: no handle, container, licence, activation,
// import or transfer is ever granted, whatever the input, date or setting. Only the members that
// the callers in SuiteCodeMeterApi use are here, written from those callers.

namespace CodeMeter
{
    public class Api
    {
        private const string _REFUSED_TEXT = "The CodeMeter runtime is not available: every request is refused.";

        private ErrorCodes2 _LastError = ErrorCodes2.NotAvailable;

        public static bool Is32Bit => !Environment.Is64BitProcess;

        public static bool Is64Bit => Environment.Is64BitProcess;

        /// <summary>
        /// Packs major, minor and build into one value (8, 8 and 16 bits); CmGetVersion(uint)
        /// unpacks it.
        /// </summary>
        public static int CmSetVersion(int major, int minor, int build)
        {
            return (int)CmSetVersion((uint)major, (uint)minor, (uint)build);
        }

        public static uint CmSetVersion(uint major, uint minor, uint build)
        {
            return ((major & 0xFF) << 24) | ((minor & 0xFF) << 16) | (build & 0xFFFF);
        }

        public static uint CmSetVersion(Version aVersion)
        {
            return CmSetVersion((uint)aVersion.Major, (uint)aVersion.Minor, (uint)Math.Max(aVersion.Build, 0));
        }

        public static Version CmGetVersion(uint combinedVersion)
        {
            return new Version((int)(combinedVersion >> 24), (int)((combinedVersion >> 16) & 0xFF), (int)(combinedVersion & 0xFFFF));
        }

        public bool CmRelease(HCMSysEntry hcmse)
        {
            // Accepts null, as callers release handles that were never granted.
            hcmse?.Dispose();
            return Refuse<bool>();
        }

        /// <summary>
        /// No container is ever added or removed: waits about a second, so that a caller looping
        /// on this call does not spin, and reports no event.
        /// </summary>
        public CmCheckEventsOption CmCheckEvents(CmCheckEventsOption events)
        {
            Thread.Sleep(1000);
            return Refuse<CmCheckEventsOption>();
        }

        public object CmGetInfo(HCMSysEntry hcmse, CmGetInfoOption ctrl)
        {
            return Refuse<object>();
        }

        public ErrorCodes2 CmGetLastErrorCode2()
        {
            return _LastError;
        }

        public string CmGetLastErrorText()
        {
            return _LastError == ErrorCodes2.NoError ? string.Empty : _REFUSED_TEXT;
        }

        public string CmGetLastErrorText(CmGetLastErrorTextOption ctrl)
        {
            return CmGetLastErrorText();
        }

        public void CmSetLastErrorCode2(ErrorCodes2 error)
        {
            _LastError = error;
        }

        public void CmSetLastErrorCode2Vb(int errorCode)
        {
            _LastError = (ErrorCodes2)errorCode;
        }

        public System.Version CmGetVersion(HCMSysEntry hcmse)
        {
            return Refuse<System.Version>();
        }

        public HCMSysEntry CmAccess(CmAccessOption ctrl, CmAccess acc)
        {
            return Refuse<HCMSysEntry>();
        }

        public HCMSysEntry CmAccess2(CmAccessOption ctrl, CmAccess2 acc)
        {
            return Refuse<HCMSysEntry>();
        }

        public bool CmCheckBox(HCMSysEntry hcmse)
        {
            return Refuse<bool>();
        }

        public bool CmCrypt(HCMSysEntry hcmse, CmCryptOption ctrl, CmCrypt crypt, byte[] dest)
        {
            return Refuse<bool>();
        }

        public bool CmCrypt(HCMSysEntry hcmse, CmCryptOption ctrl, CmCrypt crypt, byte[] dest, int startIndex, uint destLen)
        {
            return Refuse<bool>();
        }

        public bool CmCrypt2(HCMSysEntry hcmse, CmCryptOption ctrl, CmCrypt2 crypt, byte[] dest)
        {
            return Refuse<bool>();
        }

        public bool CmCrypt2(HCMSysEntry hcmse, CmCryptOption ctrl, CmCrypt2 crypt, byte[] dest, int startIndex, uint destLen)
        {
            return Refuse<bool>();
        }

        public bool CmCryptSim(HCMSysEntry hcmse, CmCryptOption ctrl, CmCryptSim cryptSim, byte[] dest)
        {
            return Refuse<bool>();
        }

        public bool CmCryptSim(HCMSysEntry hcmse, CmCryptOption ctrl, CmCryptSim cryptSim, byte[] dest, int startIndex, uint destLen)
        {
            return Refuse<bool>();
        }

        public bool CmCryptSim2(HCMSysEntry hcmse, CmCryptOption ctrl, CmCryptSim2 cryptSim, byte[] dest)
        {
            return Refuse<bool>();
        }

        public bool CmCryptSim2(HCMSysEntry hcmse, CmCryptOption ctrl, CmCryptSim2 cryptSim, byte[] dest, int startIndex, uint destLen)
        {
            return Refuse<bool>();
        }

        public bool CmCryptEcies(byte[] publicKey, byte[] data)
        {
            return Refuse<bool>();
        }

        public bool CmCalculatePioCoreKey(HCMSysEntry hcmse, CmPioCk PioCK, out byte[] abPioCK)
        {
            abPioCK = [];
            return Refuse<bool>();
        }

        public int CmGetSecureData(HCMSysEntry hcmse, CmSecureData secureData, out CmEntryData entryData)
        {
            entryData = null;
            return Refuse<int>();
        }

        public bool CmGetPioDataKey(out byte[] abPiodkDest, byte[] abPioCk, byte[] abPioEk)
        {
            abPiodkDest = [];
            return Refuse<bool>();
        }

        public bool CmDecryptPioData(byte[] dest, byte[] abPiodkDest)
        {
            return Refuse<bool>();
        }

        public bool CmBoxIoControl(HCMSysEntry hcmse, byte[] inBuffer, uint inBufferLen, out byte[] outBuffer)
        {
            outBuffer = [];
            return Refuse<bool>();
        }

        public bool CmCheckVersion(HCMSysEntry hcmse, CmVersion version)
        {
            return Refuse<bool>();
        }

        public CmBoxEntry[] CmGetBoxContents(HCMSysEntry hcmse, CmGetBoxContentsOption ctrl, uint firmCode, CmBoxInfo boxInfo)
        {
            return RefuseEmpty<CmBoxEntry>();
        }

        public CmBoxEntry2[] CmGetBoxContents2(HCMSysEntry hcmse, CmGetBoxContentsOption ctrl, uint firmCode, CmBoxInfo boxInfo)
        {
            return RefuseEmpty<CmBoxEntry2>();
        }

        public CmLicenseInfo[] CmGetLicenseInfo(HCMSysEntry hcmse)
        {
            return RefuseEmpty<CmLicenseInfo>();
        }

        public CmBoxInfo[] CmGetBoxes(HCMSysEntry hcmse, CmGetBoxesOption port)
        {
            return RefuseEmpty<CmBoxInfo>();
        }

        public string[] CmGetServers(CmGetServersOption ctrl)
        {
            return RefuseEmpty<string>();
        }

        public string[] CmGetServers(CmGetServersOption ctrl, out int numberOfServers)
        {
            numberOfServers = 0;
            return RefuseEmpty<string>();
        }

        public bool CmReserveFirmItem(HCMSysEntry hcmse, uint firmCode, out CmReserveFi reserveFi)
        {
            reserveFi = null;
            return Refuse<bool>();
        }

        public bool CmCreateProductItemOption(HCMSysEntry hcmse, CmCreateProductItemOptionOption ctrl, object pio)
        {
            return Refuse<bool>();
        }

        public byte[] CmCreateSequence(HCMSysEntry hcmse, GlobalProgrammingOption option, ref CmCreateItem createItem, object ctrl)
        {
            return RefuseEmpty<byte>();
        }

        public bool CmProgram(HCMSysEntry hcmse, GlobalProgrammingOption option, byte[] ctrl, out byte[] verify)
        {
            verify = [];
            return Refuse<bool>();
        }

        public bool CmProgram(HCMSysEntry hcmse, GlobalProgrammingOption option, byte[] ctrl)
        {
            return Refuse<bool>();
        }

        public bool CmValidateEntry(HCMSysEntry hcmse, CmValidateEntryOption ctrl, CmBoxInfo boxInfo, byte[] validate)
        {
            return Refuse<bool>();
        }

        public bool CmValidateEntry2(HCMSysEntry hcmse, CmValidateEntryOption ctrl, CmBoxInfo boxInfo, byte[] validate, out CmSignedListKeyInfo signedListKeyInfo)
        {
            signedListKeyInfo = null;
            return Refuse<bool>();
        }

        public bool CmCreateLicenseFile(HCMSysEntry hcmse, CmLicenseInfo licenseInfo, byte[]? firmKey)
        {
            return Refuse<bool>();
        }

        public bool CmGetRemoteContext(HCMSysEntry hcmse, string racFile, CmGetContextFileOption ctrl, uint[]? firmCodes)
        {
            return Refuse<bool>();
        }

        public bool CmGetRemoteContextBuffer(HCMSysEntry hcmBox, CmGetContextFileOption ctrl, uint[]? firmCodes, out string buffer)
        {
            buffer = null;
            return Refuse<bool>();
        }

        public bool CmSetRemoteUpdate(HCMSysEntry hcmse, string rauFile)
        {
            return Refuse<bool>();
        }

        public bool CmSetRemoteUpdateBuffer(HCMSysEntry hcmBox, string buffer)
        {
            return Refuse<bool>();
        }

        public bool CmSetRemoteUpdateBuffer(HCMSysEntry hcmBox, byte[] buffer)
        {
            return Refuse<bool>();
        }

        public bool CmListRemoteUpdate(string rauFile, out CmSerial[] serials)
        {
            serials = [];
            return Refuse<bool>();
        }

        public bool CmListRemoteUpdateBuffer(string buffer, out CmSerial[] serials)
        {
            serials = [];
            return Refuse<bool>();
        }

        public bool CmExecuteRemoteUpdate(HCMSysEntry hcmSubSystem, CmExecuteRemoteUpdateOption ctrl, byte[] buffer, CmFas[] cmFasSelect, out CmFas[] cmFasResult)
        {
            cmFasResult = [];
            return Refuse<bool>();
        }

        public bool CmExecuteRemoteUpdate(HCMSysEntry hcmSubSystem, CmExecuteRemoteUpdateOption ctrl, string buffer, CmFas[] cmFasSelect, out CmFas[] cmFasResult)
        {
            cmFasResult = [];
            return Refuse<bool>();
        }

        public int CmEnablingWriteApplicationKey(HCMSysEntry hcmse, CmEnablingWriteApplicationKeyOption option, object ctrl)
        {
            return Refuse<int>();
        }

        public bool CmEnablingGetApplicationContext(HCMSysEntry hcmse, out CmEnablingAppContext appContext)
        {
            appContext = null;
            return Refuse<bool>();
        }

        public bool CmEnablingGetChallenge(HCMSysEntry hcmse, CmEnablingAppContext appContext, out byte[] challenge)
        {
            challenge = [];
            return Refuse<bool>();
        }

        public bool CmEnablingSendResponse(HCMSysEntry hcmse, CmEnablingAppContext appContext, byte[] response)
        {
            return Refuse<bool>();
        }

        public bool CmSetCertifiedTimeUpdate(HCMSysEntry hcmse, string ctcsServer)
        {
            return Refuse<bool>();
        }

        public bool CmCalculateDigest(byte[] input, out byte[] digest)
        {
            digest = [];
            return Refuse<bool>();
        }

        public bool CmCalculateDigest(byte[] input, CmAuthenticate cmAuth)
        {
            return Refuse<bool>();
        }

        public bool CmCalculateSignature(HCMSysEntry hcmse, CmAuthenticate auth, out byte[] signature)
        {
            signature = [];
            return Refuse<bool>();
        }

        public bool CmGetPublicKey(HCMSysEntry hcmse, CmAuthenticate auth, out byte[] pubKey)
        {
            pubKey = [];
            return Refuse<bool>();
        }

        public bool CmValidateSignature(CmAuthenticate auth, byte[] signature, byte[] pubKey)
        {
            return Refuse<bool>();
        }

        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, object data)
        {
            return Refuse<bool>();
        }

        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data)
        {
            return Refuse<bool>();
        }

        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, object data, out byte[] returnVal)
        {
            returnVal = [];
            return Refuse<bool>();
        }

        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data, out CmActFileInfo fileInfo)
        {
            fileInfo = null;
            return Refuse<bool>();
        }

        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data, out CmActFileInfo2 fileInfo2)
        {
            fileInfo2 = null;
            return Refuse<bool>();
        }

        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data, out CmActSymKey symKey)
        {
            symKey = null;
            return Refuse<bool>();
        }

        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data, out CmActDigest digest)
        {
            digest = null;
            return Refuse<bool>();
        }

        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, CmActActivation data, out CmActActivation returnVal)
        {
            returnVal = null;
            return Refuse<bool>();
        }

        public bool CmRevalidateBox(HCMSysEntry hcmse, CmRevalidateOption ctrl)
        {
            return Refuse<bool>();
        }

        public bool CmReadProfilingEntry(HCMSysEntry hcmse, uint ctrl, string entryName, out string value)
        {
            value = null;
            return Refuse<bool>();
        }

        public bool CmBorrow(HCMSysEntry hcmse, CmAccess.Option ctrl, string server)
        {
            return Refuse<bool>();
        }

        public bool CmBorrow(HCMSysEntry hcmse, CmAccess.Option ctrl, uint borrowTime, string server)
        {
            return Refuse<bool>();
        }

        public bool CmBorrow(HCMSysEntry hcmse, CmAccess.Option ctrl, TimeSpan borrowTime, string server)
        {
            return Refuse<bool>();
        }

        public bool CmLtCreateContext(HCMSysEntry hcmse, CmLtFlags ctrl, CmLtRequest ltRequest, byte[] contextForPull, out byte[] context)
        {
            context = [];
            return Refuse<bool>();
        }

        public bool CmLtDoTransfer(HCMSysEntry hcmse, CmLtFlags ctrl, CmLtTransfer ltTransfer, byte[] request, out byte[] update)
        {
            update = [];
            return Refuse<bool>();
        }

        public bool CmLtImportUpdate(HCMSysEntry hcmse, CmLtFlags ctrl, byte[] update)
        {
            return Refuse<bool>();
        }

        public bool CmLtCreateReceipt(HCMSysEntry hcmse, CmLtFlags ctrl, CmLtRequest ltRequest, out byte[] acknowledge)
        {
            acknowledge = [];
            return Refuse<bool>();
        }

        public bool CmLtConfirmTransfer(HCMSysEntry hcmse, CmLtFlags ctrl, byte[] acknowledge)
        {
            return Refuse<bool>();
        }

        public bool CmLtCleanup(HCMSysEntry hcmse, CmLtCleanupOption ctrl)
        {
            return Refuse<bool>();
        }

        public bool CmLtLiveTransfer(HCMSysEntry hcmseFrom, HCMSysEntry hcmseTo, CmLtFlags ctrl, CmLtTransfer ltTransfer)
        {
            return Refuse<bool>();
        }

        public bool CmConvertTime(CmConvertTimeOption ctrl, CmTime cmtime)
        {
            return Refuse<bool>();
        }

        private T Refuse<T>()
        {
            _LastError = ErrorCodes2.NotAvailable;
            return default!;
        }

        private T[] RefuseEmpty<T>()
        {
            _LastError = ErrorCodes2.NotAvailable;
            return [];
        }
    }
}
