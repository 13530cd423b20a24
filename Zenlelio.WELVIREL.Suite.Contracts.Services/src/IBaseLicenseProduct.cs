using System;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Describes a license product. Guid identifies it uniquely, while Id is the product identifier
    /// itself.
    /// </summary>
    public interface IBaseLicenseProduct
    {
        /// <summary>
        /// Used to uniquely identify a license product
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// Name is not guaranteed to be unique; use Guid to tell products apart.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the version of the license product.
        /// </summary>
        Version Version { get; }

        /// <summary>
        /// Gets the version of the license product as string.
        /// </summary>
        string DisplayVersion { get; }

        /// <summary>
        /// Gets the license type.
        /// </summary>
        LicenseType Type { get; }

        /// <summary>
        /// Gets license technology.
        /// </summary>
        LicenseTechnology Technology { get; }

        /// <summary>
        /// Gets the license lock criteria.
        /// </summary>
        LicenseLockCriteria LockCriteria { get; }

        /// <summary>
        /// Gets a value indicating if the license product is a cloud lease.
        /// </summary>
        bool IsCloudLease { get; }

        /// <summary>
        /// Gets a value indicating if the license product is a network license.
        /// </summary>
        bool IsNetwork { get; }

        /// <summary>
        /// Gets the license product id.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the Entitlement Id used to activate the license product via an activation code web service.
        /// </summary>
        string EntitlementId { get; }

        /// <summary>
        /// Gets the Activation ID used to activate the license product via DKS.
        /// </summary>
        string ActivationId { get; }
    }
}
