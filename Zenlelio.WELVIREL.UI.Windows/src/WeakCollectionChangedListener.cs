/*
 * Subscribes to the change event of one collection at a time and re-raises it as
 * CollectionChanged, BindingListChanged or DataColumnCollectionChanged, checking
 * INotifyCollectionChanged, IBindingList and DataColumnCollection in that order. A target whose
 * type, or declaring type, implements ICustomTypeDescriptor is subscribed directly and held
 * strongly. Other targets go through the weak event managers and are held by a WeakReference, so
 * the listener does not keep them alive. Unregister undoes whichever mode Register used.
 */
using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
  internal class WeakCollectionChangedListener : IUIWeakEnumerableEventListenerExt, IUIWeakEnumerableEventListener, IWeakEventListener
  {
    /// <summary>
    /// _Target holds a target subscribed directly, and _TargetReference holds one registered
    /// through the weak event managers.
    /// </summary>
    private object _Target;
    private WeakReference<object> _TargetReference;

    public event NotifyCollectionChangedEventHandler CollectionChanged;
    public event ListChangedEventHandler BindingListChanged;
    public event CollectionChangeEventHandler DataColumnCollectionChanged;

    public bool Register( IEnumerable target )
    {
      return ( this as IUIWeakEnumerableEventListenerExt ).Register( target );
    }

    public bool Unregister()
    {
      // Each branch removes the handler through the same mode and interface order that Register
      // used. The result is true only when a handler was removed, and a collected weak target is
      // just forgotten with a result of false.
      var result = false;

      if ( _Target != null )
      {
        if ( _Target is INotifyCollectionChanged indotifyCollectionChangedTarget )
        {
          indotifyCollectionChangedTarget.CollectionChanged -= OnCollectionChanged;
          result = true;
        }
        else if ( _Target is IBindingList bindingListTarget )
        {
          bindingListTarget.ListChanged -= OnListChanged;
          result = true;
        }
        else if ( _Target is DataColumnCollection dataColumnCollectionTarget )
        {
          dataColumnCollectionTarget.CollectionChanged -= OnDataColumnCollectionChanged;
          result = true;
        }

        _Target = null;
      }
      else if ( _TargetReference != null && _TargetReference.TryGetTarget( out var target ) )
      {
        if ( target is INotifyCollectionChanged target1 )
        {
          CollectionChangedEventManager.RemoveListener( target1, this );
          result = true;
        }
        else if ( target is IBindingList target2 )
        {
          BindingListChangedEventManager.RemoveListener( target2, this );
          result = true;
        }
        else if ( target is DataColumnCollection target3 )
        {
          DataColumnCollectionChangedEventManager.RemoveListener( target3, this );
          result = true;
        }

        _TargetReference = null;
      }
      else if ( _TargetReference != null )
      {
        _TargetReference = null;
      }

      return result;
    }

    bool IUIWeakEnumerableEventListenerExt.Register( object target )
    {
      var result = false;

      // A new target is accepted only when no direct target is held and any weak target has been
      // collected or was never set. A null target is refused.
      if ( _Target == null && ( _TargetReference == null || !_TargetReference.TryGetTarget( out _ ) ) && target != null )
      {
        var targetType = target.GetType();

        // DeclaringType is null for top-level types, and IsAssignableFrom then returns false, so
        // only the type itself counts.
        if ( typeof( ICustomTypeDescriptor ).IsAssignableFrom( targetType ) || typeof( ICustomTypeDescriptor ).IsAssignableFrom( targetType.DeclaringType ) )
        {
          if ( target is INotifyCollectionChanged collectionChanged )
          {
            collectionChanged.CollectionChanged += OnCollectionChanged;
            result = true;
          }
          else if ( target is IBindingList bindingList )
          {
            bindingList.ListChanged += OnListChanged;
            result = true;
          }
          else if ( target is DataColumnCollection dataColumnCollection )
          {
            dataColumnCollection.CollectionChanged += OnDataColumnCollectionChanged;
            result = true;
          }

          // The target is recorded even when it matches none of the three interfaces. Register
          // then returns false, and later Register calls are refused until Unregister.
          _Target = target;
        }
        else
        {
          if ( target is INotifyCollectionChanged target1 )
          {
            CollectionChangedEventManager.AddListener( target1, this );
            result = true;
          }
          else if ( target is IBindingList target2 )
          {
            BindingListChangedEventManager.AddListener( target2, this );
            result = true;
          }
          else if ( target is DataColumnCollection target3 )
          {
            DataColumnCollectionChangedEventManager.AddListener( target3, this );
            result = true;
          }

          _TargetReference = new WeakReference<object>( target );
        }
      }

      return result;
    }

    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      var result = false;

      // The manager type shows which event arrived, and the args are cast to that event's type.
      // Unknown managers get a false result.
      if ( managerType == typeof( CollectionChangedEventManager ) )
      {
        OnCollectionChanged( sender, (NotifyCollectionChangedEventArgs)e );
        result = true;
      }
      else if ( managerType == typeof( BindingListChangedEventManager ) )
      {
        OnListChanged( sender, (ListChangedEventArgs)e );
        result = true;
      }
      else if ( managerType == typeof( DataColumnCollectionChangedEventManager ) )
      {
        OnDataColumnCollectionChanged( sender, (CollectionChangeEventArgs)e );
        result = true;
      }

      return result;
    }

    private void OnCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      CollectionChanged?.Invoke( sender, e );
    }

    private void OnListChanged( object sender, ListChangedEventArgs e )
    {
      BindingListChanged?.Invoke( sender, e );
    }

    private void OnDataColumnCollectionChanged( object sender, CollectionChangeEventArgs e )
    {
      DataColumnCollectionChanged?.Invoke( sender, e );
    }

    /// <summary>
    /// Prefers the directly held target, then a weak one that is still alive, and gives null when
    /// neither exists.
    /// </summary>
    object IUIWeakEnumerableEventListenerExt.Target => _Target ?? ( _TargetReference != null && _TargetReference.TryGetTarget( out var target ) ? target : null );
  }
}
