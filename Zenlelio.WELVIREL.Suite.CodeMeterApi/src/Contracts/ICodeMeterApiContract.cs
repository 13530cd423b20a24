/*
 * Declares the CodeMeter runtime calls as one internal interface: get-only int sizes and limits,
 * then Cm-prefixed methods using types from the CodeMeter namespace. CmAccess and CmAccess2 are
 * the only members that return an HCMSysEntry, and most other calls take such a handle. Access
 * therefore comes first, and CmRelease, which takes the same handle, comes last. Most results are
 * bool or int. The failure reason is read through CmGetLastErrorCode2 or CmGetLastErrorText,
 * neither of which takes a handle.
 */
using System;
using CodeMeter;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Contracts;

// Ignore Spelling: Decrypt

internal interface ICodeMeterApiContract
{
	#region Properties

	/// <summary>
	/// The sizes and limits below take no handle or argument, so none of them refers to one opened
	/// entry.
	/// </summary>
	int ChallengeLength { get; }

	int BlockSize { get; }

	int BlockcipherKeyLength { get; }

	int DigestLength { get; }

	bool Is32Bit { get; }

	bool Is64Bit { get; }

	int IpAddressLength { get; }

	int PrivateKeyLength { get; }

	int PublicKeyLength { get; }

	int SessionIdLength { get; }

	int TalkKeyInputLength { get; }

	int TvbLength { get; }

	int ValidateLength { get; }

	int Rsa1024KeyLength { get; }

	int Rsa2048KeyLength { get; }

	int MaxCompanyLength { get; }

	int MaxStringLength { get; }

	int MaxPasswordLength { get; }

	int SymKeyLength { get; }

	int SignatureLength { get; }

	int EphemeralPointLength { get; }

	int BorrowServerIdLength { get; }

	int ProductNameLength { get; }

	int VendorTextLength { get; }

	int ActivationCodeLength { get; }

	int LicensorDataLength { get; }

	int PluginNameLength { get; }

	int ProductSerialLength { get; }

	int ProductIdMajorLength { get; }

	int ClientSecKeyLength { get; }

	int NameHashLength { get; }

	int MaxNumProductDescriptions { get; }

	int MaxNumDigests { get; }

	int MaxPlatforms { get; }

	/// <summary>
	/// This member differs from BorrowServerIdLength only in letter case. C# treats them as two
	/// members, so an implementation must supply both.
	/// </summary>
	int BorrowServerIDLength { get; }

	int UpdateProgSeqLength { get; }

	int HostInfoNameLength { get; }

	int HostInfoFingerPrintLength { get; }

	int DeviceIDLength { get; }

	int CloudUrlSize { get; }

	#endregion

	#region Methods

	/// <summary>
	/// CmSetVersion takes major, minor and build as int, as uint or as one System.Version. Only the
	/// int overload returns int; the others return uint, which is the parameter type of
	/// CmGetVersion(uint).
	/// </summary>
	int CmSetVersion(int major, int minor, int build);

	uint CmSetVersion(uint major, uint minor, uint build);

	uint CmSetVersion(Version aVersion);

	Version CmGetVersion(uint combinedVersion);

	/// <summary>
	/// This overload reads the version through an opened handle instead of from a number.
	/// </summary>
	Version CmGetVersion(HCMSysEntry hcmse);

	/// <summary>
	/// The two access calls differ only in the record type they take. The handle they return is
	/// what the handle-taking members expect, and it goes back through CmRelease at the end.
	/// </summary>
	HCMSysEntry CmAccess(CmAccessOption ctrl, CmAccess acc);

	HCMSysEntry CmAccess2(CmAccessOption ctrl, CmAccess2 acc);

	bool CmRelease(HCMSysEntry hcmse);

	bool CmCheckBox(HCMSysEntry hcmse);

	/// <summary>
	/// Takes and returns the same option type, so the result is a set of event flags rather than a
	/// success bool.
	/// </summary>
	CmCheckEventsOption CmCheckEvents(CmCheckEventsOption events);

	/// <summary>
	/// Each crypt and crypt-sim method has two overloads. One works on the whole dest array. The
	/// other limits the operation to destLen bytes starting at startIndex, and that range must lie
	/// inside dest.
	/// </summary>
	bool CmCrypt(HCMSysEntry hcmse, CmCryptOption ctrl, CmCrypt crypt, byte[] dest);

