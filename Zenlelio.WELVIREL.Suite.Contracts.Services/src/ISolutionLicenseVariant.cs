using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

public interface ISolutionLicenseVariant : INotifyPropertyChanged
{
    IReadOnlyDictionary<Common.Services.SuiteCulture, String> DisplayName { get; }
    SolutionLicenseType SolutionLicenseType { get; }
    SolutionLicenseState SolutionLicenseState { get; }
    String StoreProductId { get; }
}

/// <summary>
/// None means no license type. GetStoreId on a solution takes one of these values.
/// </summary>
public enum SolutionLicenseType
{
    None,
    Viewer,
    Free,
    Trial,
    Pro,
    Subscription,
    Invalid,
    Unknown,
    ViewerReferenz
}

/// <summary>
/// Expired is kept apart from Invalid, so a lapsed license can be told apart from one that never
/// held.
/// </summary>
public enum SolutionLicenseState
{
    Expired,
    Valid,
    Invalid,

    /// <summary>
    /// Names the license requirements and variants use: a requirement that holds gives Licensed,
    /// which a variant reports as Available; a variant without a requirement is blocked.
    /// </summary>
    Licensed = Valid,
    Available = Valid,
    Unlicensed = Invalid,
    NoLicense = Invalid,
    IsBlocked,
    Locked = IsBlocked
}
