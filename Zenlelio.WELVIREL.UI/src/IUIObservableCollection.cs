/*
 * Observable list contract that adds bulk add, insert and removal of items. It also adds an update
 * lock that can be taken and released, and a call that forces an update. Two switches allow or
 * forbid range and reset change actions, and weak references keep the items seen at the last
 * reset.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUIObservableCollection<T> : IList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged
    {
        void AddRange(IEnumerable<T> collection);

        void InsertRange(int index, IEnumerable<T> collection);

        void RemoveRange(int index, int count);

        void RemoveRange(IEnumerable<T> collection);

        void LockUpdate();

        void UnlockUpdate();

        void ForceUpdate();

        /// <summary>
        /// Redeclared with new because both IList&lt;T&gt; and IList declare Clear, and one member
        /// removes the ambiguity for callers.
        /// </summary>
        new void Clear();

        /// <summary>
        /// Redeclared so the typed indexer is chosen over the object indexer from IList.
        /// </summary>
        new T this[int index]
        {
            get;
            set;
        }

        bool IsUpdateLocked
        {
            get;
        }

        bool AreRangeActionsAllowed
        {
            get;
            set;
        }

        bool AreResetActionsAllowed
        {
            get;
            set;
        }

        IEnumerable<System.WeakReference<object>> LastResetItems
        {
            get;
        }

    } // interface IUIObservableCollection

} // namespace Zenlelio.WELVIREL.UI
