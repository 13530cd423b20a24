/*
 * Lets listeners subscribe to an IBindingList's ListChanged event through WPF's weak-event
 * machinery, so the list does not keep its listeners alive. AddListener and RemoveListener both go
 * through CurrentManager. The base class calls StartListening when a source gets its first
 * listener and StopListening after its last one is removed, and DeliverEvent passes each event to
 * the listeners' ReceiveWeakEvent.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
  internal class BindingListChangedEventManager : WeakEventManager
  {
    private BindingListChangedEventManager()
    {
    }

    public static void AddListener( IBindingList source, IWeakEventListener listener )
    {
      CurrentManager.ProtectedAddListener( source, listener );
    }

    public static void RemoveListener( IBindingList source, IWeakEventListener listener )
    {
      CurrentManager.ProtectedRemoveListener( source, listener );
    }

    protected override void StartListening( Object source )
    {
      ( (IBindingList)source ).ListChanged += DeliverEvent;
    }

    protected override void StopListening( Object source )
    {
      ( (IBindingList)source ).ListChanged -= DeliverEvent;
    }

    public static BindingListChangedEventManager CurrentManager
    {
      get
      {
        var managerType = typeof( BindingListChangedEventManager );
        var manager = GetCurrentManager( managerType ) as BindingListChangedEventManager;

        // The first request on a thread creates the manager and stores it in the weak-event table,
        // so later calls reuse that instance.
        if ( manager == null )
        {
          manager = new BindingListChangedEventManager();
          SetCurrentManager( managerType, manager );
        }

        return manager;
      }
    }
  }
}
