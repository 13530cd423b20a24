using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model.
    /// </summary>
    public interface IStartButtonUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        ICommand StartCommand { get; }

        Enum StartIcon { get; }

        ILocalizationData StartTitle { get; }

        bool IsStarting { get; }
    }
}
