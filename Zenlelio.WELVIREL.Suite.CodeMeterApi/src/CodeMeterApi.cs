/*
 * Wraps the CodeMeter .NET library's Api class behind the ICodeMeterApiContract interface, so
 * other parts of the suite depend on the contract rather than on the library type. Almost every
 * member is a one-line pass-through. Instance calls go to the single Api object held in
 * _CodeMeterApi, while version packing and the bitness flags go to static members of Api.
 * Arguments, ref and out parameters and results flow through unchanged, with no checking, retry or
 * translation, so whatever the library returns or throws reaches the caller as is. The only added
 * logic is the cast in CmGetInfo and its typed helpers, and the length and limit properties return
 * fixed literals instead of asking the library.
 */
using CodeMeter;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.CodeMeterApi.Contracts;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi
{
    /// <summary>
    /// Implementation of the CodeMeterApi contract
    /// </summary>
    [Export(typeof(ICodeMeterApiContract))]
    [ExcludeFromCodeCoverage]
    class CodeMeterApi : ICodeMeterApiContract
    {
        /// <summary>
        /// Created once with each CodeMeterApi instance and never replaced, since it is readonly.
        /// Every instance member below routes through this one object, so the last-error members
        /// query the same object that served the preceding calls. Calls made in between by other
        /// code holding this wrapper also land on it. The static-only members (CmSetVersion,
        /// CmGetVersion(uint)) do not touch it.
        /// </summary>
        private readonly Api _CodeMeterApi = new();
        #region Multilingual CmSetVersion

        /// <inheritdoc/>
        public int CmSetVersion(int major, int minor, int build)
        {
            // Calls the static Api.CmSetVersion and needs no library instance. Overload resolution
            // picks this int form for int arguments such as CmSetVersion(1, 2, 3), while uint
            // variables bind to the next overload.
            return Api.CmSetVersion(major, minor, build);
        }

        /// <inheritdoc />
        public uint CmSetVersion(uint major, uint minor, uint build)
        {
            // Chosen when the arguments are uint, for example CmSetVersion(6u, 0u, 0u). The uint
            // it returns has the type that CmGetVersion(uint) accepts, and both go to static Api
            // methods.
            return Api.CmSetVersion(major, minor, build);
        }

        /// <inheritdoc />
        public uint CmSetVersion(System.Version aVersion)
        {
            // Takes the parts from a System.Version object instead of three numbers and passes
            // that object to the library unchanged. Any handling of its fields happens there, not
            // in this wrapper.
            return Api.CmSetVersion(aVersion);
        }

        /// <inheritdoc />
        public System.Version CmGetVersion(uint combinedVersion)
        {
            // A static call like the CmSetVersion forms. It needs no HCMSysEntry handle and does
            // not touch _CodeMeterApi.
            return Api.CmGetVersion(combinedVersion);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetVersion(CodeMeter.HCMSysEntry)"/>
        public System.Version CmGetVersion(HCMSysEntry hcmse)
        {
            // Unlike CmGetVersion(uint), this overload is an instance call and needs a handle of
            // the kind returned by CmAccess or CmAccess2.
            return _CodeMeterApi.CmGetVersion(hcmse);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmAccess(CodeMeter.CmAccessOption,CodeMeter.CmAccess)"/>
        public HCMSysEntry CmAccess(CmAccessOption ctrl, CmAccess acc)
        {
            // Returns the HCMSysEntry handle that most other members here take as their first
            // argument. The wrapper keeps no copy of it, so the caller holds the handle and passes
            // it back to CmRelease when done.
            return _CodeMeterApi.CmAccess(ctrl, acc);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmAccess2(CodeMeter.CmAccessOption,CodeMeter.CmAccess2)"/>
        public HCMSysEntry CmAccess2(CmAccessOption ctrl, CmAccess2 acc)
        {
            // Same flow as CmAccess but with the CmAccess2 request type. Both return the same
            // handle type, so every handle-taking member accepts a handle from either one.
            return _CodeMeterApi.CmAccess2(ctrl, acc);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmRelease"/>
        public bool CmRelease(HCMSysEntry hcmse)
        {
            // Releases a handle obtained from CmAccess or CmAccess2 and returns the library's bool
            // unchanged. The wrapper does not track released handles, so nothing here stops later
            // use of one.
            return _CodeMeterApi.CmRelease(hcmse);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCheckBox(CodeMeter.HCMSysEntry)"/>
        public bool CmCheckBox(HCMSysEntry hcmse)
        {
            return _CodeMeterApi.CmCheckBox(hcmse);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCheckEvents"/>
        public CmCheckEventsOption CmCheckEvents(CmCheckEventsOption events)
        {
            // Neither needs a handle. The parameter and the result share the CmCheckEventsOption
            // type, and the result is returned without change.
            return _CodeMeterApi.CmCheckEvents(events);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCrypt(HCMSysEntry,CmCryptOption,CmCrypt)"/>
        public bool CmCrypt(HCMSysEntry hcmse, CmCryptOption ctrl, CmCrypt crypt, byte[] dest)
        {
            // The four-argument forms work on the whole dest array. Only the array reference is
            // passed, so anything the library writes into it lands directly in the caller's array.
            return _CodeMeterApi.CmCrypt(hcmse, ctrl, crypt, dest);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCrypt(HCMSysEntry,CmCryptOption,CmCrypt,byte[],int,uint)"/>
        public bool CmCrypt(HCMSysEntry hcmse, CmCryptOption ctrl, CmCrypt crypt, byte[] dest, int startIndex, uint destLen)
        {
            // startIndex and destLen pass straight through. The wrapper does not compare them with
            // dest.Length or with each other, so any range checking is left to the library.
            return _CodeMeterApi.CmCrypt(hcmse, ctrl, crypt, dest, startIndex, destLen);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCrypt2(HCMSysEntry,CmCryptOption,CmCrypt2)"/>
        public bool CmCrypt2(HCMSysEntry hcmse, CmCryptOption ctrl, CmCrypt2 crypt, byte[] dest)
        {
            // CmCrypt2 mirrors the CmCrypt pair with the CmCrypt2 request type: a whole-array
            // overload here and a range overload next.
            return _CodeMeterApi.CmCrypt2(hcmse, ctrl, crypt, dest);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCrypt2(HCMSysEntry,CmCryptOption,CmCrypt2,byte[],int,uint)"/>
        public bool CmCrypt2(HCMSysEntry hcmse, CmCryptOption ctrl, CmCrypt2 crypt, byte[] dest, int startIndex, uint destLen)
        {
            return _CodeMeterApi.CmCrypt2(hcmse, ctrl, crypt, dest, startIndex, destLen);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCryptSim(HCMSysEntry,CmCryptOption,CmCryptSim)"/>
        public bool CmCryptSim(HCMSysEntry hcmse, CmCryptOption ctrl, CmCryptSim cryptSim, byte[] dest)
        {
            // The CmCryptSim pair has the same whole-array and range shape as CmCrypt, and dest is
            // again written in place through the shared reference.
            return _CodeMeterApi.CmCryptSim(hcmse, ctrl, cryptSim, dest);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCryptSim(HCMSysEntry,CmCryptOption,CmCryptSim,byte[],int,uint)"/>
        public bool CmCryptSim(HCMSysEntry hcmse, CmCryptOption ctrl, CmCryptSim cryptSim, byte[] dest, int startIndex, uint destLen)
        {
            return _CodeMeterApi.CmCryptSim(hcmse, ctrl, cryptSim, dest, startIndex, destLen);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCryptSim2(HCMSysEntry,CmCryptOption,CmCryptSim2)"/>
        public bool CmCryptSim2(HCMSysEntry hcmse, CmCryptOption ctrl, CmCryptSim2 cryptSim, byte[] dest)
        {
            // CmCryptSim2 repeats the two-overload pattern with its own request type. The range
            // form forwards startIndex and destLen unchecked.
            return _CodeMeterApi.CmCryptSim2(hcmse, ctrl, cryptSim, dest);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCryptSim2(HCMSysEntry,CmCryptOption,CmCryptSim2,byte[],int,uint)"/>
        public bool CmCryptSim2(HCMSysEntry hcmse, CmCryptOption ctrl, CmCryptSim2 cryptSim, byte[] dest, int startIndex, uint destLen)
        {
            return _CodeMeterApi.CmCryptSim2(hcmse, ctrl, cryptSim, dest, startIndex, destLen);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCryptEcies"/>
        public bool CmCryptEcies(byte[] publicKey, byte[] data)
        {
            // Takes no handle, so it works without any prior CmAccess call. Both arrays are passed
            // by reference, so anything the library writes into them is visible to the caller.
            return _CodeMeterApi.CmCryptEcies(publicKey, data);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCalculatePioCoreKey(CodeMeter.HCMSysEntry,CodeMeter.CmPioCk,out byte[])"/>
        public bool CmCalculatePioCoreKey(HCMSysEntry hcmse, CmPioCk PioCK, out byte[] abPioCK)
        {
            // abPioCK is an out parameter, so its value comes only from the library call. Whatever
            // the caller's variable held beforehand is replaced.
            return _CodeMeterApi.CmCalculatePioCoreKey(hcmse, PioCK, out abPioCK);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetSecureData(CodeMeter.HCMSysEntry,CodeMeter.CmSecureData,out CodeMeter.CmEntryData)"/>
        public int CmGetSecureData(HCMSysEntry hcmse, CmSecureData secureData, out CmEntryData entryData)
        {
            // Returns an int rather than the bool most members here return. The wrapper hands it
            // back without interpreting it, and entryData is assigned by the library.
            return _CodeMeterApi.CmGetSecureData(hcmse, secureData, out entryData);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetPioDataKey(out byte[],byte[],byte[])"/>
        public bool CmGetPioDataKey(out byte[] abPiodkDest, byte[] abPioCk, byte[] abPioEk)
        {
            // Handle-free: it works only on the given arrays. The produced out array has the same
            // name as the second parameter of CmDecryptPioData, abPiodkDest.
            return _CodeMeterApi.CmGetPioDataKey(out abPiodkDest, abPioCk, abPioEk);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmDecryptPioData(byte[],byte[])"/>
        public bool CmDecryptPioData(byte[] dest, byte[] abPiodkDest)
        {
            // Also handle-free. dest is passed by reference, so the library's output ends up in
            // the caller's array.
            return _CodeMeterApi.CmDecryptPioData(dest, abPiodkDest);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmBoxIoControl(CodeMeter.HCMSysEntry,byte[],uint,out byte[])"/>
        public bool CmBoxIoControl(HCMSysEntry hcmse, byte[] inBuffer, uint inBufferLen, out byte[] outBuffer)
        {
            // inBufferLen travels separately from inBuffer and is not checked against
            // inBuffer.Length here. outBuffer is created by the library call, not by the wrapper.
            return _CodeMeterApi.CmBoxIoControl(hcmse, inBuffer, inBufferLen, out outBuffer);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCheckVersion(CodeMeter.HCMSysEntry,CodeMeter.CmVersion)"/>
        public bool CmCheckVersion(HCMSysEntry hcmse, CmVersion version)
        {
            return _CodeMeterApi.CmCheckVersion(hcmse, version);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetBoxContents(CodeMeter.HCMSysEntry,CodeMeter.CmGetBoxContentsOption,uint,CodeMeter.CmBoxInfo)"/>
        public CmBoxEntry[] CmGetBoxContents(HCMSysEntry hcmse, CmGetBoxContentsOption ctrl, uint firmCode, CmBoxInfo boxInfo)
        {
            // firmCode and boxInfo go through unchanged. The returned array is the library's own,
            // with no copy or filtering added here.
            return _CodeMeterApi.CmGetBoxContents(hcmse, ctrl, firmCode, boxInfo);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetBoxContents2(CodeMeter.HCMSysEntry,CodeMeter.CmGetBoxContentsOption,uint,CodeMeter.CmBoxInfo)"/>
        public CmBoxEntry2[] CmGetBoxContents2(HCMSysEntry hcmse, CmGetBoxContentsOption ctrl, uint firmCode, CmBoxInfo boxInfo)
        {
            // The same call as CmGetBoxContents, returning CmBoxEntry2 elements instead of
            // CmBoxEntry.
            return _CodeMeterApi.CmGetBoxContents2(hcmse, ctrl, firmCode, boxInfo);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetLicenseInfo"/>
        public CmLicenseInfo[] CmGetLicenseInfo(HCMSysEntry hcmse)
        {
            return _CodeMeterApi.CmGetLicenseInfo(hcmse);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetBoxes"/>
        public CmBoxInfo[] CmGetBoxes(HCMSysEntry hcmse, CmGetBoxesOption port)
        {
            return _CodeMeterApi.CmGetBoxes(hcmse, port);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetInfo(CodeMeter.HCMSysEntry,CodeMeter.CmGetInfoOption)"/>

        public T CmGetInfo<T>(HCMSysEntry hcmse, CmGetInfoOption ctrl)
        {
            // The library returns object, and the explicit cast turns it into T. If the runtime
            // type does not match T, for example asking for string with an option that yields an
            // array, the cast throws InvalidCastException. A null result becomes null for a
            // reference-type T but throws NullReferenceException when T is a non-nullable value
            // type.
            return (T)_CodeMeterApi.CmGetInfo(hcmse, ctrl);
        }

        public CmPiEntryBase[] CmGetInfoListAllPi(HCMSysEntry hcmse)
        {
            // Each helper from here to CmGetInfoCloudLicenseInfo pairs one CmGetInfoOption with
            // the type the cast expects. Adding a helper means matching the option to the type the
            // library returns for it; otherwise the cast in CmGetInfo fails at run time.
            return CmGetInfo<CmPiEntryBase[]>(hcmse, CmGetInfoOption.CM_GI_LIST_ALL_PI);
        }

        public CmLtTransferOptions CmGetInfoLtTransferOptions(HCMSysEntry hcmse)
        {
            return CmGetInfo<CmLtTransferOptions>(hcmse, CmGetInfoOption.CM_GI_LT_TRANSFER_OPTIONS);
        }

        public CmBoxEntry2 CmGetInfoEntryInfo2(HCMSysEntry hcmse)
        {
            // Reads a single CmBoxEntry2 for the handle, not an array like the one
            // CmGetBoxContents2 returns.
            return CmGetInfo<CmBoxEntry2>(hcmse, CmGetInfoOption.CM_GI_BOX_ENTRY_INFO2);
        }

        public CmEntryData[] CmGetInfoEntryData(HCMSysEntry hcmse)
        {
            return CmGetInfo<CmEntryData[]>(hcmse, CmGetInfoOption.CM_GI_ENTRY_DATA);
        }

        public string CmGetInfoPiText(HCMSysEntry hcmse)
        {
            // The only helper with a string result. A null from the library passes through the
            // cast as null instead of throwing.
            return CmGetInfo<string>(hcmse, CmGetInfoOption.CM_GI_PI_TEXT);
        }

        public CmLtHistory[] CmGetInfoLtHistory(HCMSysEntry hcmse)
        {
            return CmGetInfo<CmLtHistory[]>(hcmse, CmGetInfoOption.CM_GI_LT_HISTORY);
        }

        public CmNetInfoCluster[] CmGetInfoNetInfoCluster(HCMSysEntry hcmse)
        {
            // Array-typed like CmGetInfoListAllPi and CmGetInfoEntryData. The cast fails if the
            // library hands back a single object for this option.
            return CmGetInfo<CmNetInfoCluster[]>(hcmse, CmGetInfoOption.CM_GI_NETINFO_CLUSTER);
        }

        public CmNetInfoUserExt[] CmGetInfoNetInfoUserExt(HCMSysEntry hcmse)
        {
            return CmGetInfo<CmNetInfoUserExt[]>(hcmse, CmGetInfoOption.CM_GI_NETINFO_USER_EXT);
        }

        public CmActLicenseInfo2 CmGetInfoCmActLicenseInfo2(HCMSysEntry hcmse)
        {
            return CmGetInfo<CmActLicenseInfo2>(hcmse, CmGetInfoOption.CM_GI_ACT_LICENSE_INFO2);
        }
        public CmCloudLicenseInfo CmGetInfoCloudLicenseInfo(HCMSysEntry hcmse)
        {
            // Same pattern, with a single CmCloudLicenseInfo object as the expected type.
            return CmGetInfo<CmCloudLicenseInfo>(hcmse, CmGetInfoOption.CM_GI_CLOUD_LICENSE_INFO);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetServers(CodeMeter.CmGetServersOption)"/>
        public string[] CmGetServers(CmGetServersOption ctrl)
        {
            // Takes no handle. The server names come back as the library's own array.
            return _CodeMeterApi.CmGetServers(ctrl);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetServers(CodeMeter.CmGetServersOption,out int)"/>
        public string[] CmGetServers(CmGetServersOption ctrl, out int numberOfServers)
        {
            // Also returns numberOfServers through an out parameter. The wrapper does not compare
            // it with the array's length.
            return _CodeMeterApi.CmGetServers(ctrl, out numberOfServers);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetLastErrorCode2()"/>
        public ErrorCodes2 CmGetLastErrorCode2()
        {
            // Queries the same Api object that every instance member uses. Any call made through
            // this wrapper between the failing call and this query also goes to that object.
            return _CodeMeterApi.CmGetLastErrorCode2();
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetLastErrorText()"/>
        public string CmGetLastErrorText()
        {
            return _CodeMeterApi.CmGetLastErrorText();
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetLastErrorText(CmGetLastErrorTextOption)"/>
        public string CmGetLastErrorText(CmGetLastErrorTextOption ctrl)
        {
            // The option value reaches the library unchanged, and the text comes back as is.
            return _CodeMeterApi.CmGetLastErrorText(ctrl);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmSetLastErrorCode2(CodeMeter.ErrorCodes2)"/>
        public void CmSetLastErrorCode2(ErrorCodes2 error)
        {
            // Writes into the same Api object that CmGetLastErrorCode2 and CmGetLastErrorText read
            // from, so the setters and readers act on one shared object.
            _CodeMeterApi.CmSetLastErrorCode2(error);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmSetLastErrorCode2Vb(System.Int32)"/>
        public void CmSetLastErrorCode2Vb(int errorCode)
        {
            // Takes a plain int instead of ErrorCodes2. No conversion or range check happens here.
            _CodeMeterApi.CmSetLastErrorCode2Vb(errorCode);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmReserveFirmItem(CodeMeter.HCMSysEntry,uint,out CodeMeter.CmReserveFi)"/>
        public bool CmReserveFirmItem(HCMSysEntry hcmse, uint firmCode, out CmReserveFi reserveFi)
        {
            // reserveFi is assigned by the library as an out value, and the firmCode is passed
            // unchanged.
            return _CodeMeterApi.CmReserveFirmItem(hcmse, firmCode, out reserveFi);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCreateProductItemOption(CodeMeter.HCMSysEntry,CodeMeter.CmCreateProductItemOptionOption,object)"/>
        public bool CmCreateProductItemOption(HCMSysEntry hcmse, CmCreateProductItemOptionOption ctrl, object pio)
        {
            // pio is typed object, so the compiler cannot check what is passed. A mismatch with
            // what ctrl selects shows up only inside the library call, not at compile time.
            return _CodeMeterApi.CmCreateProductItemOption(hcmse, ctrl, pio);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCreateSequence(CodeMeter.HCMSysEntry,CodeMeter.GlobalProgrammingOption,ref CodeMeter.CmCreateItem,object)"/>
        public byte[] CmCreateSequence(HCMSysEntry hcmse, GlobalProgrammingOption option, ref CmCreateItem createItem, object ctrl)
        {
            // createItem is passed by ref, so the library can update the caller's CmCreateItem as
            // well as returning bytes. ctrl is typed object, like pio above.
            return _CodeMeterApi.CmCreateSequence(hcmse, option, ref createItem, ctrl);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmProgram(CodeMeter.HCMSysEntry,CodeMeter.GlobalProgrammingOption,byte[],out byte[])"/>
        public bool CmProgram(HCMSysEntry hcmse, GlobalProgrammingOption option, byte[] ctrl, out byte[] verify)
        {
            // This overload also hands back verify through an out array; the next one omits it.
            // Both forward option and ctrl unchanged.
            return _CodeMeterApi.CmProgram(hcmse, option, ctrl, out verify);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmProgram(CodeMeter.HCMSysEntry,CodeMeter.GlobalProgrammingOption,byte[])"/>
        public bool CmProgram(HCMSysEntry hcmse, GlobalProgrammingOption option, byte[] ctrl)
        {
            return _CodeMeterApi.CmProgram(hcmse, option, ctrl);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmValidateEntry(CodeMeter.HCMSysEntry,CodeMeter.CmValidateEntryOption,CodeMeter.CmBoxInfo,byte[])"/>
        public bool CmValidateEntry(HCMSysEntry hcmse, CmValidateEntryOption ctrl, CmBoxInfo boxInfo, byte[] validate)
        {
            return _CodeMeterApi.CmValidateEntry(hcmse, ctrl, boxInfo, validate);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmValidateEntry2(CodeMeter.HCMSysEntry,CodeMeter.CmValidateEntryOption,CodeMeter.CmBoxInfo,byte[],out CodeMeter.CmSignedListKeyInfo)"/>
        public bool CmValidateEntry2(HCMSysEntry hcmse, CmValidateEntryOption ctrl, CmBoxInfo boxInfo, byte[] validate, out CmSignedListKeyInfo signedListKeyInfo)
        {
            // Adds an out CmSignedListKeyInfo to the CmValidateEntry call; the other arguments
            // match it one for one.
            return _CodeMeterApi.CmValidateEntry2(hcmse, ctrl, boxInfo, validate, out signedListKeyInfo);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCreateLicenseFile(CodeMeter.HCMSysEntry,CodeMeter.CmLicenseInfo,byte[])"/>
        public bool CmCreateLicenseFile(HCMSysEntry hcmse, CmLicenseInfo licenseInfo, byte[]? firmKey)
        {
            // firmKey is declared nullable, so callers may pass null, and it reaches the library
            // as null. No substitute key is made here.
            return _CodeMeterApi.CmCreateLicenseFile(hcmse, licenseInfo, firmKey);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetRemoteContext(CodeMeter.HCMSysEntry,string,CodeMeter.CmGetContextFileOption,uint[])"/>
        public bool CmGetRemoteContext(HCMSysEntry hcmse, string racFile, CmGetContextFileOption ctrl, uint[]? firmCodes)
        {
            // firmCodes is nullable and passes through unchanged, and racFile is handed over as
            // given.
            return _CodeMeterApi.CmGetRemoteContext(hcmse, racFile, ctrl, firmCodes);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetRemoteContextBuffer(CodeMeter.HCMSysEntry,CodeMeter.CmGetContextFileOption,uint[],out string)"/>
        public bool CmGetRemoteContextBuffer(HCMSysEntry hcmBox, CmGetContextFileOption ctrl, uint[]? firmCodes, out string buffer)
        {
            // The buffer form returns the context in an out string instead of taking racFile.
            // firmCodes may again be null.
            return _CodeMeterApi.CmGetRemoteContextBuffer(hcmBox, ctrl, firmCodes, out buffer);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmSetRemoteUpdate(CodeMeter.HCMSysEntry,string)"/>
        public bool CmSetRemoteUpdate(HCMSysEntry hcmse, string rauFile)
        {
            return _CodeMeterApi.CmSetRemoteUpdate(hcmse, rauFile);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmSetRemoteUpdateBuffer(CodeMeter.HCMSysEntry,string)"/>
        public bool CmSetRemoteUpdateBuffer(HCMSysEntry hcmBox, string buffer)
        {
            // The two CmSetRemoteUpdateBuffer overloads differ only in buffer type: a string binds
            // here and a byte[] binds to the next. A bare null literal is ambiguous between them
            // and does not compile.
            return _CodeMeterApi.CmSetRemoteUpdateBuffer(hcmBox, buffer);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmSetRemoteUpdateBuffer(CodeMeter.HCMSysEntry,byte[])"/>
        public bool CmSetRemoteUpdateBuffer(HCMSysEntry hcmBox, byte[] buffer)
        {
            return _CodeMeterApi.CmSetRemoteUpdateBuffer(hcmBox, buffer);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmListRemoteUpdate(string,out CodeMeter.CmSerial[])"/>
        public bool CmListRemoteUpdate(string rauFile, out CmSerial[] serials)
        {
            // serials is assigned by the library. The file form takes rauFile, and the next takes
            // the content as a string.
            return _CodeMeterApi.CmListRemoteUpdate(rauFile, out serials);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmListRemoteUpdateBuffer(string,out CodeMeter.CmSerial[])"/>
        public bool CmListRemoteUpdateBuffer(string buffer, out CmSerial[] serials)
        {
            return _CodeMeterApi.CmListRemoteUpdateBuffer(buffer, out serials);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmExecuteRemoteUpdate(CodeMeter.HCMSysEntry,CodeMeter.CmExecuteRemoteUpdateOption,byte[],CodeMeter.CmFas[],out CodeMeter.CmFas[])"/>
        public bool CmExecuteRemoteUpdate(HCMSysEntry hcmSubSystem, CmExecuteRemoteUpdateOption ctrl, byte[] buffer, CmFas[] cmFasSelect, out CmFas[] cmFasResult)
        {
            // Overloaded on buffer type like CmSetRemoteUpdateBuffer, so a bare null for buffer is
            // ambiguous here too. cmFasSelect goes in unchanged and cmFasResult comes back as an
            // out array.
            return _CodeMeterApi.CmExecuteRemoteUpdate(hcmSubSystem, ctrl, buffer, cmFasSelect, out cmFasResult);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmExecuteRemoteUpdate(CodeMeter.HCMSysEntry,CodeMeter.CmExecuteRemoteUpdateOption,string,CodeMeter.CmFas[],out CodeMeter.CmFas[])"/>
        public bool CmExecuteRemoteUpdate(HCMSysEntry hcmSubSystem, CmExecuteRemoteUpdateOption ctrl, string buffer, CmFas[] cmFasSelect, out CmFas[] cmFasResult)
        {
            return _CodeMeterApi.CmExecuteRemoteUpdate(hcmSubSystem, ctrl, buffer, cmFasSelect, out cmFasResult);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmEnablingWriteApplicationKey(CodeMeter.HCMSysEntry,CodeMeter.CmEnablingWriteApplicationKeyOption,object)"/>
        public int CmEnablingWriteApplicationKey(HCMSysEntry hcmse, CmEnablingWriteApplicationKeyOption option, object ctrl)
        {
            // Returns int like CmGetSecureData. ctrl is typed object, so its type is checked only
            // by the library.
            return _CodeMeterApi.CmEnablingWriteApplicationKey(hcmse, option, ctrl);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmEnablingGetApplicationContext(CodeMeter.HCMSysEntry,out CodeMeter.CmEnablingAppContext)"/>
        public bool CmEnablingGetApplicationContext(HCMSysEntry hcmse, out CmEnablingAppContext appContext)
        {
            // This is the only member here that produces a CmEnablingAppContext.
            // CmEnablingGetChallenge and CmEnablingSendResponse both take one as input.
            return _CodeMeterApi.CmEnablingGetApplicationContext(hcmse, out appContext);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmEnablingGetChallenge(CodeMeter.HCMSysEntry,CodeMeter.CmEnablingAppContext,out byte[])"/>
        public bool CmEnablingGetChallenge(HCMSysEntry hcmse, CmEnablingAppContext appContext, out byte[] challenge)
        {
            // challenge comes back as an out array and is not stored here. CmEnablingSendResponse
            // takes a byte[] response together with the same context type.
            return _CodeMeterApi.CmEnablingGetChallenge(hcmse, appContext, out challenge);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmEnablingSendResponse(CodeMeter.HCMSysEntry,CodeMeter.CmEnablingAppContext,byte[])"/>
        public bool CmEnablingSendResponse(HCMSysEntry hcmse, CmEnablingAppContext appContext, byte[] response)
        {
            return _CodeMeterApi.CmEnablingSendResponse(hcmse, appContext, response);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmSetCertifiedTimeUpdate(CodeMeter.HCMSysEntry,string)"/>
        public bool CmSetCertifiedTimeUpdate(HCMSysEntry hcmse, string ctcsServer)
        {
            // ctcsServer is passed as given. No format check of the string happens in the wrapper.
            return _CodeMeterApi.CmSetCertifiedTimeUpdate(hcmse, ctcsServer);
        }

        #endregion

        #region Multilingual Box Extra API

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCalculateDigest(byte[],out byte[])"/>
        public bool CmCalculateDigest(byte[] input, out byte[] digest)
        {
            // This digest form returns a new out array. The next overload takes a CmAuthenticate
            // instead and has no out parameter.
            return _CodeMeterApi.CmCalculateDigest(input, out digest);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCalculateDigest(byte[],CodeMeter.CmAuthenticate)"/>
        public bool CmCalculateDigest(byte[] input, CmAuthenticate cmAuth)
        {
            return _CodeMeterApi.CmCalculateDigest(input, cmAuth);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmCalculateSignature(CodeMeter.HCMSysEntry,CodeMeter.CmAuthenticate,out byte[])"/>
        public bool CmCalculateSignature(HCMSysEntry hcmse, CmAuthenticate auth, out byte[] signature)
        {
            // Needs a handle and yields the signature as an out array. CmGetPublicKey follows the
            // same shape for the key.
            return _CodeMeterApi.CmCalculateSignature(hcmse, auth, out signature);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmGetPublicKey(CodeMeter.HCMSysEntry,CodeMeter.CmAuthenticate,out byte[])"/>
        public bool CmGetPublicKey(HCMSysEntry hcmse, CmAuthenticate auth, out byte[] pubKey)
        {
            return _CodeMeterApi.CmGetPublicKey(hcmse, auth, out pubKey);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmValidateSignature(CodeMeter.CmAuthenticate,byte[],byte[])"/>
        public bool CmValidateSignature(CmAuthenticate auth, byte[] signature, byte[] pubKey)
        {
            // Takes no HCMSysEntry, so checking a signature against a supplied public key needs no
            // handle from CmAccess.
            return _CodeMeterApi.CmValidateSignature(auth, signature, pubKey);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmActLicenseControl(CodeMeter.HCMSysEntry,CodeMeter.CmActLicenseControlOption,object)"/>
        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, object data)
        {
            // There are eight CmActLicenseControl overloads. C# picks one from the static types of
            // data and of the out variable, so data declared as object with no out binds here even
            // when it holds a byte[] at run time.
            return _CodeMeterApi.CmActLicenseControl(hcmse, ctrl, data);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmActLicenseControl(CodeMeter.HCMSysEntry,CodeMeter.CmActLicenseControlOption,byte[])"/>
        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data)
        {
            // A data argument typed byte[] with no out binds here, because byte[] is a better
            // match than object.
            return _CodeMeterApi.CmActLicenseControl(hcmse, ctrl, data);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmActLicenseControl(CodeMeter.HCMSysEntry,CodeMeter.CmActLicenseControlOption,object,out byte[])"/>
        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, object data, out byte[] returnVal)
        {
            return _CodeMeterApi.CmActLicenseControl(hcmse, ctrl, data, out returnVal);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmActLicenseControl(CodeMeter.HCMSysEntry,CodeMeter.CmActLicenseControlOption,byte[],out CodeMeter.CmActFileInfo)"/>
        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data, out CmActFileInfo fileInfo)
        {
            // The byte[] overloads with an out value differ only in the out variable's type; for
            // example, out CmActFileInfo2 x selects the next one.
            return _CodeMeterApi.CmActLicenseControl(hcmse, ctrl, data, out fileInfo);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmActLicenseControl(CodeMeter.HCMSysEntry,CodeMeter.CmActLicenseControlOption,byte[],out CodeMeter.CmActFileInfo2)"/>
        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data, out CmActFileInfo2 fileInfo2)
        {
            return _CodeMeterApi.CmActLicenseControl(hcmse, ctrl, data, out fileInfo2);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmActLicenseControl(CodeMeter.HCMSysEntry,CodeMeter.CmActLicenseControlOption,byte[],out CodeMeter.CmActSymKey)"/>
        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data, out CmActSymKey symKey)
        {
            return _CodeMeterApi.CmActLicenseControl(hcmse, ctrl, data, out symKey);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmActLicenseControl(CodeMeter.HCMSysEntry,CodeMeter.CmActLicenseControlOption,byte[],out CodeMeter.CmActDigest)"/>
        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data, out CmActDigest digest)
        {
            return _CodeMeterApi.CmActLicenseControl(hcmse, ctrl, data, out digest);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmActLicenseControl(CodeMeter.HCMSysEntry,CodeMeter.CmActLicenseControlOption,CodeMeter.CmActActivation,out CodeMeter.CmActActivation)"/>
        public bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, CmActActivation data, out CmActActivation returnVal)
        {
            // The only overload whose input and output share one type. data goes in and returnVal
            // comes back as a separate value.
            return _CodeMeterApi.CmActLicenseControl(hcmse, ctrl, data, out returnVal);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmRevalidateBox(CodeMeter.HCMSysEntry,CodeMeter.CmRevalidateOption)"/>
        public bool CmRevalidateBox(HCMSysEntry hcmse, CmRevalidateOption ctrl)
        {
            return _CodeMeterApi.CmRevalidateBox(hcmse, ctrl);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmReadProfilingEntry(CodeMeter.HCMSysEntry,uint,string,out string)"/>
        public bool CmReadProfilingEntry(HCMSysEntry hcmse, uint ctrl, string entryName, out string value)
        {
            // ctrl is a plain uint, not an enum, and entryName and value pass through unchanged.
            return _CodeMeterApi.CmReadProfilingEntry(hcmse, ctrl, entryName, out value);
        }

        #endregion

        #region CmBorrow API

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmBorrow(CodeMeter.HCMSysEntry,CodeMeter.CmAccess.Option,string)"/>
        public bool CmBorrow(HCMSysEntry hcmse, CmAccess.Option ctrl, string server)
        {
            // There are three CmBorrow forms: no time, a uint borrowTime, and a TimeSpan. server
            // is forwarded unchanged in each.
            return _CodeMeterApi.CmBorrow(hcmse, ctrl, server);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmBorrow(CodeMeter.HCMSysEntry,CodeMeter.CmAccess.Option,uint,string)"/>
        public bool CmBorrow(HCMSysEntry hcmse, CmAccess.Option ctrl, uint borrowTime, string server)
        {
            return _CodeMeterApi.CmBorrow(hcmse, ctrl, borrowTime, server);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmBorrow(CodeMeter.HCMSysEntry,CodeMeter.CmAccess.Option,System.TimeSpan,string)"/>
        public bool CmBorrow(HCMSysEntry hcmse, CmAccess.Option ctrl, TimeSpan borrowTime, string server)
        {
            // The TimeSpan goes to the library as a TimeSpan; it is not converted to the uint form
            // here.
            return _CodeMeterApi.CmBorrow(hcmse, ctrl, borrowTime, server);
        }
        #endregion

        #region Multilingual License Transfer API
        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmLtCreateContext(CodeMeter.HCMSysEntry,CodeMeter.CmLtFlags,CodeMeter.CmLtRequest,byte[],out byte[])"/>
        public bool CmLtCreateContext(HCMSysEntry hcmse, CmLtFlags ctrl, CmLtRequest ltRequest, byte[] contextForPull, out byte[] context)
        {
            // contextForPull is an input array and context the output. The wrapper keeps no
            // transfer state, so the caller carries the arrays between the Lt calls and chooses
            // their order.
            return _CodeMeterApi.CmLtCreateContext(hcmse, ctrl, ltRequest, contextForPull, out context);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmLtDoTransfer(CodeMeter.HCMSysEntry,CodeMeter.CmLtFlags,CodeMeter.CmLtTransfer,byte[],out byte[])"/>
        public bool CmLtDoTransfer(HCMSysEntry hcmse, CmLtFlags ctrl, CmLtTransfer ltTransfer, byte[] request, out byte[] update)
        {
            // request goes in and update comes back as an out array. CmLtImportUpdate takes a
            // byte[] update of the same type.
            return _CodeMeterApi.CmLtDoTransfer(hcmse, ctrl, ltTransfer, request, out update);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmLtImportUpdate(CodeMeter.HCMSysEntry,CodeMeter.CmLtFlags,byte[])"/>
        public bool CmLtImportUpdate(HCMSysEntry hcmse, CmLtFlags ctrl, byte[] update)
        {
            return _CodeMeterApi.CmLtImportUpdate(hcmse, ctrl, update);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmLtCreateReceipt(CodeMeter.HCMSysEntry,CodeMeter.CmLtFlags,CodeMeter.CmLtRequest,out byte[])"/>
        public bool CmLtCreateReceipt(HCMSysEntry hcmse, CmLtFlags ctrl, CmLtRequest ltRequest, out byte[] acknowledge)
        {
            // acknowledge is produced here as an out array, and CmLtConfirmTransfer takes a byte[]
            // with the same name.
            return _CodeMeterApi.CmLtCreateReceipt(hcmse, ctrl, ltRequest, out acknowledge);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmLtConfirmTransfer(CodeMeter.HCMSysEntry,CodeMeter.CmLtFlags,byte[])"/>
        public bool CmLtConfirmTransfer(HCMSysEntry hcmse, CmLtFlags ctrl, byte[] acknowledge)
        {
            return _CodeMeterApi.CmLtConfirmTransfer(hcmse, ctrl, acknowledge);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmLtCleanup(CodeMeter.HCMSysEntry,CodeMeter.CmLtCleanupOption)"/>
        public bool CmLtCleanup(HCMSysEntry hcmse, CmLtCleanupOption ctrl)
        {
            return _CodeMeterApi.CmLtCleanup(hcmse, ctrl);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmLtLiveTransfer(CodeMeter.HCMSysEntry,CodeMeter.HCMSysEntry,CodeMeter.CmLtFlags,CodeMeter.CmLtTransfer)"/>
        public bool CmLtLiveTransfer(HCMSysEntry hcmseFrom, HCMSysEntry hcmseTo, CmLtFlags ctrl, CmLtTransfer ltTransfer)
        {
            // The only member taking two handles, a source and a target. Both are forwarded
            // unchanged, with no check that they differ.
            return _CodeMeterApi.CmLtLiveTransfer(hcmseFrom, hcmseTo, ctrl, ltTransfer);
        }

        #endregion

        #region API helpers

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CmConvertTime(CodeMeter.CmConvertTimeOption,CodeMeter.CmTime)"/>
        public bool CmConvertTime(CmConvertTimeOption ctrl, CmTime cmtime)
        {
            // Needs no handle; ctrl and cmtime pass to the library unchanged.
            return _CodeMeterApi.CmConvertTime(ctrl, cmtime);
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.IpAddressLength"/>
        public int IpAddressLength
        {
            get
            {
                // These length and limit properties return literals compiled into this class, so
                // they do not follow the library if its own values differ. Buffers sized from
                // them, such as new byte[PublicKeyLength] giving 64 bytes, depend on these numbers
                // staying correct.
                return 8;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.PrivateKeyLength"/>
        public int PrivateKeyLength
        {
            get
            {
                return 32;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.PublicKeyLength"/>
        public int PublicKeyLength
        {
            get
            {
                return 64;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.SessionIdLength"/>
        public int SessionIdLength
        {
            get
            {
                return 8;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.TalkKeyInputLength"/>
        public int TalkKeyInputLength
        {
            get
            {
                return 80;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.TvbLength"/>
        public int TvbLength
        {
            get
            {
                return 16;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.ValidateLength"/>
        public int ValidateLength
        {
            get
            {
                return 24;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.Rsa1024KeyLength"/>
        public int Rsa1024KeyLength
        {
            get
            {
                // 128 bytes is 1024 bits divided by 8.
                return 128;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.Rsa2048KeyLength"/>
        public int Rsa2048KeyLength
        {
            get
            {
                // 256 bytes is 2048 bits divided by 8, twice Rsa1024KeyLength.
                return 256;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.MaxCompanyLength"/>
        public int MaxCompanyLength
        {
            get
            {
                return 32;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.MaxStringLength"/>
        public int MaxStringLength
        {
            get
            {
                return 256;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.MaxPasswordLength"/>
        public int MaxPasswordLength
        {
            get
            {
                return 64;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.SymKeyLength"/>
        public int SymKeyLength
        {
            get
            {
                return 16;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.SignatureLength"/>
        public int SignatureLength
        {
            get
            {
                return 64;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.EphemeralPointLength"/>
        public int EphemeralPointLength
        {
            get
            {
                return 64;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.BorrowServerIdLength"/>
        public int BorrowServerIdLength
        {
            get
            {
                // Returns the same 8 as BorrowServerIDLength, which differs only in letter case.
                // Each is its own literal, so changing one leaves the other as it is.
                return 8;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.ProductNameLength"/>
        public int ProductNameLength
        {
            get
            {
                return 64;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.VendorTextLength"/>
        public int VendorTextLength
        {
            get
            {
                return 128;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.ActivationCodeLength"/>
        public int ActivationCodeLength
        {
            get
            {
                return 64;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.LicensorDataLength"/>
        public int LicensorDataLength
        {
            get
            {
                return 4096;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.PluginNameLength"/>
        public int PluginNameLength
        {
            get
            {
                return 32;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.ProductSerialLength"/>
        public int ProductSerialLength
        {
            get
            {
                return 128;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.ProductIdMajorLength"/>
        public int ProductIdMajorLength
        {
            get
            {
                return 5;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.ClientSecKeyLength"/>
        public int ClientSecKeyLength
        {
            get
            {
                return 6;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.NameHashLength"/>
        public int NameHashLength
        {
            get
            {
                return 20;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.MaxNumProductDescriptions"/>
        public int MaxNumProductDescriptions
        {
            get
            {
                // Unlike most neighbours, this is a count limit rather than a length, as are
                // MaxNumDigests and MaxPlatforms.
                return 2000;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.MaxNumDigests"/>
        public int MaxNumDigests
        {
            get
            {
                return 4;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.MaxPlatforms"/>
        public int MaxPlatforms
        {
            get
            {
                return 10;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.BorrowServerIDLength"/>
        public int BorrowServerIDLength
        {
            get
            {
                // Mirrors BorrowServerIdLength above with the same value of 8.
                return 8;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.UpdateProgSeqLength"/>
        public int UpdateProgSeqLength
        {
            get
            {
                return 32;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.HostInfoNameLength"/>
        public int HostInfoNameLength
        {
            get
            {
                return 24;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.HostInfoFingerPrintLength"/>
        public int HostInfoFingerPrintLength
        {
            get
            {
                return 4;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.DeviceIDLength"/>
        public int DeviceIDLength
        {
            get
            {
                return 64;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.CloudUrlSize"/>
        public int CloudUrlSize
        {
            get
            {
                return 1024;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.ChallengeLength"/>
        public int ChallengeLength
        {
            get
            {
                return 16;
            }
        }

        /// <inheritdoc cref="global::CodeMeter.ICmApi.BlockSize"/>
        public int BlockSize
        {
            get
            {
                return 16;
            }
        }
        /// <inheritdoc cref="global::CodeMeter.ICmApi.BlockcipherKeyLength"/>
        public int BlockcipherKeyLength
        {
            get
            {
                return 32;
            }
        }


        public int DigestLength
        {
            get
            {
                // Returns 32, the same as BlockcipherKeyLength and PrivateKeyLength. Each is a
                // separate literal, so changing one leaves the others unchanged.
                return 32;
            }
        }

        #endregion

        #region CmVersion property
        /// <inheritdoc cref="global::CodeMeter.ICmApi.Is32Bit"/>
        public bool Is32Bit => CodeMeter.Api.Is32Bit;

        /// <inheritdoc cref="global::CodeMeter.ICmApi.Is64Bit"/>
        public bool Is64Bit => CodeMeter.Api.Is64Bit;

        #endregion
    }
}
