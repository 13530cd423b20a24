using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// A view model that can be shown or left out while it is not available.
    /// </summary>
    public interface IUiContract : INotifyPropertyChanged
    {
        bool IsAvailable { get; }
    }
}
