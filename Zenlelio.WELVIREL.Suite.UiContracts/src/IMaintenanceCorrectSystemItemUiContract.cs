using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (MaintenanceCorrectSystemItemViewModel).
    /// </summary>
    public interface IMaintenanceCorrectSystemItemUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        ILocalizationData Name { get; }

        string FixOption { get; }

        ICommand CorrectSystemCommand { get; }

        bool IsRunning { get; }

        bool IsInitialized { get; }
    }
}
