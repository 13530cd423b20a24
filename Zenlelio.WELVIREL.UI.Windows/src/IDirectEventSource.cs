using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Interface for indicating that controls implementing it are direct (instead of bubbled) event sources.
    /// By default, routed events are being bubbled up the tree (in case of mouse events) and down the tree (in case of keyboard events).
    /// This can be inconvenient for a sub control of bigger controls like tables and trees, because every sub control with the same event will fire
    /// its events before the bigger control will, which may result into missed states of that bigger control.
    /// Implementing this interface enables the sub control to send their events directly to the dehavior instead of letting them bubble through
    /// the visual tree.
    /// </summary>
    public interface IDirectEventSource
    {
        /// <summary>
        /// Registers a specific element as direct event source for certain event.
        /// </summary>
        /// <param name="eventName">The event, that is connected to the element.</param>
        /// <param name="element">The element, that acts as source for the event.</param>
        bool Register(string eventName, FrameworkElement element);
        /// <summary>
        /// Unregisters a specific element as direct event source for a certain event.
        /// </summary>
        /// <param name="eventName">The event, that is connected to the element.</param>
        /// <param name="element">The element, that acts as source for the event.</param>
        bool Unregister(string eventName, FrameworkElement element);
    }
}
