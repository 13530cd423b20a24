namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ContentConfigurationLicenseSectionViewModel).
    /// </summary>
    public interface IContentConfigurationLicenseSectionUiContract
    {
        string Name { get; }

        IEnumerable<IContentConfigurationLicenseCategoryUiContract> LicenseCategories { get; }
    }
}
