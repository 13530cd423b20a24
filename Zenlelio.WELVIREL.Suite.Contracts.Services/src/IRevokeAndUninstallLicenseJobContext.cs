using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Defines the context for a license revocation and uninstallation job.
/// </summary>
/// <remarks>Implementations of this interface provide information required to process license revocations and
/// uninstallations.</remarks>
public interface IRevokeAndUninstallLicenseJobContext : ILicenseJobContext, INotifyPropertyChanged
{
    /// <summary>
    /// Gets the collection of license products that are to be revoked.
    /// </summary>
    /// <remarks>The collection returned reflects the current set of products marked for revocation.
    /// Modifying the returned list directly is not supported; to change the set of products to be revoked, use the
    /// appropriate methods provided by the implementing class.</remarks>
    IList<ILicenseProduct> ProductsToRevoke { get; }
}
