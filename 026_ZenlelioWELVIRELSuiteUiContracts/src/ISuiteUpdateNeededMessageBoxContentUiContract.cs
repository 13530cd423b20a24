using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (SuiteUpdateNeededMessageBoxContentViewModel).
    /// </summary>
    public interface ISuiteUpdateNeededMessageBoxContentUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        ILocalizationData Description { get; }

        string Url { get; }

        ICommand OpenUrlCommand { get; }
    }
}
