/*
 * Extends the weak multi-target property listener by exposing the registered targets, each paired
 * with its array of property names.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{
    /// <inheritdoc 
    /// cref="Zenlelio.WELVIREL.UI.IUIWeakPropertyEventListeners"/> 
    public interface IUIWeakPropertyEventListenersExt : IUIWeakPropertyEventListeners
    {

        IPair<INotifyPropertyChanged, string[]>[] TargetPropertyNamesPairs
        {
            get;
        }

    } // interface IUIWeakPropertyEventListenersExt

} // namespace Zenlelio.WELVIREL.UI
