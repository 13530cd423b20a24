using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (NotificationActionViewModel).
    /// </summary>
    public interface INotificationActionUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsExternalAction { get; }

        ILocalizationData Instruction { get; }

        System.Windows.Input.ICommand Command { get; }
    }
}
