using System.Windows.Input;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (OnboardingViewModel).
    /// </summary>
    public interface IOnboardingUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        bool OnboardingDoNotShow { get; set; }

        int SelectedPageIndex { get; set; }

        ICommand<int> NextCommand { get; }

        ICommand<int> BackCommand { get; }

        ICommand CloseCommand { get; }

        bool IsInitialized { get; }
    }
}
