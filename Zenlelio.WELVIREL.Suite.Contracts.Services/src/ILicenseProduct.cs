using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// A license product that is installed. IsActive and IsExpired are separate states.
    /// </summary>
    public interface ILicenseProduct : IBaseLicenseProduct
    {
        DateTime ExpiryDate { get; }
        bool IsActive { get; }
        IReadOnlyList<ILicenseFeature> Features { get; }

        bool IsExpired();

        /// <summary>
        /// Gets a collection of additional values provided by the license information.
        /// </summary>
        IReadOnlyList<(Base.ILocalizationData DisplayName, string Value)> AdditionalValues { get; }
    }
}
