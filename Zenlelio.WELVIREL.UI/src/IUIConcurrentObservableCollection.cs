using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Defines interface for MVVM concurrent observable collection, can be used by processing threads while UI thread(s) are enumerating it and receiving (bindings updates)
    /// notifications of collection and items changes. Such UI (thread) can also get changes from inside of bindings while self (UI) thread
    /// is enumerating it. All changes of collections (in requested UI mode - automatic notifications and bindings updates) are synchronized
    /// between UI thread(s) and processing thread.
    /// </summary>
    public interface IUIConcurrentObservableCollection<T> : IProducerConsumerCollection<T>, IUIObservableCollection<T>
    {

        /// <summary>
        /// The Try form returns without waiting; the other overloads wait, up to an optional
        /// timeout in milliseconds.
        /// </summary>
        IUIBlockingAccessContext TryGetBlockingAccessContext();

        IUIBlockingAccessContext GetBlockingAccessContext();

        IUIBlockingAccessContext GetBlockingAccessContext(int millisecondsTimeout);

        Task<IUIBlockingAccessContext> GetBlockingAccessContextAsync();

        Task<IUIBlockingAccessContext> GetBlockingAccessContextAsync(int millisecondsTimeout);

        /// <summary>
        /// Tells whether the calling thread may use the collection directly.
        /// </summary>
        bool CheckAccess();

        /// <summary>
        /// Hidden with new so callers get this collection's own list copy, not the LINQ extension.
        /// </summary>
        new List<T> ToList();

        /// <summary>
        /// When set, changes are reported as one reset, not as single item changes.
        /// </summary>
        bool ForceResetAction { get; set; }

    } // interface IUIConcurrentObservableCollection

} // namespace Zenlelio.WELVIREL.UI
