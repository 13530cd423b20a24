using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ConfigurationSectionUiContractViewModel).
    /// </summary>
    public interface IConfigurationSectionUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string DisplayName { get; }

        string Name { get; }

        bool IsSelected { get; set; }

        bool HasSelectedLicenses { get; }

        bool HasMissingLicenses { get; }

        ILicenseSection Section { get; }
    }
}
