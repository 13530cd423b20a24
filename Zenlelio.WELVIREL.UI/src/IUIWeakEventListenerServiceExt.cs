namespace Zenlelio.WELVIREL.UI
{
    /// <inheritdoc 
    /// cref="Zenlelio.WELVIREL.UI.IUIWeakEventListenerService"/> 
    public interface IUIWeakEventListenerServiceExt : IUIWeakEventListenerService
    {

        /// <inheritdoc 
        /// cref="CreateWeakEnumerableEventListener()"/>
        new IUIWeakEnumerableEventListenerExt CreateWeakEnumerableEventListener();

        /// <inheritdoc 
        /// cref="CreateWeakPropertyEventListener()"/>
        new IUIWeakPropertyEventListenerExt CreateWeakPropertyEventListener();

        /// <inheritdoc 
        /// cref="CreateWeakPropertyEventListeners()"/>
        new IUIWeakPropertyEventListenersExt CreateWeakPropertyEventListeners();

        /// <summary>Creates forwarding of enumerable source collection and event source properties events, that can be reconfigured to a new source at any time without registering and unregistering from old source manually - <paramref name="observeDataProvider"/> parameter specifies source in creation callback and reconfiguration via <see cref="IUIWeakCollectionAndPropertiesEventsHandler{TTarget}.Target"/>.</summary>
        IUIWeakCollectionAndPropertiesEventsHandler<TTarget> CreateWeakCollectionAndPropertiesEventsHandler<TTarget, TItem>(WeakCollectionAndPropertiesEventsHandlerTargetChangedAction<TTarget> targetChangedAction = null, WeakCollectionAndPropertiesEventsHandlerCollectionChangedAction<TTarget> collectionChangedAction = null, WeakCollectionAndPropertiesEventsHandlerPropertyChangedAction<TTarget, TItem> propertyChangedAction = null, WeakCollectionAndPropertiesEventsHandlerObserveDataProvider<TTarget, TItem> observeDataProvider = null)
            where TTarget : class;

    } // interface IUIWeakEventListenerServiceExt

} // namespace Zenlelio.WELVIREL.UI
