/*
 * Exports a stateless check that forwards a file path and a set of trusted certificates to
 * SignedBinaryHelpers.IsSignedAndTrusted and returns its result.
 */
using System.ComponentModel.Composition;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;

namespace Zenlelio.WELVIREL.Suite.FileVerification;

[Export(typeof(ISignedBinaryServiceContract))]
[ExcludeFromCodeCoverage]
internal class SignedBinaryService : ISignedBinaryServiceContract
{
    public bool IsSignedAndTrusted(string signedBinaryFilePath, IReadOnlyCollection<X509Certificate2> trustedCertificates)
    {
        return SignedBinaryHelpers.IsSignedAndTrusted(signedBinaryFilePath, trustedCertificates);
    }
}
