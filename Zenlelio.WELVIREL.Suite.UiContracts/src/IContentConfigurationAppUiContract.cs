namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ContentConfigurationAppViewModel).
    /// </summary>
    public interface IContentConfigurationAppUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string DisplayName { get; }

        string Version { get; }

        string Author { get; }

        string Description { get; }
    }
}
