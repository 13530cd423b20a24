/*
 * Lets listeners subscribe to a DataColumnCollection's CollectionChanged event through WPF's
 * weak-event machinery, so the collection does not keep its listeners alive. The static
 * AddListener and RemoveListener go through a lazily created CurrentManager. The base class hooks
 * the event on a source's first listener and unhooks it after the last, and DeliverEvent forwards
 * each raised event to the listeners.
 */
using System;
using System.Data;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
  internal class DataColumnCollectionChangedEventManager : WeakEventManager
  {
    private DataColumnCollectionChangedEventManager()
    {
    }

    public static void AddListener( DataColumnCollection source, IWeakEventListener listener )
    {
      CurrentManager.ProtectedAddListener( source, listener );
    }

    public static void RemoveListener( DataColumnCollection source, IWeakEventListener listener )
    {
      CurrentManager.ProtectedRemoveListener( source, listener );
    }

    /// <summary>
    /// The cast relies on the base class passing back the same DataColumnCollection that was given
    /// to AddListener.
    /// </summary>
    protected override void StartListening( Object source )
    {
      ( (DataColumnCollection)source ).CollectionChanged += DeliverEvent;
    }

    protected override void StopListening( Object source )
    {
      ( (DataColumnCollection)source ).CollectionChanged -= DeliverEvent;
    }

    public static DataColumnCollectionChangedEventManager CurrentManager
    {
      get
      {
        var managerType = typeof( DataColumnCollectionChangedEventManager );
        var manager = GetCurrentManager( managerType ) as DataColumnCollectionChangedEventManager;

        if ( manager == null )
        {
          manager = new DataColumnCollectionChangedEventManager();
          SetCurrentManager( managerType, manager );
        }

        return manager;
      }
    }
  }
}
