namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ContentConfigurationLicenseCategoryViewModel).
    /// </summary>
    public interface IContentConfigurationLicenseCategoryUiContract
    {
        string Name { get; }

        IReadOnlyList<string> Licenses { get; }

        bool HasLicenses { get; }
    }
}