	bool CmCrypt(HCMSysEntry hcmse, CmCryptOption ctrl, CmCrypt crypt, byte[] dest, int startIndex, uint destLen);

	bool CmCrypt2(HCMSysEntry hcmse, CmCryptOption ctrl, CmCrypt2 crypt, byte[] dest);

	bool CmCrypt2(HCMSysEntry hcmse, CmCryptOption ctrl, CmCrypt2 crypt, byte[] dest, int startIndex, uint destLen);

	bool CmCryptSim(HCMSysEntry hcmse, CmCryptOption ctrl, CmCryptSim cryptSim, byte[] dest);

	bool CmCryptSim(HCMSysEntry hcmse, CmCryptOption ctrl, CmCryptSim cryptSim, byte[] dest, int startIndex, uint destLen);

	bool CmCryptSim2(HCMSysEntry hcmse, CmCryptOption ctrl, CmCryptSim2 cryptSim, byte[] dest);

	bool CmCryptSim2(HCMSysEntry hcmse, CmCryptOption ctrl, CmCryptSim2 cryptSim, byte[] dest, int startIndex, uint destLen);

	/// <summary>
	/// Takes no handle; the public key is passed in directly with the data.
	/// </summary>
	bool CmCryptEcies(byte[] publicKey, byte[] data);

	/// <summary>
	/// The Pio key calls chain through their arrays. abPioCK from this call goes to CmGetPioDataKey
	/// as abPioCk together with abPioEk. The abPiodkDest that call produces is what
	/// CmDecryptPioData takes to work on dest.
	/// </summary>
	bool CmCalculatePioCoreKey(HCMSysEntry hcmse, CmPioCk PioCK, out byte[] abPioCK);

	/// <summary>
	/// Unlike most calls here, this one returns int and hands its record back through an out
	/// parameter.
	/// </summary>
	int CmGetSecureData(HCMSysEntry hcmse, CmSecureData secureData, out CmEntryData entryData);

	bool CmGetPioDataKey(out byte[] abPiodkDest, byte[] abPioCk, byte[] abPioEk);

	bool CmDecryptPioData(byte[] dest, byte[] abPiodkDest);

	bool CmBoxIoControl(HCMSysEntry hcmse, byte[] inBuffer, uint inBufferLen, out byte[] outBuffer);

	bool CmCheckVersion(HCMSysEntry hcmse, CmVersion version);

	CmBoxEntry[] CmGetBoxContents(HCMSysEntry hcmse, CmGetBoxContentsOption ctrl, uint firmCode, CmBoxInfo boxInfo);

	CmBoxEntry2[] CmGetBoxContents2(HCMSysEntry hcmse, CmGetBoxContentsOption ctrl, uint firmCode, CmBoxInfo boxInfo);

	CmLicenseInfo[] CmGetLicenseInfo(HCMSysEntry hcmse);

	CmBoxInfo[] CmGetBoxes(HCMSysEntry hcmse, CmGetBoxesOption port);

	/// <summary>
	/// The generic form leaves it to the caller to choose a T that matches ctrl. The typed
	/// CmGetInfo members that follow take no ctrl, so each is tied to one kind of information by
	/// its result type.
	/// </summary>
	T CmGetInfo<T>(HCMSysEntry hcmse, CmGetInfoOption ctrl);

	CmPiEntryBase[] CmGetInfoListAllPi(HCMSysEntry hcmse);

	CmLtTransferOptions CmGetInfoLtTransferOptions(HCMSysEntry hcmse);

	CmBoxEntry2 CmGetInfoEntryInfo2(HCMSysEntry hcmse);

	CmEntryData[] CmGetInfoEntryData(HCMSysEntry hcmse);

	string CmGetInfoPiText(HCMSysEntry hcmse);

	CmLtHistory[] CmGetInfoLtHistory(HCMSysEntry hcmse);

	CmNetInfoCluster[] CmGetInfoNetInfoCluster(HCMSysEntry hcmse);

	CmNetInfoUserExt[] CmGetInfoNetInfoUserExt(HCMSysEntry hcmse);

	CmActLicenseInfo2 CmGetInfoCmActLicenseInfo2(HCMSysEntry hcmse);

