/*
 * Extends the weak property listener so callers can read back the registered target and property
 * name.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{
    /// <inheritdoc 
    /// cref="Zenlelio.WELVIREL.UI.IUIWeakPropertyEventListener"/> 
    public interface IUIWeakPropertyEventListenerExt : IUIWeakPropertyEventListener
    {

        INotifyPropertyChanged Target
        {
            get;
        }

        string PropertyName
        {
            get;
        }

    } // interface IUIWeakPropertyEventListenerExt

} // namespace Zenlelio.WELVIREL.UI
