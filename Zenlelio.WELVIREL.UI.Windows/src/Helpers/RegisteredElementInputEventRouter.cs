/*
 * Keeps, for each routed event name, a list of weakly referenced elements and supplies them as the
 * targets when an InputEventsRouter built on a source element handles that event. Register and
 * Unregister keep the router's handlers in step with the dictionary: a handler is added when a
 * name gets its first element and removed when its last element is unregistered.
 * SelectEventTargets is the callback the router receives; it returns the live elements for the
 * event's name and drops references whose elements were collected.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    public class RegisteredElementInputEventRouter : IDirectEventSource, IDisposable
    {
        private readonly InputEventsRouter _InputEventRouter;
        /// <summary>
        /// Weak references let registered elements be garbage collected without being unregistered
        /// first; dead entries are pruned lazily in SelectEventTargets.
        /// </summary>
        private readonly Dictionary<string, IList<WeakReference<FrameworkElement>>> _RegisteredEventTargets = new Dictionary<string, IList<WeakReference<FrameworkElement>>>();

        public RegisteredElementInputEventRouter(FrameworkElement source)
        {
            _InputEventRouter = new InputEventsRouter(source, false, SelectEventTargets);
        }

        public void Dispose()
        {
            _InputEventRouter?.Dispose();
        }

        public bool Register(string eventName, FrameworkElement element)
        {
            IList<WeakReference<FrameworkElement>> registeredItems;
            bool isFirstRegistration = false;
            if (_RegisteredEventTargets.ContainsKey(eventName))
            {
                registeredItems = _RegisteredEventTargets[eventName];
            }
            else
            {
                registeredItems = new List<WeakReference<FrameworkElement>>();
                _RegisteredEventTargets[eventName] = registeredItems;
                isFirstRegistration = true;
            }

            // An element that is already registered and still alive makes the call return false
            // without adding a second entry, so a live element appears at most once per event
            // name.
            if (!registeredItems.Any(reference => reference.TryGetTarget(out var foundItem) && element == foundItem))
            {
                if (isFirstRegistration)
                {
                    // Only the first element for a name wires the router's handler, so the handler
                    // is attached once per event name however many elements register.
                    _InputEventRouter.AddEventHandler(eventName);
                }

                registeredItems.Add(new WeakReference<FrameworkElement>(element));
                return true;
            }

            return false;
        }

        public bool Unregister(string eventName, FrameworkElement element)
        {
            IList<WeakReference<FrameworkElement>> registeredItems = null;
            if (_RegisteredEventTargets.ContainsKey(eventName))
            {
                registeredItems = _RegisteredEventTargets[eventName];
            }

            WeakReference<FrameworkElement> weakReference = registeredItems?.FirstOrDefault(reference => reference.TryGetTarget(out var foundItem) && element == foundItem);
            if (weakReference != null)
            {
                weakReference.SetTarget(null);
                registeredItems.Remove(weakReference);

                // Removing the last element also detaches the handler and forgets the name, so a
                // later Register counts as a first registration again.
                if (registeredItems.Count == 0)
                {
                    _InputEventRouter.RemoveEventHandler(eventName);
                    _RegisteredEventTargets.Remove(eventName);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Selects the event targets.
        /// </summary>
        private IEnumerable<FrameworkElement> SelectEventTargets(InputEventArgs args)
        {
            string eventName = args.RoutedEvent.Name;
            if (_RegisteredEventTargets.ContainsKey(eventName))
            {
                var registeredItems = _RegisteredEventTargets[eventName];
                var result = new List<FrameworkElement>();
                // Iterates over a copy because dead references are removed from the live list
                // inside the loop.
                foreach (var reference in registeredItems.ToArray())
                {
                    if (reference.TryGetTarget(out var foundItem))
                    {
                        result.Add(foundItem);
                    }
                    else
                    {
                        registeredItems.Remove(reference);
                    }
                }

                return result;
            }

            // Return empty registered elements
            return Enumerable.Empty<FrameworkElement>();
        }
    }
}
