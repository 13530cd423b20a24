namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ConnectedQualitySettingsNewEntryViewModel).
    /// </summary>
    public interface IConnectedQualitySettingsNewEntryUiContract : System.ComponentModel.INotifyPropertyChanged
    {
    }
}
