namespace Zenlelio.WELVIREL.UI
{
    /// <summary>Defines provider for weak event listener collection or properties changed interface.</summary>
    public interface IUIWeakEventListenerService
    {

        /// <summary>
        /// Each call creates a new listener.
        /// </summary>
        IUIWeakEnumerableEventListener CreateWeakEnumerableEventListener();

        IUIWeakPropertyEventListener CreateWeakPropertyEventListener();

        IUIWeakPropertyEventListeners CreateWeakPropertyEventListeners();

    } // interface IUIWeakEventListenerService

} // namespace Zenlelio.WELVIREL.UI
