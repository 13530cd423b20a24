/*
 * Declares one maintenance check result for its view: its name, status, fix option and message,
 * plus a primary action command with flags for a running action and for initialization.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (MaintenanceStatusItemViewModel).
    /// </summary>
    public interface IMaintenanceStatusItemUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        string ResultName { get; }

        MaintenanceStatus Status { get; }

        MaintenanceFixOption FixOption { get; }

        string Message { get; }

        ICommand PrimaryActionCommand { get; }

        bool IsInitialized { get; }

        bool IsPrimaryActionRunning { get; }
    }
}
