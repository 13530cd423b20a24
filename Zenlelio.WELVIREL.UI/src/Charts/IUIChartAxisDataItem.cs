/*
 * Defines one labelled axis entry with a float position and a primary flag, and inherits hide,
 * content and change-notification members.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Charts
{

    public interface IUIChartAxisDataItem : IUIHideableItem, IUIContentItem, INotifyPropertyChanged
    {
        float Value { get; }
        bool IsPrimary { get; }
    } // interface IUIChartAxisDataItem 

}// namespace Zenlelio.WELVIREL.UI.Charts
