/*
 * Wraps a configuration template preset for display in a preset picker, exposing its localized
 * display name and its name. The shared Individual instance carries no preset and no settings
 * service and stands for a custom choice. Its display name falls back to a localized resource
 * string, which uses the settings culture when a service is present.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    internal class ConfigurationPresetUiContractViewModel: ValidationViewModel, IConfigurationPresetUiContract
    {
        public ConfigurationPresetUiContractViewModel(ISolutionConfigurationTemplatePreset licensePresets, ISettingsServiceContract settingsService)
        {
            _SettingsService = settingsService;
            LicensePreset = licensePresets;
        }

        [SuppressMessage("CodeQuality", "IDE0079:Entfernen Sie den unnötigen Unterdrückungsoperator.", Justification = "Do not have always _SettingsService.")]
        public string DisplayName => LicensePreset != null
            ? LicensePreset.DisplayName[_SettingsService.Culture]
            : _SettingsService == null
                ? ResourcesLocalization.Localize(LocalizationKey.String336)
                : ResourcesLocalization.Localize(LocalizationKey.String336, _SettingsService.CultureInfo);
        public string Name => LicensePreset?.Name;
        public ISolutionConfigurationTemplatePreset LicensePreset { get; }
        private readonly ISettingsServiceContract _SettingsService;
        /// <summary>
        /// Built with both arguments null, so DisplayName takes the resource-string branch without
        /// a culture, and Name is null.
        /// </summary>
        public static readonly IConfigurationPresetUiContract Individual = new ConfigurationPresetUiContractViewModel(null, null);
    }
}
