/*
 * Models one CodeMeter license entry. Identity, quantity and transfer data are fixed at
 * construction, while usage counts, users and expiry times are filled in later through the
 * setters. The effective expiry is the earliest non-zero stored time. Once it has passed, the
 * total and available counts read as zero, so the expiry times should be set before those counts
 * are relied on.
 */
namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.LicenseManager;
using System.Text;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

internal class CodeMeterLicense : ICodeMeterLicense
{
    private readonly CodeMeterTime _UsagePeriod;
    /// <summary>
    /// Raw counts from SetUsageStatus, read only through GetLicenses, which hides them once the
    /// license has expired.
    /// </summary>
    private uint _TotalLicenses;
    private uint _AvailableLicenses;
    private string[] _Users;
    private ICodeMeterTime _BorrowExpirationTime;
    private ICodeMeterTime _ExpirationTime;

    public CodeMeterLicense(ICodeMeterContainer container, uint firmCode, uint productCode,
        uint productItemReference, uint licenseQuantity,
        CodeMeterLicenseTransferType licenseBorrowType, uint maxBorrowSeconds, string text, uint borrowedLicenses,
        uint notConfirmedTransfers, string[] targetCmContainerIds, uint featureMap)
    {
        FirmCode = firmCode;
        ProductItemReference = productItemReference;
        LicenseQuantity = licenseQuantity;
        LicenseTransferType = licenseBorrowType;
        ProductCode = productCode;
        MaxBorrowSeconds = maxBorrowSeconds;

        Container = container;
        Name = text;

        _ExpirationTime = new CodeMeterTime();
        _BorrowExpirationTime = new CodeMeterTime();
        _UsagePeriod = new CodeMeterTime();

        _TotalLicenses = 0;
        _AvailableLicenses = 0;
        BorrowedLicenses = borrowedLicenses;
        NotConfirmedTransfers = notConfirmedTransfers;
        // Stays empty until SetUsageStatus runs, so Users reads as an empty string.
        _Users = [];
        TargetCmContainerIds = targetCmContainerIds;
        FeatureMap = featureMap;
    }

    public ICodeMeterContainer Container { get; }
    public uint FirmCode { get; }
    public uint ProductCode { get; }
    public uint TotalLicenses => GetLicenses(_TotalLicenses);
    public uint BorrowedLicenses { get; }
    public uint UsedLicenses { get; private set; }
    public uint AvailableLicenses => GetLicenses(_AvailableLicenses);
    public uint NotConfirmedTransfers { get; }
    public string Users => UsersToString();
    public uint ProductItemReference { get; }
    public ushort Mask => Container.Mask;
    public uint Serial => Container.Serial;
    public uint LicenseQuantity { get; }
    public CodeMeterLicenseTransferType LicenseTransferType { get; }
    public ICodeMeterTime EffectiveExpirationTime => GetEffectiveExpirationTime();
    public uint MaxBorrowSeconds { get; }
    public string Name { get; }
    public string[] TargetCmContainerIds { get; }
    public uint FeatureMap { get; }

    /// <summary>
    /// Replaces all four usage values at once; the users array reference is stored as given, not
    /// copied.
    /// </summary>
    public void SetUsageStatus(uint totalLicenses, uint availableLicenses, string[] users, uint usedLicenses)
    {
        _TotalLicenses = totalLicenses;
        _AvailableLicenses = availableLicenses;
        _Users = users;
        UsedLicenses = usedLicenses;
    }

    public void SetExpirationTime(CodeMeter.CmTime expirationTime)
    {
        _ExpirationTime = new CodeMeterTime(expirationTime);
    }

    public void SetBorrowExpirationTime(CodeMeter.CmTime borrowExpirationTime)
    {
        _BorrowExpirationTime = new CodeMeterTime(borrowExpirationTime);
    }

    /// <summary>
    /// A null effective expiry means no time was set, so the license never expires. An expiry equal
    /// to the current moment already counts as expired, because only a strictly later time returns
    /// false. The current time comes from DateTime.Now and is turned into UTC by the CodeMeterTime
    /// constructor.
    /// </summary>
    public bool IsExpired()
    {
        if (EffectiveExpirationTime == null)
        {
            return false;
        }

        if (EffectiveExpirationTime.CompareTo(new CodeMeterTime(DateTime.Now)) > 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Folds the three times through GetMinTime, starting from a zero time, so zero values are
    /// ignored and the earliest non-zero one wins. For example, expiration 5000 and borrow
    /// expiration 3000 seconds give 3000, and all three at zero give null.
    /// </summary>
    private ICodeMeterTime GetEffectiveExpirationTime()
    {
        ICodeMeterTime effectiveExpirationTime = new CodeMeterTime();
        effectiveExpirationTime = effectiveExpirationTime.GetMinTime(_ExpirationTime);
        effectiveExpirationTime = effectiveExpirationTime.GetMinTime(_BorrowExpirationTime);
        effectiveExpirationTime = effectiveExpirationTime.GetMinTime(_UsagePeriod);

        if (effectiveExpirationTime.SecondsSince01012000 == 0u) return null;

        return effectiveExpirationTime;
    }

    private uint GetLicenses(uint licenses)
    {
        if (IsExpired() == false)
        {
            return licenses;
        }

        return 0;
    }

    /// <summary>
    /// Joins names with '|' and returns an empty string for no users. The separator depends on what
    /// has been written so far, so an empty first name adds no separator before the next one.
    /// </summary>
    private string UsersToString()
    {
        StringBuilder usersStringBuilder = new();
        foreach (var user in _Users)
        {
            if (usersStringBuilder.Length > 0)
            {
                usersStringBuilder.Append('|');
            }

            usersStringBuilder.Append(user);
        }

        return usersStringBuilder.ToString();
    }
}
