/*
 * Wraps one software license for a configuration list, resolving at construction the license
 * section and category it is grouped under and exposing selection flags with change notification.
 * Display texts look up the current culture in the settings service on each read, while the
 * fallback group name is localized once in the constructor.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;

using static Zenlelio.WELVIREL.Suite.Resources.LocalizationKey;

internal class ConfigurationLicenseUiContractViewModel : ValidationViewModel, IConfigurationLicenseUiContract
{
    #region Constants

    private const string _COMMON_SECTION = "common";

    #endregion

    #region Fields

    private readonly ISettingsServiceContract _SettingsService;
    private readonly ISoftware _Software;
    private bool _IsSelected;
    private bool _IsExpertLicense;
    private readonly ILicenseCategory _Category;
    private readonly string _FallbackGroup;

    #endregion

    #region Constructors
    public ConfigurationLicenseUiContractViewModel(ISoftwareLicense license, ISettingsServiceContract settingsService, ISoftware software, bool isLicensed = true)
    {
        _SettingsService = settingsService;
        _Software = software;
        License = license;
        IsLicensed = isLicensed;

        // Prefers the software's section whose Name equals the license's section name, then the
        // first section, then null; with sections A and B and a license in section C, A is chosen.
        LicenseSection =
            _Software?.LicenseSections?.FirstOrDefault(section => section.Name == license.Section.Name) ?? _Software?.LicenseSections?.FirstOrDefault();
        _Category = _Software?.GetLicenseCategoryOrDefault(License.Category?.Name);
        _FallbackGroup = ResourcesLocalization.Localize(ConfigurationLicense_FallbackGroup, settingsService.CultureInfo);
    }

    #endregion

    #region Properties

    public string DisplayName => License.DisplayName[_SettingsService.Culture];
    public string Name => License.Name;
    public bool IsSelected
    {
        get => _IsSelected;
        set => SetProperty(ref _IsSelected, value);
    }

    public bool IsExpertLicense
    {
        get => _IsExpertLicense;
        set => SetProperty(ref _IsExpertLicense, value);
    }

    public bool IsLicensed { get; }
    public string GroupDisplayName => _Category is not null ? _Category.DisplayName[_SettingsService.Culture] : _FallbackGroup;
    /// <summary>
    /// The category's index within LicenseCategories, taken afresh on each read; licenses without a
    /// category share 0 with the first category.
    /// </summary>
    public int GroupOrder => _Category is not null ? _Software.LicenseCategories.ToList().IndexOf(_Category) : 0; // 0 (zero) means moving the license to the top of the list.
    /// <summary>
    /// A null section yields "common", the same name the section view model uses for a null
    /// section, so these licenses and that section share one name.
    /// </summary>
    public string LicenseSectionName => LicenseSection?.Name ?? _COMMON_SECTION;
    public ILicenseSection LicenseSection { get; }
    public ISoftwareLicense License { get; }

    #endregion
}
