using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (SuiteUpdateNeededMessageBoxContentViewModel).
    /// The view model is a message box's content, so the suite dialog service gives it a template.
    /// </summary>
    public interface ISuiteUpdateNeededMessageBoxContentUiContract : ISuiteDialogServiceDependency, System.ComponentModel.INotifyPropertyChanged
    {
        ILocalizationData Description { get; }

        string Url { get; }

        ICommand OpenUrlCommand { get; }
    }
}
