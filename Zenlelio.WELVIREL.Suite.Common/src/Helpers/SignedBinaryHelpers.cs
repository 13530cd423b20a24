/*
 * Checks whether a file is Authenticode-signed, trusted by Windows and signed by one of a given
 * set of certificates. IsSignedAndTrusted first checks its inputs, then calls
 * VerifyAuthenticodeSignature, and only after that passes does it read the signer certificate and
 * compare thumbprints. VerifyAuthenticodeSignature copies the path and a file-info struct into
 * unmanaged memory, calls WinVerifyTrust once to verify and once to close, then frees that memory.
 * The two private structs mirror the native layouts that this call expects.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Authenticode checks of signed binaries through the Windows trust API (WinVerifyTrust).
    /// </summary>
    public static class SignedBinaryHelpers
    {
        private static readonly Guid _WINTRUST_ACTION_GENERIC_VERIFY_V2 = new("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        private const uint _WTD_UI_NONE = 2;
        private const uint _WTD_REVOKE_NONE = 0;
        private const uint _WTD_CHOICE_FILE = 1;
        private const uint _WTD_STATEACTION_VERIFY = 1;
        private const uint _WTD_STATEACTION_CLOSE = 2;

        /// <summary>
        /// True when the file carries a valid Authenticode signature that Windows trusts and its
        /// signer certificate is one of <paramref name="trustedCertificates"/> (same thumbprint).
        /// Any failure of the check gives false.
        /// </summary>
        public static bool IsSignedAndTrusted(string signedBinaryFilePath, IReadOnlyCollection<X509Certificate2> trustedCertificates)
        {
            // These checks need no native call; an empty certificate list could never match, so it
            // gives false at once.
            if (string.IsNullOrEmpty(signedBinaryFilePath) || trustedCertificates is null || trustedCertificates.Count == 0 || !File.Exists(signedBinaryFilePath))
            {
                return false;
            }

            try
            {
                // The signature is verified before the certificate is read, so a certificate from
                // a signature that fails verification is never compared.
                if (!VerifyAuthenticodeSignature(signedBinaryFilePath))
                {
                    return false;
                }

                using X509Certificate2 signer = GetSignerCertificate(signedBinaryFilePath);

                // Null entries are skipped and case is ignored, so a thumbprint "ab12…" matches
                // "AB12…".
                return trustedCertificates.Any(certificate => certificate is not null
                    && string.Equals(certificate.Thumbprint, signer.Thumbprint, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex) when (ex is System.Security.Cryptography.CryptographicException or DllNotFoundException or EntryPointNotFoundException or PlatformNotSupportedException)
            {
                // Only these crypto, native-load and platform errors become false; any other
                // exception reaches the caller.
                return false;
            }
        }

        /// <summary>
        /// Reads the signer certificate of an Authenticode-signed file. Throws a
        /// CryptographicException when the file is not signed.
        /// </summary>
        public static X509Certificate2 GetSignerCertificate(string signedBinaryFilePath)
        {
            // Wrapping the X509Certificate from CreateFromSignedFile gives an X509Certificate2,
            // which has the Thumbprint used above; the caller must dispose it.
            return new X509Certificate2(X509Certificate.CreateFromSignedFile(signedBinaryFilePath));
        }

        private static bool VerifyAuthenticodeSignature(string filePath)
        {
            // The native struct holds only a pointer, so the path is copied to unmanaged UTF-16
            // memory; the finally block frees it.
            IntPtr filePathPtr = Marshal.StringToCoTaskMemUni(filePath);
            WINTRUST_FILE_INFO fileInfo = new()
            {
                cbStruct = (uint)Marshal.SizeOf<WINTRUST_FILE_INFO>(),
                pcwszFilePath = filePathPtr,
            };
            // pFile in WINTRUST_DATA points to this unmanaged copy of fileInfo, not to the managed
            // struct.
            IntPtr fileInfoPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf<WINTRUST_FILE_INFO>());
            Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);

            WINTRUST_DATA data = new()
            {
                cbStruct = (uint)Marshal.SizeOf<WINTRUST_DATA>(),
                dwUIChoice = _WTD_UI_NONE,
                fdwRevocationChecks = _WTD_REVOKE_NONE,
                dwUnionChoice = _WTD_CHOICE_FILE,
                pFile = fileInfoPtr,
                dwStateAction = _WTD_STATEACTION_VERIFY,
            };

            Guid action = _WINTRUST_ACTION_GENERIC_VERIFY_V2;
            try
            {
                // Only a zero status counts as verified; every nonzero status gives false.
                return WinVerifyTrust(new IntPtr(-1), ref action, ref data) == 0;
            }
            finally
            {
                // Releases the state data that the verify call allocated.
                data.dwStateAction = _WTD_STATEACTION_CLOSE;
                // The close call reuses data, whose hWVTStateData the verify call filled in. It
                // must run before the memory is freed, and its result is ignored.
                _ = WinVerifyTrust(new IntPtr(-1), ref action, ref data);
                Marshal.FreeCoTaskMem(fileInfoPtr);
                Marshal.FreeCoTaskMem(filePathPtr);
            }
        }

        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WINTRUST_DATA pWVTData);

        /// <summary>
        /// Sequential layout keeps the fields in native order; cbStruct is set from Marshal.SizeOf,
        /// so the field order and types must stay unchanged.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WINTRUST_FILE_INFO
        {
            public uint cbStruct;
            public IntPtr pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// The field order must match the native WINTRUST_DATA, because WinVerifyTrust reads it by
        /// offset; unused pointers stay zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WINTRUST_DATA
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }
    }
}
