namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ContentAppRequiredLicenseViewModel).
    /// </summary>
    public interface IContentAppRequiredLicenseUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string Name { get; }

        bool IsAvailable { get; }

        bool IsInitialized { get; }
    }
}
