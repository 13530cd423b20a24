using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.UiContracts.Services
{
    /// <summary>
    /// Holds the content (solution) that is selected in the applications step.
    /// </summary>
    public interface IContentSelectionService : INotifyPropertyChanged
    {
        ISolutionUiContract SelectedContent { get; set; }
    }
}
