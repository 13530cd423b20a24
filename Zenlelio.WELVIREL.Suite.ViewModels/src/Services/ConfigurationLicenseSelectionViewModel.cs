/*
 * Backs the license-selection step of a configuration dialog. It builds one view model per license
 * of the chosen solution's software, groups them into ordered sections, and raises change
 * notifications so the UI can refresh. LazyInitialize must run first: it stores the solution and
 * the saved license names that later rebuilds read. Each rebuild creates new license view models
 * and subscribes to them, so that selection changes update HasSelectedLicenses and
 * HasMissingLicenses. Update, OnSelectedSolutionChanged and OnExpertModeChanged differ only in
 * whether the previous selection is carried over and in how much is rebuilt.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

[ViewModelExport(typeof(IConfigurationLicenseSelectionUiContract))]
[PartCreationPolicy(CreationPolicy.Shared)]
internal class ConfigurationLicenseSelectionViewModel : ValidationViewModel, IConfigurationLicenseSelectionUiContract, ILazyInitialization<(ISolution, IReadOnlyList<string>, ConfigurationDialogMode)>
{
  /// <summary>
  /// Kept when sections are regenerated if a new section has the same name; otherwise it falls back
  /// to the first section.
  /// </summary>
  private ConfigurationSectionUiContractViewModel _SelectedSection;
  /// <summary>
  /// Replaced on every rebuild by a collection expression, which yields a growable List, so
  /// CreateLicenseViewModelsForMissingLicense can Add to it.
  /// </summary>
  private IList<ConfigurationLicenseUiContractViewModel> _AvailableLicenses = Array.Empty<ConfigurationLicenseUiContractViewModel>();
  private IReadOnlyList<ConfigurationSectionUiContractViewModel> _AvailableSections = [];

  private readonly ILogger<ConfigurationAppSelectionViewModel> _Logger;
  private readonly ISettingsServiceContract _SettingsService;
  private readonly ILicenseServiceContract _LicenseService;

  private ISolution _Solution;
  /// <summary>
  /// Saved license names from LazyInitialize. Rebuilds enumerate it, so it must be set before any
  /// rebuild runs.
  /// </summary>
  private IReadOnlyList<string> _ConfigurationLicenses;

  [ImportingConstructor]
  public ConfigurationLicenseSelectionViewModel([Import] ILoggerFactory loggerFactory,
    [Import] ISettingsServiceContract settingsService,
    [Import] ILicenseServiceContract licenseService)
  {
    _SettingsService = settingsService;
    _LicenseService = licenseService;
    _Logger = new Logger<ConfigurationAppSelectionViewModel>(loggerFactory);
  }

  public void LazyInitialize((ISolution, IReadOnlyList<string>, ConfigurationDialogMode) parameters)
  {
    // Later calls are ignored, so the first call decides the solution and the saved names.
    if(IsInitialized)
    {
      return;
    }

    _ConfigurationLicenses = parameters.Item2;
    _Solution = parameters.Item1;
    IsInitialized = true;
  }
  public IReadOnlyList<IConfigurationSectionUiContract> AvailableSections => _AvailableSections;
  public IEnumerable<IConfigurationLicenseUiContract> AvailableLicenses => _AvailableLicenses;
  /// <summary>
  /// Matching here is case-sensitive, unlike the case-insensitive matching used in
  /// UpdateLicenseProperties. A saved "abc" does not select a license named "ABC".
  /// </summary>
  public void RestoreLicenseSelection(IReadOnlyList<string> licenses)
  {
    foreach(var configurationLicense in AvailableLicenses.Cast<ConfigurationLicenseUiContractViewModel>())
    {
      configurationLicense.IsSelected = licenses.Any(l => l.Equals(configurationLicense.Name, StringComparison.InvariantCulture));
    }
  }

  public bool HasSelectedLicenses => AvailableLicenses?.Any(license=> license.IsSelected) ?? false;

  public bool HasMissingLicenses => AvailableSections?.Any(license => license.HasMissingLicenses) ?? false;

  public async Task RefreshAsync(IConfigurationSolutionUiContract selectedSolution, bool isInExpertMode)
  {
    _Logger.LogInformation("Start refresh of configuration licenses");

    // ConfigureAwait(false) lets Update and its notifications continue on a thread other than the
    // caller's.
    await _LicenseService.RefreshAsync(false).ConfigureAwait(false);
    
    Update(selectedSolution, isInExpertMode);

    _Logger.LogInformation("Configuration licenses refreshed");
  }

  public void Update(IConfigurationSolutionUiContract selectedSolution, bool isInExpertMode)
  {
    if (selectedSolution is null)
    {
      return;
    }

    // Captured before the rebuild replaces the field, so the old selection can be copied by name
    // onto the new view models.
    var oldAvailableLicenses = _AvailableLicenses;

    // Throws InvalidCastException for any other implementation of the contract.
    var solutionConfigurationViewModel = (ConfigurationSolutionViewModel)selectedSolution;
    CreateAvailableLicensesAndSections(solutionConfigurationViewModel, isInExpertMode);

    var selectedLicenseViewModels = oldAvailableLicenses.Where(vm => vm.IsSelected).ToList();

    var templateLicenses = solutionConfigurationViewModel.Solution.ConfigurationTemplate.Licenses.Select(ct => ct.License).ToArray();

    UpdateLicenseProperties(templateLicenses, selectedLicenseViewModels);

    OnPropertyChanged(nameof(AvailableLicenses));
    OnPropertyChanged(nameof(AvailableSections));
    OnPropertyChanged(nameof(HasSelectedLicenses));
    OnPropertyChanged(nameof(HasMissingLicenses));
  }

  public void OnSelectedSolutionChanged(IConfigurationSolutionUiContract selectedSolution, bool isInExpertMode)
  {
    var solutionConfiguration = (ConfigurationSolutionViewModel)selectedSolution;
    _Solution = solutionConfiguration.Solution;
    // Handlers are detached from the old view models and their selection is cleared, because a new
    // solution starts with nothing selected.
    foreach(var license in _AvailableLicenses)
    {
      ((INotifyPropertyChanged)license).PropertyChanged -= OnLicensePropertyChanged;
      license.IsSelected = false;
    }
    OnPropertyChanged(nameof(HasSelectedLicenses));

    CreateAvailableLicensesAndSections(solutionConfiguration, isInExpertMode);

    var templateLicenses = solutionConfiguration.Solution.ConfigurationTemplate.Licenses.Select(ct => ct.License).ToArray();

    // No selection list is passed, so every new license starts unselected.
    UpdateLicenseProperties(templateLicenses);

    _Logger.LogInformation("Found {licenseCount} licenses of software {name}, {majorVersion}", _AvailableLicenses.Count, _Solution.Software.Name, _Solution.Software.MajorVersion);
    OnPropertyChanged("CollectionView");
    OnPropertyChanged(nameof(AvailableLicenses));
    OnPropertyChanged(nameof(AvailableSections));
    OnPropertyChanged(nameof(HasSelectedLicenses));
    OnPropertyChanged(nameof(HasMissingLicenses));
  }

  public void OnExpertModeChanged(IConfigurationSolutionUiContract selectedSolution, bool isInExpertMode)
  {
    var solutionConfiguration = (ConfigurationSolutionViewModel)selectedSolution;
    // Only ConditionalExpertMode shows a different license set in expert mode, so other
    // visibilities keep their list unchanged.
    if(solutionConfiguration.Solution.ConfigurationTemplate.LicenseVisibility != SolutionConfigurationTemplateLicenseVisibility.ConditionalExpertMode)
    {
      _Logger.LogWarning("Unexpected expert mode change for section visibility {licenseVisibility}", solutionConfiguration.Solution.ConfigurationTemplate.LicenseVisibility);
      return;
    }

    var selectedLicenseViewModels = _AvailableLicenses.Where(vm => vm.IsSelected).ToList();

    var licensesList = GetConditionalExpertLicenseList(isInExpertMode);

    // Only the list is rebuilt, not the solution reference, and the selection taken above is
    // reapplied below.
    _AvailableLicenses = [.. licensesList.Select(license => new ConfigurationLicenseUiContractViewModel(license, _SettingsService, solutionConfiguration.Solution.Software, isLicensed: true))];

    CreateLicenseViewModelsForMissingLicense(solutionConfiguration, isInExpertMode);

    var templateLicenses = solutionConfiguration.Solution.ConfigurationTemplate.Licenses.Select(ct => ct.License).ToArray();

    UpdateLicenseProperties(templateLicenses, selectedLicenseViewModels);
    GenerateSections();

    _Logger.LogInformation("Found {licenseCount} licenses of software {name}, {majorVersion}", _AvailableLicenses.Count, _Solution.Software.Name, _Solution.Software.MajorVersion);

    OnPropertyChanged(nameof(AvailableLicenses));
    OnPropertyChanged(nameof(AvailableSections));
  }

  private void CreateAvailableLicensesAndSections(ConfigurationSolutionViewModel configurationSolutionUiContractViewModel, bool isInExpertMode)
  {
    // Each branch builds from _Solution.Software, so _Solution must already refer to the software
    // being shown. Any unlisted visibility value throws after logging.
    switch (configurationSolutionUiContractViewModel.Solution.ConfigurationTemplate.LicenseVisibility)
    {
      case SolutionConfigurationTemplateLicenseVisibility.ConfiguredLicenses:
        _AvailableLicenses = [.. _Solution.Software.AvailableLicenses.Select(license => new ConfigurationLicenseUiContractViewModel(license, _SettingsService, _Solution.Software, isLicensed: true))];
        break;

      case SolutionConfigurationTemplateLicenseVisibility.ConditionalExpertMode:
        var licensesList = GetConditionalExpertLicenseList(isInExpertMode);
        
        _AvailableLicenses = [.. licensesList.Select(license => new ConfigurationLicenseUiContractViewModel(license, _SettingsService, _Solution.Software, isLicensed: true))];
        break;

      case SolutionConfigurationTemplateLicenseVisibility.ConfiguredAndInstalled:
        // Keeps only licenses whose name also appears in the configuration template. The match is
        // exact and case-sensitive.
        _AvailableLicenses = [.. _Solution.Software.AvailableLicenses.Where(license => _Solution.ConfigurationTemplate.Licenses.Any(templateLicense => templateLicense.License.Name == license.Name)).Select(license => new ConfigurationLicenseUiContractViewModel(license, _SettingsService, _Solution.Software, isLicensed: true))];
        break;

      default:
        _Logger.LogError("The section visibility {licenseVisibility} is not supported yet", configurationSolutionUiContractViewModel.Solution.ConfigurationTemplate.LicenseVisibility);
        throw new NotSupportedException($"License visibility {configurationSolutionUiContractViewModel.Solution.ConfigurationTemplate.LicenseVisibility} is not supported yet.");
    }

    CreateLicenseViewModelsForMissingLicense(configurationSolutionUiContractViewModel, isInExpertMode);

    GenerateSections();
  }

  private void CreateLicenseViewModelsForMissingLicense(ConfigurationSolutionViewModel solutionUiContractConfiguration, bool isInExpertMode)
  {
    // A saved license that is not already listed is added only in expert mode or when the template
    // names it. It gets isLicensed false and is looked up in AllLicenses rather than
    // AvailableLicenses. Names unknown to the software are skipped.
    foreach(var savedLicense in _ConfigurationLicenses)
    {
      if (_AvailableLicenses.Any(l => l.Name.Equals(savedLicense, StringComparison.InvariantCultureIgnoreCase)))
      {
        continue;
      }

      if (isInExpertMode
        || solutionUiContractConfiguration.Solution.ConfigurationTemplate.Licenses.Any(templateLicense => templateLicense.License.Name.Equals(savedLicense, StringComparison.InvariantCultureIgnoreCase)))
      {
        var missingLicense = _Solution.Software.AllLicenses.FirstOrDefault(l => l.Name.Equals(savedLicense, StringComparison.InvariantCultureIgnoreCase));
        if (missingLicense is not null)
        {
          _AvailableLicenses.Add(new ConfigurationLicenseUiContractViewModel(missingLicense, _SettingsService, _Solution.Software, isLicensed: false));
        }
      }
    }
  }

  private void GenerateSections()
  {
    var currentSelection = SelectedSection;
    var licenses = _AvailableLicenses.GroupBy(license => license.LicenseSection).ToList();

    var sections = _Solution.Software.LicenseSections.ToList();

    // Sections are ordered by their position in the software's LicenseSections. For [A, B, C] with
    // groups C and A, the order becomes A (index 0) then C (index 2). A section missing from that
    // list gets IndexOf -1 and sorts first.
    _AvailableSections = licenses.Select(group => new ConfigurationSectionUiContractViewModel(group.Key, group.ToList(), _SettingsService))
        .OrderBy(item => sections.IndexOf(item.Section)).ToList();

    if (currentSelection is not null)
    {
      // If the previously selected section no longer exists, the first section is selected. If
      // there are no sections, the result is null.
      SelectedSection = _AvailableSections.FirstOrDefault(section => section.Name.Equals(currentSelection.Name, StringComparison.InvariantCulture)) ?? _AvailableSections.FirstOrDefault();
      return;
    }

    SelectedSection = AvailableSections.FirstOrDefault();
  }

  /// <summary>
  /// With selectedLicenses null, every license is deselected. IsSelected is set before the handler
  /// is attached, so setting it here raises none of this class's aggregate notifications; callers
  /// raise those afterwards.
  /// </summary>
  private void UpdateLicenseProperties(IReadOnlyList<ISoftwareLicense> templateLicenses, IReadOnlyList<ConfigurationLicenseUiContractViewModel> selectedLicenses = null)
  {
    foreach(var configurationLicense in _AvailableLicenses)
    {
      configurationLicense.IsSelected = selectedLicenses is not null && selectedLicenses.Any(vm => string.Equals(vm.Name, configurationLicense.Name, StringComparison.OrdinalIgnoreCase));
      // The license is marked as an expert license when no template license has its exact name.
      // With an empty template, every license is an expert license.
      configurationLicense.IsExpertLicense = templateLicenses is not null && templateLicenses.All(lic => lic.Name != configurationLicense.Name);
      ((INotifyPropertyChanged)configurationLicense).PropertyChanged += OnLicensePropertyChanged;
    }
  }

  private IEnumerable<ISoftwareLicense> GetConditionalExpertLicenseList(bool isInExpertMode)
  {
    if (!isInExpertMode)
    {
      // Outside expert mode, only template-named licenses are returned. ToList materialises the
      // filter once, before the caller projects it into view models.
      return _Solution.Software.AvailableLicenses
        .Where(license => _Solution.ConfigurationTemplate.Licenses.Any(templateLicense => templateLicense.License.Name == license.Name)).ToList();
    }

    return _Solution.Software.AvailableLicenses;
  }

  /// <summary>
  /// Selection changes in any license affect both aggregate flags, so both are re-announced.
  /// </summary>
  private void OnLicensePropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    if(e.PropertyName == nameof(IConfigurationLicenseUiContract.IsSelected))
    {
      OnPropertyChanged(nameof(HasSelectedLicenses));
      OnPropertyChanged(nameof(HasMissingLicenses));
    }
  }

  public IConfigurationSectionUiContract SelectedSection
  {
    get => _SelectedSection;
    // The cast accepts null but throws for any other implementation of the section contract.
    set => SetProperty(ref _SelectedSection, (ConfigurationSectionUiContractViewModel)value);
  }
}
