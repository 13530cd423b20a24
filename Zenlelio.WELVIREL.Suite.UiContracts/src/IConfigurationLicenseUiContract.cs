using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ConfigurationLicenseUiContractViewModel).
    /// </summary>
    public interface IConfigurationLicenseUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string DisplayName { get; }

        string Name { get; }

        bool IsSelected { get; set; }

        /// <summary>
        /// IsSelected and IsExpertLicense are both settable, while the other members are get-only.
        /// </summary>
        bool IsExpertLicense { get; set; }

        bool IsLicensed { get; }

        string GroupDisplayName { get; }

        /// <summary>
        /// Integer ordering key for groups, paired with GroupDisplayName.
        /// </summary>
        int GroupOrder { get; }

        string LicenseSectionName { get; }

        ILicenseSection LicenseSection { get; }

        ISoftwareLicense License { get; }
    }
}
