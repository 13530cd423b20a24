using System;

using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    /// <summary>
    /// Compares licenses by value. ExpiryDate is not nullable here, unlike on IBaseLicense.
    /// </summary>
    public interface ILicense : IEquatable<ILicense>
    {
        /// <summary>
        /// A name that matches the software ID.
        /// </summary>
        string Name { get; }
        string DisplayName { get; }
        /// <summary>
        /// The range of software versions the license covers.
        /// </summary>
        IVersionRange VersionRange { get; }
        LicenseType Type { get; }
        DateTime ExpiryDate { get; }
    }
}
