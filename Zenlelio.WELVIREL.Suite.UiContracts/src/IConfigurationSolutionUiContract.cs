using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ConfigurationSolutionViewModel).
    /// </summary>
    public interface IConfigurationSolutionUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string DisplayName { get; }

        IConfigurationPresetUiContract SelectedPreset { get; set; }

        IEnumerable<IConfigurationPresetUiContract> Presets { get; }

        ISolution Solution { get; }
    }
}