	CmCloudLicenseInfo CmGetInfoCloudLicenseInfo(HCMSysEntry hcmse);

	string[] CmGetServers(CmGetServersOption ctrl);

	/// <summary>
	/// Adds numberOfServers as an out value next to the returned array.
	/// </summary>
	string[] CmGetServers(CmGetServersOption ctrl, out int numberOfServers);

	/// <summary>
	/// None of the error members takes a handle or names a call, so read them directly after the
	/// call that failed and before making another.
	/// </summary>
	ErrorCodes2 CmGetLastErrorCode2();

	string CmGetLastErrorText();

	string CmGetLastErrorText(CmGetLastErrorTextOption ctrl);

	void CmSetLastErrorCode2(ErrorCodes2 error);

	/// <summary>
	/// Takes the error as a plain int instead of ErrorCodes2.
	/// </summary>
	void CmSetLastErrorCode2Vb(int errorCode);

	bool CmReserveFirmItem(HCMSysEntry hcmse, uint firmCode, out CmReserveFi reserveFi);

	bool CmCreateProductItemOption(HCMSysEntry hcmse, CmCreateProductItemOptionOption ctrl, object pio);

	/// <summary>
	/// createItem is passed by ref, so the call can update the caller's record. The returned bytes
	/// share GlobalProgrammingOption with CmProgram, whose ctrl is also a byte array.
	/// </summary>
	byte[] CmCreateSequence(HCMSysEntry hcmse, GlobalProgrammingOption option, ref CmCreateItem createItem, object ctrl);

	bool CmProgram(HCMSysEntry hcmse, GlobalProgrammingOption option, byte[] ctrl, out byte[] verify);

	bool CmProgram(HCMSysEntry hcmse, GlobalProgrammingOption option, byte[] ctrl);

	bool CmValidateEntry(HCMSysEntry hcmse, CmValidateEntryOption ctrl, CmBoxInfo boxInfo, byte[] validate);

	/// <summary>
	/// Adds an out CmSignedListKeyInfo to the CmValidateEntry signature.
	/// </summary>
	bool CmValidateEntry2(HCMSysEntry hcmse, CmValidateEntryOption ctrl, CmBoxInfo boxInfo, byte[] validate, out CmSignedListKeyInfo signedListKeyInfo);

	bool CmCreateLicenseFile(HCMSysEntry hcmse, CmLicenseInfo licenseInfo, byte[] firmKey);

	/// <summary>
	/// Remote context and update calls come in path and buffer forms. The Buffer variants return or
	/// accept the content as a string, and updates also as bytes. The list calls need no handle and
	/// return serials only.
	/// </summary>
	bool CmGetRemoteContext(HCMSysEntry hcmse, string racFile, CmGetContextFileOption ctrl, uint[] firmCodes);

	bool CmGetRemoteContextBuffer(HCMSysEntry hcmBox, CmGetContextFileOption ctrl, uint[] firmCodes, out string buffer);

	bool CmSetRemoteUpdate(HCMSysEntry hcmse, string rauFile);

	bool CmSetRemoteUpdateBuffer(HCMSysEntry hcmBox, string buffer);

	bool CmSetRemoteUpdateBuffer(HCMSysEntry hcmBox, byte[] buffer);

	bool CmListRemoteUpdate(string rauFile, out CmSerial[] serials);

	bool CmListRemoteUpdateBuffer(string buffer, out CmSerial[] serials);

	/// <summary>
	/// Takes a subsystem handle and a CmFas selection and returns CmFas results. The buffer may be
	/// given as bytes or as a string.
	/// </summary>
	bool CmExecuteRemoteUpdate(HCMSysEntry hcmSubSystem, CmExecuteRemoteUpdateOption ctrl, byte[] buffer, CmFas[] cmFasSelect, out CmFas[] cmFasResult);

	bool CmExecuteRemoteUpdate(HCMSysEntry hcmSubSystem, CmExecuteRemoteUpdateOption ctrl, string buffer, CmFas[] cmFasSelect, out CmFas[] cmFasResult);

	int CmEnablingWriteApplicationKey(HCMSysEntry hcmse, CmEnablingWriteApplicationKeyOption option, object ctrl);

