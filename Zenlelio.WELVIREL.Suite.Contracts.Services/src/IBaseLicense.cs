/*
 * Exposes a license's technology, its type and expiry date (either of which may be absent) and its
 * availability, with property-change notification.
 */
using System;
using System.ComponentModel;

using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IBaseLicense : ISoftwareItemName, INotifyPropertyChanged
    {
        LicenseTechnology Technology { get; }
        LicenseType? Type { get; }
        DateTime? ExpiryDate { get; }
        bool IsAvailable { get; }
    }
}
