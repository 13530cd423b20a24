namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model.
    /// </summary>
    public interface IInstallButtonUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsMajorVersionInstalled { get; }

        bool IsUpdateAvailable { get; }

        System.Windows.Input.ICommand InstallCommand { get; }
    }
}
