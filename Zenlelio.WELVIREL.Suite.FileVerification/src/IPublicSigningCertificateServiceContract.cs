/*
 * Declares a contract with one asynchronous operation that returns a read-only list of X509
 * certificates.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.FileVerification;

internal interface IPublicSigningCertificateServiceContract
{
    Task<IReadOnlyList<X509Certificate2>> CreatePublicSigningCertificateListAsync();
}
