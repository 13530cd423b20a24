/*
 * Declares one yes-or-no check of a file path against a read-only certificate collection supplied
 * by the caller.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Zenlelio.WELVIREL.Suite.FileVerification;

internal interface ISignedBinaryServiceContract
{
    bool IsSignedAndTrusted(string signedBinaryFilePath, IReadOnlyCollection<X509Certificate2> trustedCertificates);
}
