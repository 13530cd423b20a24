/*
 * A licensed feature: its name, display name, version range, display version and quantity.
 */
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ILicenseFeature
    {
        string Name { get; }
        string DisplayName { get; }
        IVersionRange VersionRange { get; }
        string DisplayVersion { get; }
        uint Quantity { get; }
    }
}
