/*
 * Watches one weakly held target collection and reports three kinds of change to caller-supplied
 * callbacks: target replacement, collection changes and property changes on the items. Setting
 * Target unhooks the listeners from the previous target and hooks them to the new one, checking
 * INotifyCollectionChanged, IBindingList and DataColumnCollection in that order. Each collection
 * change rebuilds the item property subscriptions, so items added later are observed too. The
 * listeners come from UIWeakEventListenerService, and only those needed by the supplied actions
 * are created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
  internal class WeakCollectionAndPropertiesEventsHandler<TTarget, TItem> : IUIWeakCollectionAndPropertiesEventsHandler<TTarget>, IDisposable
    where TTarget : class
  {
    public WeakCollectionAndPropertiesEventsHandler( WeakCollectionAndPropertiesEventsHandlerTargetChangedAction<TTarget> targetChangedAction,
                                                     WeakCollectionAndPropertiesEventsHandlerCollectionChangedAction<TTarget> collectionChangedAction,
                                                     WeakCollectionAndPropertiesEventsHandlerPropertyChangedAction<TTarget, TItem> propertyChangedAction,
                                                     WeakCollectionAndPropertiesEventsHandlerObserveDataProvider<TTarget, TItem> observeDataProvider )
    {
      // At least one of the three actions is required. The data provider is optional and only
      // shapes which objects and property names are watched.
      if ( ( targetChangedAction == null ) && ( collectionChangedAction == null ) && ( propertyChangedAction == null ) )
      {
        throw new ArgumentException( "Redundant events handler, no actions are defined." );
      }

      _TargetChangedAction = targetChangedAction;
      _CollectionChangedAction = collectionChangedAction;
      _PropertyChangedAction = propertyChangedAction;
      _ObserveDataProvider = observeDataProvider;

      IUIWeakEventListenerServiceExt service = new UIWeakEventListenerService();

      // Property watching also needs the collection listener, because item subscriptions are
      // refreshed on each collection change.
      _CollectionListener = ( ( collectionChangedAction != null ) || ( propertyChangedAction != null ) )
        ? service.CreateWeakEnumerableEventListener()
        : null;
      _PropertiesListener = ( propertyChangedAction != null )
        ? service.CreateWeakPropertyEventListeners()
        : null;
    }

    public void Dispose()
    {
      // The actions are cleared before Target is reset, so detaching the target unregisters the
      // listeners without calling the target-changed action. If the target has already been
      // collected, the setter sees no change and no unregistration runs.
      _TargetChangedAction = null;
      _CollectionChangedAction = null;
      _PropertyChangedAction = null;
      _ObserveDataProvider = null;

      Target = null;

      // The listeners are dropped only after the Target reset has used them to unregister.
      _CollectionListener = null;
      _PropertiesListener = null;
    }

    private void OnTargetChanged( TTarget oldValue, TTarget newValue )
    {
      // The old target may already have been collected, so its registrations are released even
      // when oldValue is null.
      {
        if ( _PropertiesListener != null )
        {
          _PropertiesListener.PropertyChanged -= OnPropertyChanged;
          _PropertiesListener.UnregisterAll();
        }

        if ( _CollectionListener != null )
        {
          // The handler is detached using the same interface order that was used to attach it, so
          // the matching event is always the one removed. Without an old value, every handler is
          // detached.
          if ( oldValue == null )
          {
            _CollectionListener.CollectionChanged -= OnCollectionChanged;
            _CollectionListener.BindingListChanged -= OnListChanged;
            _CollectionListener.DataColumnCollectionChanged -= OnDataColumnCollectionChanged;
          }
          else if ( oldValue is INotifyCollectionChanged )
          {
            _CollectionListener.CollectionChanged -= OnCollectionChanged;
          }
          else if ( oldValue is IBindingList )
          {
            _CollectionListener.BindingListChanged -= OnListChanged;
          }
          else if ( oldValue is DataColumnCollection )
          {
            _CollectionListener.DataColumnCollectionChanged -= OnDataColumnCollectionChanged;
          }

          _CollectionListener.Unregister();
        }
      }

      if ( newValue != null )
      {
        // Passing false skips unregistering, because the block above has already cleared the
        // property subscriptions.
        RegisterPropertiesListener( newValue, false );

        if ( _CollectionListener != null )
        {
          if ( newValue is INotifyCollectionChanged )
          {
            _CollectionListener.Register( newValue as INotifyCollectionChanged );
            _CollectionListener.CollectionChanged += OnCollectionChanged;
          }
          else if ( newValue is IBindingList )
          {
            _CollectionListener.Register( newValue as IBindingList );
            _CollectionListener.BindingListChanged += OnListChanged;
          }
          else if ( newValue is DataColumnCollection )
          {
            _CollectionListener.Register( newValue as DataColumnCollection );
            _CollectionListener.DataColumnCollectionChanged += OnDataColumnCollectionChanged;
          }
        }
      }

      // The target-changed action runs last, after the new target's subscriptions are in place.
      _TargetChangedAction?.Invoke( oldValue, newValue );
    }

    private void OnCollectionChanged( object sender, NotifyCollectionChangedEventArgs args )
    {
      // A sender that is not a TTarget reaches the collection action as null.
      OnCollectionChangedInt( sender as TTarget, args );
    }

    private void OnListChanged( object sender, ListChangedEventArgs args )
    {
      OnCollectionChangedInt( sender as TTarget, args );
    }

    private void OnDataColumnCollectionChanged( object sender, CollectionChangeEventArgs args )
    {
      OnCollectionChangedInt( sender as TTarget, args );
    }

    private void OnCollectionChangedInt( TTarget target, object args )
    {
      // Re-registering on every change drops the subscriptions of removed items and adds
      // subscriptions for new ones.
      RegisterPropertiesListener( target, true );

      _CollectionChangedAction?.Invoke( target, args );
    }

    private void RegisterPropertiesListener( TTarget target, bool isUnregisterFirst )
    {
      if ( _PropertiesListener != null )
      {
        if ( isUnregisterFirst )
        {
          _PropertiesListener.PropertyChanged -= OnPropertyChanged;
          _PropertiesListener.UnregisterAll();
        }

        INotifyPropertyChanged[] propertiesProviders = null;
        string[] propertiesNames;

        // Without a data provider, every item of the target that implements INotifyPropertyChanged
        // is watched under a single empty property name.
        if ( _ObserveDataProvider == null )
        {
          propertiesProviders = ( target as IEnumerable )?
            .OfType<INotifyPropertyChanged>()
            .ToArray();
          propertiesNames = new[] { string.Empty };
        }
        else
        {
          // The provider may supply its own item source and names. When its source is null, the
          // target's own items are used.
          _ObserveDataProvider( target, out var dataProvider, out var names );

          propertiesProviders = ( dataProvider?.OfType<INotifyPropertyChanged>() ??
                                ( target as IEnumerable )?.OfType<INotifyPropertyChanged>() )?
            .ToArray();
          propertiesNames = names?.ToArray();

          if ( ( propertiesProviders == null ) || ( propertiesProviders.Length == 0 ) )
          {
            propertiesNames = new[] { string.Empty };
          }
        }

        // Registration needs at least one item and one name; otherwise the properties listener
        // stays empty and the handler is not attached.
        if ( ( propertiesProviders != null ) && ( propertiesProviders.Length > 0 ) &&
             ( propertiesNames != null ) && ( propertiesNames.Length > 0 ) )
        {
          _PropertiesListener.Register( propertiesProviders, propertiesNames );
          _PropertiesListener.PropertyChanged += OnPropertyChanged;
        }
      }
    }

    private void OnPropertyChanged( object sender, PropertyChangedEventArgs args )
    {
      // The sender is cast to TItem, which throws if an item of another type raises the event. The
      // callback gets fresh event args that carry only the property name, and Target may already
      // be null if it was collected.
      _PropertyChangedAction?.Invoke( Target, (TItem)sender, new PropertyChangedEventArgs( args.PropertyName ) );
    }

    public TTarget Target
    {
      // Returns null once the target has been collected, and also when none is set.
      get => _TargetReference != null && _TargetReference.TryGetTarget( out var reference ) ? reference : null;
      set
      {
        var oldValue = Target;

        // References are compared, so assigning the current instance again does nothing. The weak
        // reference is replaced before OnTargetChanged runs, so the callbacks already see the new
        // Target.
        if ( oldValue != value )
        {
          _TargetReference = (value != null) ? new WeakReference<TTarget>( value ) : null;
          OnTargetChanged( oldValue, value );
        }
      }
    }

    private WeakCollectionAndPropertiesEventsHandlerTargetChangedAction<TTarget> _TargetChangedAction;
    private WeakCollectionAndPropertiesEventsHandlerCollectionChangedAction<TTarget> _CollectionChangedAction;
    private WeakCollectionAndPropertiesEventsHandlerPropertyChangedAction<TTarget, TItem> _PropertyChangedAction;
    private WeakCollectionAndPropertiesEventsHandlerObserveDataProvider<TTarget, TItem> _ObserveDataProvider;
    private WeakReference<TTarget> _TargetReference;
    private IUIWeakEnumerableEventListenerExt _CollectionListener;
    private IUIWeakPropertyEventListenersExt _PropertiesListener;
  }
}
