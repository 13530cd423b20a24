using System.Collections.Generic;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Defines abstraction for weak event listeners registering and unregistering for property changed events. This interface is just to hide the implementation class, and used internally only.
    /// </summary>
    public interface IUIWeakPropertyEventListeners
    {
        event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Registers each target for every given property name.
        /// </summary>
        bool Register(IEnumerable<INotifyPropertyChanged> targets, params string[] propertyNames);

        bool Unregister(IEnumerable<INotifyPropertyChanged> targets, params string[] propertyNames);

        /// <summary>
        /// Drops every registration at once.
        /// </summary>
        bool UnregisterAll();
    } // interface IUIWeakPropertyEventListeners

} // namespace Zenlelio.WELVIREL.UI
