/*
 * An activatable ID string together with its license technology and extended information.
 */
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ILicenseActivatableId
    {
        string Id { get; }
        LicenseTechnology Technology { get; }
        LicenseActivatableIdExtendedInfo ExtendedInfo { get; }
    }
}
