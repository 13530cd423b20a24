/*
 * Manages a set of single-property weak listeners, one for each distinct target and property-name
 * pair. Each listener comes from the injected service and feeds its changes into one shared
 * PropertyChanged event. Register and Unregister take the cross product of targets and names.
 * TargetPropertyNamesPairs reports the current set grouped by target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Zenlelio.WELVIREL.UI.Windows
{
#region WeakPropertyChangedListeners class
  internal class WeakPropertyChangedListeners : IUIWeakPropertyEventListenersExt, IUIWeakPropertyEventListeners
  {
  #region Public events
    public event PropertyChangedEventHandler PropertyChanged;
  #endregion

  #region Private fields
    readonly IUIWeakEventListenerService _Service;
    /// <summary>
    /// Replaced rather than cleared by UnregisterAll, so loops over the old list are not disturbed.
    /// </summary>
    List<IUIWeakPropertyEventListener> _Listeners = new List<IUIWeakPropertyEventListener>();
  #endregion

  #region Constructor
    public WeakPropertyChangedListeners(IUIWeakEventListenerService service)
    {
      _Service = service;
    }
  #endregion

  #region Public methods

    public Boolean Register(IEnumerable<INotifyPropertyChanged> targets, params String[] propertyNames)
    {
      Boolean changed = false;
      // Null targets or an empty name list do nothing; targets {a, b} with names {"X", "Y"} try
      // four pairs.
      if(targets != null && propertyNames != null && propertyNames.Length != 0) foreach(INotifyPropertyChanged target in targets) foreach(String propertyName in propertyNames)
      {
        // Targets match by reference and names by exact invariant text, so an existing pair is
        // never added twice.
        if(!_Listeners.Any(l => ( (IUIWeakPropertyEventListenerExt) l ).Target == target && String.Equals(( (IUIWeakPropertyEventListenerExt) l ).PropertyName, propertyName, StringComparison.InvariantCulture)))
        {
          IUIWeakPropertyEventListener listener = _Service.CreateWeakPropertyEventListener();
          // The handler is attached before Register and removed again if Register refuses, for
          // example for a null target.
          listener.PropertyChanged += OnListenerPropertyChanged;
          if(listener.Register(target, propertyName))
          {
            _Listeners.Add(listener);
            changed = true;
          }
          else listener.PropertyChanged -= OnListenerPropertyChanged;
        }
      }
      return changed;
    }

    public Boolean Unregister(IEnumerable<INotifyPropertyChanged> targets, params String[] propertyNames)
    {
      Boolean changed = false;
      // Removes at most one listener per pair; true if any pair was found.
      if(targets != null && propertyNames != null && propertyNames.Length != 0) foreach(INotifyPropertyChanged target in targets) foreach(String propertyName in propertyNames)
      {
        IUIWeakPropertyEventListener listener = _Listeners.FirstOrDefault(l => ( (IUIWeakPropertyEventListenerExt) l ).Target == target && String.Equals(( (IUIWeakPropertyEventListenerExt) l ).PropertyName, propertyName, StringComparison.InvariantCulture));

        if(listener != null)
        {
          listener.PropertyChanged -= OnListenerPropertyChanged;
          listener.Unregister();
          _Listeners.Remove(listener);
          changed = true;
        }
      }
      return changed;
    }

    public Boolean UnregisterAll()
    {
      Boolean changed = false;
      // Listeners are unsubscribed and unregistered from the detached list, and true means at
      // least one existed.
      List<IUIWeakPropertyEventListener> listeners = _Listeners;
      _Listeners = new List<IUIWeakPropertyEventListener>();
      foreach(IUIWeakPropertyEventListener listener in listeners)
      {
        listener.PropertyChanged -= OnListenerPropertyChanged;
        listener.Unregister();
        changed = true;
      }
      listeners.Clear();
      return changed;
    }

    void OnListenerPropertyChanged(Object sender, PropertyChangedEventArgs args)
    {
      PropertyChanged?.Invoke(sender, args);
    }

  #endregion

  #region Private attributes

    /// <summary>
    /// Groups by the current target: listeners for a on "X" and "Y" and for b on "X" give [(a, [X,
    /// Y]), (b, [X])]; listeners with collected targets group under a null key.
    /// </summary>
    IPair<INotifyPropertyChanged, String[]>[] IUIWeakPropertyEventListenersExt.TargetPropertyNamesPairs
      => _Listeners.GroupBy(l => ( (IUIWeakPropertyEventListenerExt) l ).Target).Select(g => new Pair<INotifyPropertyChanged, String[]>(g.Key, g.Select(l => new String[] { ( (IUIWeakPropertyEventListenerExt) l ).PropertyName }).SelectMany(names => names).ToArray())).ToArray();

  #endregion
  }
#endregion
}
