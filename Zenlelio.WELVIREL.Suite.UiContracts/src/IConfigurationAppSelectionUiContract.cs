namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ConfigurationAppSelectionViewModel).
    /// </summary>
    public interface IConfigurationAppSelectionUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        IReadOnlyCollection<IConfigurationAppUiContract> AvailableApps { get; }

        bool IsInitialized { get; }

        bool HasSelectedApps { get; }

        Task RefreshAsync();
    }
}
