using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// An observable list whose change notifications can be held back while updates are locked
    /// and are sent, merged, when the lock is released.
    /// </summary>
    public interface IObservableCollection<T> : IList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds back change notifications until <see cref="UnlockUpdate"/>.
        /// </summary>
        void LockUpdate();

        /// <summary>
        /// Releases one lock; the held-back notifications are sent when the last lock is released.
        /// </summary>
        void UnlockUpdate();

        /// <summary>
        /// Sends the held-back notifications now.
        /// </summary>
        void ForceUpdate();

        /// <summary>
        /// Gets whether updates are locked.
        /// </summary>
        bool IsUpdateLocked { get; }
    }
}
