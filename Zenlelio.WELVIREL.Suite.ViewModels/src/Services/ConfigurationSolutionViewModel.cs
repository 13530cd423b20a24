/*
 * Presents one solution for configuration: its one-line display name in the settings culture, a
 * selectable preset, and a preset list built once by the constructor. The list starts with the
 * shared Individual entry followed by one wrapper per qualifying preset, and stays null when none
 * qualify. Presets and SelectedPreset change through SetProperty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    internal class ConfigurationSolutionViewModel : ValidationViewModel, IConfigurationSolutionUiContract
    {
        public ConfigurationSolutionViewModel(ISolution solution, ISettingsServiceContract settingsService)
        {
            _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            Solution = solution ?? throw new ArgumentNullException(nameof(solution));
            // Must follow both assignments, since filtering reads Solution and each wrapper
            // receives _SettingsService.
            InitPresets();
        }
        private void InitPresets()
        {
            // Keeps available licenses whose name matches a template license's Item1 name,
            // compared culture-invariantly; the result is empty when there is no template.
            IEnumerable<ISoftwareLicense> licenses = Solution.Software.AvailableLicenses.Where(license => Solution.ConfigurationTemplate != null && Solution.ConfigurationTemplate.Licenses.Any(templateLicense => templateLicense.Item1.Name.Equals(license.Name, StringComparison.InvariantCulture))).ToList();
            // A preset needs at least one license, and all of them must be in that list: one
            // naming A and B is dropped if only A qualifies.
            List<ISolutionConfigurationTemplatePreset> presets = Solution.ConfigurationTemplate?.Presets?.Where(preset => preset.Licenses.Any() && preset.Licenses.All(presetLicense => licenses.Any(l => l.Name.Equals(presetLicense.Name, StringComparison.InvariantCulture))))?.ToList();
            // Covers a null template, a null preset list and the case where no preset qualifies.
            if ((presets is not { Count: > 0 }))
            {
                return;
            }
            var collection = new List<IConfigurationPresetUiContract>() { ConfigurationPresetUiContractViewModel.Individual };
            collection.AddRange(presets.Select((preset) => new ConfigurationPresetUiContractViewModel(preset, _SettingsService)));
            Presets = collection;
        }
        [SuppressMessage("CodeQuality", "IDE0079:Entfernen Sie den unnötigen Unterdrückungsoperator.", Justification = "Do not have always _SettingsService.")]
        public string DisplayName => Solution.OneLineDisplayName[_SettingsService.Culture];

        public IConfigurationPresetUiContract SelectedPreset
        {
            get => _SelectedPreset;
            set => SetProperty(ref _SelectedPreset, value);
        }
        public IEnumerable<IConfigurationPresetUiContract> Presets
        {
            get => _Presets;
            private set => SetProperty(ref _Presets, value);
        }
        public ISolution Solution { get; }
        private readonly ISettingsServiceContract _SettingsService;
        private IConfigurationPresetUiContract _SelectedPreset;
        private IEnumerable<IConfigurationPresetUiContract> _Presets;
    }
}
