/*
 * Describes one license: firm and product codes, seat counts, expiry, borrow limit, transfer type,
 * target container IDs, feature map and its container.
 */
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ICodeMeterLicense
    {
        uint FirmCode { get; }
        uint ProductCode { get; }

        /// <summary>
        /// These counts are unsigned, so none of them can go below zero.
        /// </summary>
        uint TotalLicenses { get; }
        uint BorrowedLicenses { get; }
        uint UsedLicenses { get; }
        uint AvailableLicenses { get; }
        uint NotConfirmedTransfers { get; }
        string Users { get; }

        bool IsExpired();
        uint ProductItemReference { get; }
        ushort Mask { get; }
        uint Serial { get; }

        uint LicenseQuantity { get; }
        CodeMeterLicenseTransferType LicenseTransferType { get; }

        ICodeMeterTime EffectiveExpirationTime { get; }
        uint MaxBorrowSeconds { get; }

        string Name { get; }

        string[] TargetCmContainerIds { get; }
        uint FeatureMap { get; }

        ICodeMeterContainer Container { get; }

        /// <summary>
        /// Sets the usage counters and user list from outside the object; users is passed as an
        /// array, while Users reads back as a single string.
        /// </summary>
        void SetUsageStatus(uint totalLicenses, uint availableLicenses, string[] users, uint usedLicenses);
    }
}
