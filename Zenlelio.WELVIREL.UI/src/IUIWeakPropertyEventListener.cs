using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Defines abstraction for weak event listener registering and unregistering for property changed events. This interface is just to hide the implementation class, and used internally only.
    /// </summary>
    public interface IUIWeakPropertyEventListener
    {
        event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Registers for one property name on the target.
        /// </summary>
        bool Register(INotifyPropertyChanged target, string propertyName);

        bool Unregister();
    } // interface IUIWeakPropertyEventListener

} // namespace Zenlelio.WELVIREL.UI
