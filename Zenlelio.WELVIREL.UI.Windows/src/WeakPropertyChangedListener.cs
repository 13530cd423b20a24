/*
 * Wraps WPF's PropertyChangedEventManager so one property of one object can be watched without
 * that object keeping this listener alive. The listener holds its target only through a weak
 * reference. It re-raises each received change as its own PropertyChanged event, passing the
 * original sender through.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
#region WeakPropertyChangedListener class
  internal class WeakPropertyChangedListener : IUIWeakPropertyEventListenerExt, IUIWeakPropertyEventListener, IWeakEventListener
  {
  #region Public events

    public event PropertyChangedEventHandler PropertyChanged;

  #endregion

  #region Private fields
    WeakReference<INotifyPropertyChanged> _TargetReference;
    String _PropertyName;
  #endregion

  #region Public methods
    public Boolean Register(INotifyPropertyChanged target, String propertyName)
    {
      Boolean registered = false;

      // One listener serves one target; a second Register while the earlier target is alive, or a
      // null target, returns false without change.
      if((_TargetReference == null || !_TargetReference.TryGetTarget(out _)) && target != null)
      {
        _TargetReference = new WeakReference<INotifyPropertyChanged>(target);
        _PropertyName = propertyName;
        // The weak event manager delivers matching changes through
        // IWeakEventListener.ReceiveWeakEvent.
        PropertyChangedEventManager.AddListener(target, this, propertyName);
        registered = true;
      }
      return registered;
    }

    public Boolean Unregister()
    {
      Boolean unregistered = false;
      // Succeeds only while the target is still alive; if it has been collected, the fields are
      // left as they were and false is returned.
      if(_TargetReference != null && _TargetReference.TryGetTarget(out INotifyPropertyChanged target))
      {
        PropertyChangedEventManager.RemoveListener(target, this, _PropertyName);
        _TargetReference = null;
        _PropertyName = null;
        unregistered = true;
      }
      return unregistered;
    }

    Boolean IWeakEventListener.ReceiveWeakEvent(Type managerType, Object sender, EventArgs e)
    {
      Boolean handled = false;
      // Events from other managers are reported as unhandled.
      if(managerType == typeof(PropertyChangedEventManager))
      {
        PropertyChanged?.Invoke(sender, (PropertyChangedEventArgs) e);
        handled = true;
      }
      return handled;
    }

  #endregion

  #region Private attributes

    /// <summary>
    /// Gives null once the target has been garbage collected.
    /// </summary>
    INotifyPropertyChanged IUIWeakPropertyEventListenerExt.Target => _TargetReference.TryGetTarget(out INotifyPropertyChanged target)? target: null;

    String IUIWeakPropertyEventListenerExt.PropertyName => _PropertyName;

  #endregion
  }
#endregion
}
