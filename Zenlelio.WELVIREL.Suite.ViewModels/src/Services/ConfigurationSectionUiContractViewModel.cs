/*
 * Represents one license section in a configuration view and summarizes the licenses passed to it.
 * The constructor copies the licenses into a list and subscribes to each one's PropertyChanged, so
 * any property change on a license re-raises HasSelectedLicenses and HasMissingLicenses. Both are
 * evaluated over the list on each read.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using System.ComponentModel;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;

using static Zenlelio.WELVIREL.Suite.Resources.LocalizationKey;

internal class ConfigurationSectionUiContractViewModel : ValidationViewModel, IConfigurationSectionUiContract
{
    #region Fields

    private readonly ISettingsServiceContract _SettingsService;
    private const string _COMMON_SECTION = "common";
    private bool _IsSelected;
    private readonly IList<IConfigurationLicenseUiContract> _Licenses;

    #endregion

    #region Constructors

    public ConfigurationSectionUiContractViewModel(
        ILicenseSection section,
        IEnumerable<IConfigurationLicenseUiContract> licenses,
        ISettingsServiceContract settingsService)
    {
        _SettingsService = settingsService;
        Section = section;
        // Only a null licenses argument throws; the list is fixed after construction, so later
        // additions to the source sequence are not tracked.
        _Licenses = licenses?.ToList() ?? throw new ArgumentNullException(nameof(licenses));

        foreach (var license in _Licenses)
        {
            license.PropertyChanged += OnPropertyChanged;
        }
    }

    #endregion

    #region Methods

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(HasSelectedLicenses));
        OnPropertyChanged(nameof(HasMissingLicenses));
    }
    #endregion

    #region Properties

    /// <summary>
    /// A null section shows the localized common-section text here and the name "common" in Name.
    /// </summary>
    public string DisplayName => Section?.DisplayName[_SettingsService.Culture] ?? ResourcesLocalization.Localize(ConfigurationSection_Common, _SettingsService.CultureInfo);
    public string Name => Section?.Name ?? _COMMON_SECTION;
    public bool IsSelected
    {
        get => _IsSelected;
        set => SetProperty(ref _IsSelected, value);
    }

    public bool HasSelectedLicenses => _Licenses.Any(static license => license.IsSelected);
    /// <summary>
    /// Missing means selected but not licensed; an unselected unlicensed entry does not count.
    /// </summary>
    public bool HasMissingLicenses => _Licenses.Any(static license => license.IsLicensed == false && license.IsSelected);
    public ILicenseSection Section { get; }

    #endregion
}
