using System.Collections.Specialized;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Defines abstraction for weak event listener registering and unregistering for collection or list or binding list changed events. This interface is just to hide the implementation class, and used internally only.
    /// </summary>
    public interface IUIWeakEnumerableEventListener
    {
        // Either CollectionChanged can be subscribed
        event NotifyCollectionChangedEventHandler CollectionChanged;

        // Or BindingListChanged can be subscribed (BindingListChanged does not work for observable collections...)
        event ListChangedEventHandler BindingListChanged;

        /// <summary>
        /// Third option, for data column collections.
        /// </summary>
        event CollectionChangeEventHandler DataColumnCollectionChanged;

        /// <summary>
        /// Returns false when the target cannot be registered.
        /// </summary>
        bool Register(System.Collections.IEnumerable target);

        /// <summary>
        /// Returns false when nothing was registered.
        /// </summary>
        bool Unregister();
    } // interface IUIWeakEnumerableEventListener

} // namespace Zenlelio.WELVIREL.UI
