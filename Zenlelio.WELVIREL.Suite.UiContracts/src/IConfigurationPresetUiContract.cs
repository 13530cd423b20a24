using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ConfigurationPresetUiContractViewModel).
    /// </summary>
    public interface IConfigurationPresetUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string DisplayName { get; }

        string Name { get; }

        ISolutionConfigurationTemplatePreset LicensePreset { get; }
    }
}
