using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
  /// <summary>
  /// Offer method to unregister/register to a source event
  /// </summary>
  internal static class CustomDirectEventSourceHelper
  {
    /// <summary>
    /// Unregister to the old, and register to the new.
    /// </summary>
    internal static void ChangeRegister(IDirectEventSource oldValue, IDirectEventSource newValue, string eventName, FrameworkElement element)
    {
      if (element != null)
      {
        // A null source is replaced by the application-wide source, so passing null moves the
        // element to or from the default.
        IDirectEventSource currentOldValue = oldValue ?? ApplicationResources.Instance.DirectEventSource;
        IDirectEventSource currentNewValue = newValue ?? ApplicationResources.Instance.DirectEventSource;

        // The element is unregistered from the old source before it registers with the new one.
        // When both resolve to the same source, the element ends up registered once more.
        currentOldValue?.Unregister(eventName, element);

        currentNewValue?.Register(eventName, element);
      }
    }

    /// <summary>
    /// Unregister to the old, and register to the new.
    /// </summary>
    internal static void ChangeRegister(IDirectEventSource oldValue, IDirectEventSource newValue, FrameworkElement element, params string[] eventNames)
    {
      if (element != null)
      {
        IDirectEventSource currentOldValue = oldValue ?? ApplicationResources.Instance.DirectEventSource;
        IDirectEventSource currentNewValue = newValue ?? ApplicationResources.Instance.DirectEventSource;

        // Each event name is unregistered and then registered again in turn. An empty list changes
        // nothing.
        foreach (string eventName in eventNames)
        {
          currentOldValue?.Unregister(eventName, element);

          currentNewValue?.Register(eventName, element);
        }
      }
    }

    /// <summary>
    /// Unregister to the events of the source.
    /// </summary>
    internal static void Unregister(IDirectEventSource source, FrameworkElement element, params string[] eventNames)
    {
      // A null source or element is ignored, with no fallback to the application-wide source.
      if (element != null && source != null)
      {
        foreach (string eventName in eventNames)
        {
          source.Unregister(eventName, element);
        }
      }
    }

    /// <summary>
    /// Register to the events that exists in a source.
    /// </summary>
    internal static void Register(IDirectEventSource source, FrameworkElement element, params string[] eventNames)
    {
      if (element != null && source != null)
      {
        foreach (string eventName in eventNames)
        {
          source.Register(eventName, element);
        }
      }
    }
  }
}
