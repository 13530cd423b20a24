namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ConfigurationAppViewModel).
    /// </summary>
    public interface IConfigurationAppUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string DisplayName { get; }

        bool IsSelected { get; set; }

        string Version { get; }

        string Author { get; }

        string Description { get; }

        string Id { get; }
    }
}
