using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Content shown in the main area of the main window.
    /// </summary>
    public interface IMainAreaItem : INotifyPropertyChanged
    {
        bool IsMainAreaVerticallyScrollable { get; }
    }
}
