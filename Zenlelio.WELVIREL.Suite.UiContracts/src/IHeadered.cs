using System.ComponentModel;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// An item with a header, an icon and a tooltip.
    /// </summary>
    public interface IHeadered : IUIHeaderItem, IUIIconItem, INotifyPropertyChanged
    {
    }
}
