/*
 * Extends the weak enumerable listener with a Register overload that takes any object and a Target
 * property that exposes what was registered.
 */
namespace Zenlelio.WELVIREL.UI
{
    /// <inheritdoc 
    /// cref="Zenlelio.WELVIREL.UI.IUIWeakEnumerableEventListener"/> 
    public interface IUIWeakEnumerableEventListenerExt : IUIWeakEnumerableEventListener
    {

        /// <inheritdoc 
        /// cref="Register(System.Collections.IEnumerable)"/>
        bool Register(object target);

        object Target
        {
            get;
        }

    } // interface IUIWeakEnumerableEventListenerExt

} // namespace Zenlelio.WELVIREL.UI
