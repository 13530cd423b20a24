namespace Zenlelio.WELVIREL.UI.Windows
  {
  /// <summary>
  /// The <see cref="IUIWeakEventListenerService"/> implementaion that creates WPF-specific weak listeners.
  /// </summary>
  public class UIWeakEventListenerService: IUIWeakEventListenerServiceExt, IUIWeakEventListenerService
    {
    /// <summary>
    /// Create weak NotifyCollectionChanged events listener. 
    /// <remarks>This instance will be managed by WPF-specific <see cref="WeakCollectionChangedListener"/>.</remarks>
    /// </summary>
    public IUIWeakEnumerableEventListener CreateWeakEnumerableEventListener ()
      {
      // Both public creators forward through the explicit Ext implementation, so the plain and Ext
      // interfaces always hand out the same concrete WPF listener types. Changing an Ext method
      // changes what both interfaces return.
      return ( this as IUIWeakEventListenerServiceExt ).CreateWeakEnumerableEventListener ();
      }
    /// <summary>
    /// Create weak PropertyChanged events listener. 
    /// <remarks>This instance will be managed by WPF-specific <see cref="WeakPropertyChangedListener"/>.</remarks>
    /// </summary>
    public IUIWeakPropertyEventListener CreateWeakPropertyEventListener ()
      {
      return ( this as IUIWeakEventListenerServiceExt ).CreateWeakPropertyEventListener ();
      }
    /// <summary>
    /// Creates <see cref="IUIWeakPropertyEventListeners"/> implementation used to observe collection items changed events.
    /// <remarks>This instance will be managed by WPF-specific <see cref="WeakPropertyChangedListeners"/>.</remarks>
    /// </summary>
    public IUIWeakPropertyEventListeners CreateWeakPropertyEventListeners ()
      {
      return ( this as IUIWeakEventListenerServiceExt ).CreateWeakPropertyEventListeners ();
      }

    IUIWeakEnumerableEventListenerExt IUIWeakEventListenerServiceExt.CreateWeakEnumerableEventListener ()
      {
      return new WeakCollectionChangedListener ();
      }
    IUIWeakPropertyEventListenerExt IUIWeakEventListenerServiceExt.CreateWeakPropertyEventListener ()
      {
      return new WeakPropertyChangedListener ();
      }
    IUIWeakPropertyEventListenersExt IUIWeakEventListenerServiceExt.CreateWeakPropertyEventListeners ()
      {
      // This service is handed to the listeners collection, so the collection is tied to the same
      // factory that created it.
      return new WeakPropertyChangedListeners ( this );
      }
    IUIWeakCollectionAndPropertiesEventsHandler<TTarget> IUIWeakEventListenerServiceExt.CreateWeakCollectionAndPropertiesEventsHandler<TTarget, TItem> ( WeakCollectionAndPropertiesEventsHandlerTargetChangedAction<TTarget> targetChangedAction, WeakCollectionAndPropertiesEventsHandlerCollectionChangedAction<TTarget> collectionChangedAction, WeakCollectionAndPropertiesEventsHandlerPropertyChangedAction<TTarget, TItem> propertyChangedAction, WeakCollectionAndPropertiesEventsHandlerObserveDataProvider<TTarget, TItem> observeDataProvider )
      {
      // A new handler is built on every call, and the four delegates are passed to it unchanged.
      return new WeakCollectionAndPropertiesEventsHandler<TTarget, TItem> ( targetChangedAction, collectionChangedAction, propertyChangedAction, observeDataProvider );
      }
    }
  }
