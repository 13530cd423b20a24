using System;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Defines abstraction for weak collection and properties events handler that is used by ui forwarding of changes. This interface is just to hide the implementation class, and used internally only.
    /// </summary>
    public interface IUIWeakCollectionAndPropertiesEventsHandler<TTarget> : IDisposable
        where TTarget : class
    {

        /// <summary>
        /// Setting Target moves forwarding to a new source; no manual register or unregister is
        /// needed.
        /// </summary>
        TTarget Target { get; set; }

    } // interface IUIWeakCollectionAndPropertiesEventsHandler<TTarget>

} // namespace Zenlelio.WELVIREL.UI