	/// <summary>
	/// The enabling handshake is ordered by its data. appContext from this call is needed by both
	/// CmEnablingGetChallenge and CmEnablingSendResponse, and the challenge is obtained before the
	/// response is sent.
	/// </summary>
	bool CmEnablingGetApplicationContext(HCMSysEntry hcmse, out CmEnablingAppContext appContext);

	bool CmEnablingGetChallenge(HCMSysEntry hcmse, CmEnablingAppContext appContext, out byte[] challenge);

	bool CmEnablingSendResponse(HCMSysEntry hcmse, CmEnablingAppContext appContext, byte[] response);

	bool CmSetCertifiedTimeUpdate(HCMSysEntry hcmse, string ctcsServer);

	bool CmCalculateDigest(byte[] input, out byte[] digest);

	bool CmCalculateDigest(byte[] input, CmAuthenticate cmAuth);

	/// <summary>
	/// Signature and public key need a handle, but CmValidateSignature takes only auth, signature
	/// and pubKey, so a signature can be checked without an opened entry.
	/// </summary>
	bool CmCalculateSignature(HCMSysEntry hcmse, CmAuthenticate auth, out byte[] signature);

	bool CmGetPublicKey(HCMSysEntry hcmse, CmAuthenticate auth, out byte[] pubKey);

	bool CmValidateSignature(CmAuthenticate auth, byte[] signature, byte[] pubKey);

	/// <summary>
	/// ctrl selects the operation, and the overload chosen decides which data type is passed and
	/// which out type the caller receives.
	/// </summary>
	bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, object data);

	bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data);

	bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, object data, out byte[] returnVal);

	bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data, out CmActFileInfo fileInfo);

	bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data, out CmActFileInfo2 fileInfo2);

	bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data, out CmActSymKey symKey);

	bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, byte[] data, out CmActDigest digest);

	bool CmActLicenseControl(HCMSysEntry hcmse, CmActLicenseControlOption ctrl, CmActActivation data, out CmActActivation returnVal);

	bool CmRevalidateBox(HCMSysEntry hcmse, CmRevalidateOption ctrl);

	bool CmReadProfilingEntry(HCMSysEntry hcmse, uint ctrl, string entryName, out string value);

	bool CmBorrow(HCMSysEntry hcmse, CmAccess.Option ctrl, string server);

	/// <summary>
	/// Three overloads: without a time, with a uint, or with a TimeSpan.
	/// </summary>
	bool CmBorrow(HCMSysEntry hcmse, CmAccess.Option ctrl, uint borrowTime, string server);

	bool CmBorrow(HCMSysEntry hcmse, CmAccess.Option ctrl, TimeSpan borrowTime, string server);

	/// <summary>
	/// The transfer calls chain through their arrays. update from CmLtDoTransfer is what
	/// CmLtImportUpdate takes, and acknowledge from CmLtCreateReceipt is what CmLtConfirmTransfer
	/// takes. CmLtCleanup takes only the handle and an option.
	/// </summary>
	bool CmLtCreateContext(HCMSysEntry hcmse, CmLtFlags ctrl, CmLtRequest ltRequest, byte[] contextForPull, out byte[] context);

	bool CmLtDoTransfer(HCMSysEntry hcmse, CmLtFlags ctrl, CmLtTransfer ltTransfer, byte[] request, out byte[] update);

	bool CmLtImportUpdate(HCMSysEntry hcmse, CmLtFlags ctrl, byte[] update);

	bool CmLtCreateReceipt(HCMSysEntry hcmse, CmLtFlags ctrl, CmLtRequest ltRequest, out byte[] acknowledge);

	bool CmLtConfirmTransfer(HCMSysEntry hcmse, CmLtFlags ctrl, byte[] acknowledge);

	bool CmLtCleanup(HCMSysEntry hcmse, CmLtCleanupOption ctrl);

	/// <summary>
	/// Takes a source and a target handle in one call, unlike the array-based steps, which each
	/// work on a single handle.
	/// </summary>
	bool CmLtLiveTransfer(HCMSysEntry hcmseFrom, HCMSysEntry hcmseTo, CmLtFlags ctrl, CmLtTransfer ltTransfer);

	/// <summary>
	/// Needs no handle; it works on the CmTime record passed in.
	/// </summary>
	bool CmConvertTime(CmConvertTimeOption ctrl, CmTime cmtime);

	#endregion
}
