namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ContentConfigurationLicenseSectionViewModel).
    /// </summary>
    public interface IContentConfigurationLicenseSectionUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string Name { get; }

        IEnumerable<IContentConfigurationLicenseCategoryUiContract> LicenseCategories { get; }
    }
}
