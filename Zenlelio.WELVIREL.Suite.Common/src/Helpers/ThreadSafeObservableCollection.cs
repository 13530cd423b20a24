using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    [DebuggerDisplay("Items = {_Items}, UpdateLocked = {IsUpdateLocked}, SyncContext = {_SynchronizationContext != null}")]
    public partial class ThreadSafeObservableCollection<T> : IThreadSafeObservableCollection<T>, IReadOnlyObservableCollection<T>, Zenlelio.WELVIREL.UI.IObservableCollection<T>, IList
    {
        /// <summary>
        /// This is the property name listeners use for "some indexed value changed".
        /// MarkPropertyPendingHeld compares against this exact string.
        /// </summary>
        private const string _NAME_OF_INDEXER_PROPERTY = "Item[]";
        /// <summary>
        /// The backing list is only read or changed while _ItemsLock is held. Every public member
        /// takes the read or write lock itself.
        /// </summary>
        private readonly List<T> _Items;
        private readonly SynchronizationContext? _SynchronizationContext;
        /// <summary>
        /// _PendingCountChanged, _PendingIndexerChanged and _PendingEvents are only touched under
        /// _BatchGate. They hold the notices that have not yet been raised.
        /// </summary>
        private bool _PendingCountChanged;
        private bool _PendingIndexerChanged;
        /// <summary>
        /// This is a nesting count. Notices are held while it is above zero, and only the unlock
        /// that brings it back to zero flushes them.
        /// </summary>
        private int _UpdateLockCount;
        private readonly AsyncReaderWriterLock _ItemsLock;
        private readonly SemaphoreSlim _BatchGate;
        private readonly List<NotifyCollectionChangedEventArgs> _PendingEvents;

        /// <summary>
        /// When true, multi-item changes and drains of two or more held events become a single
        /// Reset. It takes precedence over AreRangeActionsAllowed.
        /// </summary>
        public bool AreResetActionsAllowed { get; set; } 
        /// <summary>
        /// When true, and resets are not allowed, a multi-item change becomes one event carrying
        /// the whole list. When false, it becomes one event per item.
        /// </summary>
        public bool AreRangeActionsAllowed { get; set; }
        

        public ThreadSafeObservableCollection(SynchronizationContext? synchronizationContext = null)
            : this(null, synchronizationContext)
        { }

        /// <summary>
        /// Starts with a copy of <paramref name="collection"/> (empty when null); notifications are
        /// posted to <paramref name="synchronizationContext"/> when one is given.
        /// </summary>
        public ThreadSafeObservableCollection(IEnumerable<T>? collection, SynchronizationContext? synchronizationContext = null)
        {
            _Items = collection is null ? [] : [.. collection];
            _SynchronizationContext = synchronizationContext;
            _ItemsLock = new AsyncReaderWriterLock();
            _BatchGate = new SemaphoreSlim(1, 1);
            _PendingEvents = [];
        }

        public int Count
        {
            get
            {
                using (_ItemsLock.ReadLock())
                {
                    return _Items.Count;
                }
            }
        }

        /// <summary>
        /// <inheritdoc cref="ICollection{T}.IsReadOnly"/>
        /// </summary>
        [ExcludeFromCodeCoverage] public bool IsReadOnly => false;

        /// <summary>
        /// <inheritdoc cref="IList{T}.this"/>
        /// </summary>
        public T this[int index]
        {
            get
            {
                return GetItem(index);
            }
            set
            {
                SetItem(index, value);
            }
        }

        #region UI methods

        public event NotifyCollectionChangedEventHandler? CollectionChanged;
        public event PropertyChangedEventHandler? PropertyChanged;

        #endregion

        #region [Async]GetItem, [Async]SetItem

        /// <summary>
        /// <inheritdoc cref="IList{T}.this"/>
        /// </summary>
        public T GetItem(int index)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);
            using (_ItemsLock.ReadLock())
            {
                ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(index, _Items.Count);
                return _Items[index];
            }
        }

        /// <summary>
        /// Get the item at the specified index asynchronously.
        /// </summary>
        /// <param name="index">The zero-based index of the element.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>Returns a task representing the retrieved element.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="index"/> is less than
        /// zero or greater than or equal to the collection's count. Neither changing this object, <see cref="ClearAsync"/> for instance,
        /// neither the <see cref="CancellationToken"/> having cancellation requested can throw this exception.
        /// The returned <see cref="Task"/> will not be faulted only because of those cases.</exception>
        public Task<T> GetItemAsync(int index, CancellationToken ct = default)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);
            // Bounds are checked before the task starts, so a bad index throws from this call
            // instead of faulting the returned task. The count may change before the lock is taken
            // in GetItemAsyncInt.
            ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(index, Count);
            return GetItemAsyncInt(index, ct);
        }

        /// <summary>
        /// <inheritdoc cref="IList{T}.this"/>
        /// </summary>
        public void SetItem(int index, T value)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);
            NotifyCollectionChangedEventArgs args;
            // The change is made and its event arguments are built inside the write lock, so the
            // old item and the index match what was replaced. The events are raised only after the
            // lock is released, so a synchronous handler can read the collection again.
            using (_ItemsLock.WriteLock())
            {
                ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(index, _Items.Count);
                T origItem = _Items[index];

                _Items[index] = value;

                args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, origItem, index);
            }

            // The Count flag is not set here, because a replace keeps the length. Only "Item[]" is
            // raised or marked.
            RaiseOrQueuePropertyChanged(_NAME_OF_INDEXER_PROPERTY);

            RaiseOrQueue(args);
        }

        /// <summary>
        /// Set the item at the specified index asynchronously. Equivalent to this[index] = value;
        /// </summary>
        /// <param name="index">The zero-based index of the element.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>A task that represents the asynchronous set operation.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="index"/> is less than zero or
        /// greater than or equal to the collection's count. Neither changing this object, <see cref="ClearAsync"/> for instance,
        /// neither the <see cref="CancellationToken"/> having cancellation requested can throw this exception.
        /// The returned <see cref="Task"/> will not be faulted only because of those cases.</exception>
        public Task SetItemAsync(int index, T value, CancellationToken ct = default)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);
            // The bounds are checked synchronously, as in GetItemAsync. SetItemAsyncInt indexes
            // the list without checking again.
            ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(index, Count);
            return SetItemAsyncInt(index, value, ct);
        }

        #endregion

        #region IndexOf, [Async]Contains, [Async]ToArray, ToList, [Async]CopyTo

        /// <summary>
        /// <inheritdoc cref="List{T}.IndexOf(T)"/>
        /// </summary>
        /// <returns>The index of the item if found, otherwise -1.</returns>
        public int IndexOf(T item)
        {
            using (_ItemsLock.ReadLock())
            {
                return _Items.IndexOf(item);
            }
        }

        /// <summary>
        /// Determine the index of a specific item in the collection asynchronously.
        /// The item is located using the default equality comparer for the type.
        /// </summary>
        /// <remarks>Never throws any exception but <see cref="OperationCanceledException"/> when <paramref name="ct"/> is set.
        /// </remarks>
        /// <returns>Returns the index of the item if found, otherwise, -1.</returns>
        public async Task<int> IndexOfAsync(T item, CancellationToken ct = default)
        {
            using (await _ItemsLock.ReadLockAsync(ct).ConfigureAwait(false))
            {
                return _Items.IndexOf(item);
            }
        }

        /// <summary>
        /// <inheritdoc cref="List{T}.Contains(T)"/>
        /// </summary>
        public bool Contains(T item)
        {
            using (_ItemsLock.ReadLock())
            {
                return _Items.Contains(item);
            }
        }

        /// <summary>
        /// Determine asynchronously whether an item is in the collection.
        /// </summary>
        public async Task<bool> ContainsAsync(T item, CancellationToken ct = default)
        {
            using (await _ItemsLock.ReadLockAsync(ct).ConfigureAwait(false))
            {
                return _Items.Contains(item);
            }
        }

        /// <summary>
        /// <inheritdoc cref="List{T}.ToArray"/>
        /// </summary>
        public T[] ToArray()
        {
            using (_ItemsLock.ReadLock())
            {
                return _Items.ToArray();
            }
        }

        /// <summary>
        /// Asynchronously copies the elements to a new array.
        /// </summary>
        /// <remarks>Never throws any exception but <see cref="OperationCanceledException"/> when <paramref name="ct"/> is set.</remarks>
        public async Task<T[]> ToArrayAsync(CancellationToken ct = default)
        {
            using (await _ItemsLock.ReadLockAsync(ct).ConfigureAwait(false))
            {
                return _Items.ToArray();
            }
        }

        /// <summary>
        /// <inheritdoc cref="List{T}.ToList()"/>
        /// </summary>
        public List<T> ToList()
        {
            using (_ItemsLock.ReadLock()) // <-- ToList() is safe => no copy necessary
            {
                return _Items.ToList();
            }
        }

        /// <summary>
        /// Asynchronously copies the elements to a new list.
        /// </summary>
        /// <remarks>Never throws any exception but <see cref="OperationCanceledException"/> when <paramref name="ct"/> is set.</remarks>
        public async Task<List<T>> ToListAsync(CancellationToken ct = default)
        {
            using (await _ItemsLock.ReadLockAsync(ct).ConfigureAwait(false)) // <-- ToList() is safe => no copy necessary
            {
                return _Items.ToList();
            }
        }

        /// <summary>
        /// <inheritdoc cref="List{T}.CopyTo(T[], int)"/>
        /// </summary>
        public void CopyTo(T[] array, int index)
        {
            ArgumentNullException.ThrowIfNull(array);
            ArgumentOutOfRangeException.ThrowIfNegative(index);

            // A snapshot is taken under the read lock, and the copy runs after the lock is
            // released.
            T[] currItems = ToArray();
            // The bound uses the snapshot length, not a live Count, so the size checked is the
            // size copied. With an array of length 10 and 4 items, index may be at most 6.
            ArgumentOutOfRangeException.ThrowIfGreaterThan(index, array.Length - currItems.Length);

            Array.Copy(currItems, 0, array, index, currItems.Length);
        }

        /// <summary>
        /// Asynchronously copies the elements to an existing one-dimensional <see cref="Array"/>, starting at
        /// the specified array index.
        /// </summary>
        /// <param name="index">The zero-based index of the element.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>A task that represents the asynchronous copy operation.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or
        /// <paramref name="index" /> is greater than or equal to the collection's count. Can occur because of <b>this</b> object
        /// or because of <paramref name="array"/>.
        /// Neither changing this object, <see cref="ClearAsync"/> for instance, neither the <see cref="CancellationToken"/> having
        /// cancellation requested can throw this exception.
        /// The returned <see cref="Task"/> will not be faulted only because of those cases.</exception>
        public Task CopyToAsync(T[] array, int index, CancellationToken ct = default)
        {
            ArgumentNullException.ThrowIfNull(array);
            ArgumentOutOfRangeException.ThrowIfNegative(index);

            // The copy reports a range problem as false, and the continuation turns it into
            // ArgumentOutOfRangeException. The bound can only be known after the snapshot is
            // taken.
            return CopyToAsyncInt(array, index, ct).ContinueWith(task =>
            {
                if (!task.Result)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
            }, ct);
        }

        private async Task<T> GetItemAsyncInt(int index, CancellationToken ct)
        {
            using (await _ItemsLock.ReadLockAsync(ct).ConfigureAwait(false))
            {
                return _Items[index];
            }
        }

        private async Task SetItemAsyncInt(int index, T value, CancellationToken ct)
        {
            NotifyCollectionChangedEventArgs args;
            using (await _ItemsLock.WriteLockAsync(ct).ConfigureAwait(false))
            {
                T origItem = _Items[index];

                _Items[index] = value;

                args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, origItem, index);
            }

            await RaiseOrQueuePropertyChangedAsync(_NAME_OF_INDEXER_PROPERTY, ct).ConfigureAwait(false);

            await RaiseOrQueueAsync(args, ct).ConfigureAwait(false);
        }

        private async Task<bool> CopyToAsyncInt(T[] array, int index, CancellationToken ct = default)
        {
            T[] currItems = await ToArrayAsync(ct).ConfigureAwait(false);
            // An example of the bound: with an array of length 10 and 3 items, index may be at
            // most 7.
            if (index > array.Length - currItems.Length)
            {
                return false;
            }

            Array.Copy(currItems, 0, array, index, currItems.Length);
            return true;
        }

        #endregion

        #region GetEnumerator

        /// <summary>
        /// <inheritdoc cref="IEnumerable{T}.GetEnumerator"/>
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            // The enumerator walks a copied list, so iterating holds no lock, does not see later
            // changes, and does not fail when the collection changes meanwhile.
            IEnumerator<T> result = ToList().GetEnumerator();
            return result;
        }

        /// <summary>
        /// <inheritdoc cref="IEnumerable.GetEnumerator"/>
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region [Async]Add, [Async]Insert

        /// <summary>
        /// <inheritdoc cref="ICollection{T}.Add(T)"/>
        /// </summary>
        public void Add(T item)
        {
            int insertIndex;

            using (_ItemsLock.WriteLock())
            {
                // The index is read under the same lock as the append, so the Add event names the
                // position the item actually got.
                insertIndex = _Items.Count;
                _Items.Add(item);
            }

            // The Count and "Item[]" flags are set before the event is raised or queued. The
            // RaiseOrQueue that follows collects them and raises them ahead of the Add.
            QueueCountAndIndexer();

            RaiseOrQueue(NewAddArgs(item, insertIndex));
        }

        /// <summary>
        /// Adds an item to the end of the collection
        /// </summary>
        /// <typeparam name="T">The type of items in the collection</typeparam>
        /// <param name="item">The item to add to the collection</param>
        /// <param name="ct">The cancellation token. Prevents the element from being added!</param>
        /// <remarks>Never throws any exception but <see cref="OperationCanceledException"/> when <paramref name="ct"/> is set.</remarks>
        /// <returns>Returns a task representing the action.</returns>
        public async Task AddAsync(T item, CancellationToken ct = default)
        {
            int insertIndex;

            using (await _ItemsLock.WriteLockAsync(ct).ConfigureAwait(false))
            {
                insertIndex = _Items.Count;
                _Items.Add(item);
            }

            await QueueCountAndIndexerAsync(ct).ConfigureAwait(false);

            await RaiseOrQueueAsync(NewAddArgs(item, insertIndex), ct).ConfigureAwait(false);

        }

        /// <summary>
        /// <inheritdoc cref="List{T}.Insert(int, T)"/>
        /// </summary>
        public void Insert(int index, T item)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);

            using (_ItemsLock.WriteLock())
            {
                ArgumentOutOfRangeException.ThrowIfGreaterThan(index, _Items.Count);

                _Items.Insert(index, item);
            }

            QueueCountAndIndexer();

            RaiseOrQueue(NewAddArgs(item, index));
        }

        /// <summary>
        /// Inserts an item in the collection at the specified index.
        /// </summary>
        /// <typeparam name="T">The type of items in the collection</typeparam>
        /// <param name="index">The index where the element is to be inserted.</param>
        /// <param name="item">The item to add to the collection</param>
        /// <param name="ct">The cancellation token. Prevents the element from being added!</param>
        /// <returns>Returns a task representing the action.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="index"/> less than zero or greater than the collection's count.
        /// Neither changing this object, <see cref="ClearAsync"/> for instance, neither the <see cref="CancellationToken"/> having
        /// cancellation requested can throw this exception. The returned <see cref="Task"/> will not be faulted only because of those cases.</exception>
        public Task InsertAsync(int index, T item, CancellationToken ct = default)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);
            ArgumentOutOfRangeException.ThrowIfGreaterThan(index, Count);

            return InsertAsyncInt(index, item, ct);
        }

        private async Task InsertAsyncInt(int index, T item, CancellationToken ct)
        {
            using (await _ItemsLock.WriteLockAsync(ct).ConfigureAwait(false))
            {
                _Items.Insert(index, item);
            }

            await QueueCountAndIndexerAsync(ct).ConfigureAwait(false);

            await RaiseOrQueueAsync(NewAddArgs(item, index), ct).ConfigureAwait(false);
        }
         
        #endregion

        #region [Async]Remove

        /// <summary>
        /// <inheritdoc cref="List{T}.Remove(T)"/>
        /// </summary>
        public bool Remove(T item)
        {
            int index;
            using (_ItemsLock.WriteLock())
            {
                // The search and the removal share one write lock, so the index in the Remove
                // event is the one that was removed. When the item is missing, false is returned
                // and no notice is set.
                index = _Items.IndexOf(item);
                if (index < 0)
                {
                    return false;
                }

                _Items.RemoveAt(index);
            }

            QueueCountAndIndexer();

            RaiseOrQueue(NewRemoveArgs(item, index));

            return true;
        }

        /// <summary>
        /// Removes an item from the collection. If there are multiple items that match, the first
        /// in the collection is removed.
        /// </summary>
        /// <typeparam name="T">The type of items in the collection</typeparam>
        /// <param name="item">The item to remove from the collection</param>
        /// <param name="ct">The cancellation token. Prevents the element from being removed!</param>
        /// <remarks>Never throws any exception but <see cref="OperationCanceledException"/> when <paramref name="ct"/> is set.</remarks>
        /// <returns>Returns true if the element was found within the collection and if not set cancellation was requested,
        /// otherwise returns false.</returns>
        public async Task<bool> RemoveAsync(T item, CancellationToken ct = default)
        {
            int index;
            using (await _ItemsLock.WriteLockAsync(ct).ConfigureAwait(false))
            {
                index = _Items.IndexOf(item);
                if (index < 0)
                {
                    return false;
                }

                _Items.RemoveAt(index);
            }

            await QueueCountAndIndexerAsync(ct).ConfigureAwait(false);

            await RaiseOrQueueAsync(NewRemoveArgs(item, index), ct).ConfigureAwait(false);

            return true;
        }

        /// <summary>
        /// <inheritdoc cref="List{T}.RemoveAt(int)"/>
        /// </summary>
        public void RemoveAt(int index)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);
            T removedItem;
            using (_ItemsLock.WriteLock())
            {
                ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(index, _Items.Count);

                // The item is read before removal so the Remove event can carry it.
                removedItem = _Items[index];
                _Items.RemoveAt(index);
            }

            QueueCountAndIndexer();

            RaiseOrQueue(NewRemoveArgs(removedItem, index));
        }

        /// <summary>
        /// Removes the item at the specified index asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of items in the collection</typeparam>
        /// <param name="index">The zero-based index of the element to be removed.</param>
        /// <param name="ct">The cancellation token. Prevents the element from being removed!</param>
        /// <returns>Returns a task representing the action.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero
        /// or greater than or equal to the collection's count. Neither changing this object, <see cref="ClearAsync"/> for instance,
        /// neither the <see cref="CancellationToken"/> having cancellation requested can throw this exception.
        /// The returned <see cref="Task"/> will not be faulted only because of those cases.</exception>
        public Task RemoveAtAsync(int index, CancellationToken ct = default)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);
            ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(index, Count);

            return RemoveAtAsyncInt(index, ct);
        }

        private async Task RemoveAtAsyncInt(int index, CancellationToken ct)
        {
            T removedItem;
            using (await _ItemsLock.WriteLockAsync(ct).ConfigureAwait(false))
            {
                removedItem = _Items[index];

                _Items.RemoveAt(index);
            }

            await QueueCountAndIndexerAsync(ct).ConfigureAwait(false);

            await RaiseOrQueueAsync(NewRemoveArgs(removedItem, index), ct).ConfigureAwait(false);
        }

        #endregion

        #region Clear

        /// <summary>
        /// <inheritdoc cref="List{T}.Clear"/>
        /// </summary>
        public void Clear()
        {
            bool changed;
            using (_ItemsLock.WriteLock())
            {
                // An empty collection gives no notices at all. Otherwise a single Reset is sent,
                // whatever the flag settings.
                changed = _Items.Count > 0;
                _Items.Clear();
            }

            if (changed)
            {
                QueueCountAndIndexer();

                RaiseOrQueue(ResetArgs());
            }
        }

        /// <summary>
        /// Clears the entire collection
        /// </summary>
        /// <typeparam name="T">The type of items in the collection</typeparam>
        /// <param name="ct">the cancellation token. If cancellation was requested the elements of this collection is <b>not</b> cleared.</param>
        /// <remarks>Never throws any exception but <see cref="OperationCanceledException"/> when <paramref name="ct"/> is set.</remarks>
        public async Task ClearAsync(CancellationToken ct = default)
        {
            bool changed;
            using (await _ItemsLock.WriteLockAsync(ct).ConfigureAwait(false))
            {
                changed = _Items.Count > 0;
                _Items.Clear();
            }
            if (changed)
            {
                await QueueCountAndIndexerAsync(ct).ConfigureAwait(false);

                await RaiseOrQueueAsync(ResetArgs(), ct).ConfigureAwait(false);
            }
        }

        #endregion

        #region [Async]AddRange/InsertRange

        /// <summary>
        /// Adds the elements of the specified collection to the end of the collection.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            ArgumentNullException.ThrowIfNull(items);

            // The input is copied to a list before the lock is taken. Enumerating the caller's
            // sequence never happens under the write lock, and the added items cannot change
            // between the insert and the event.
            List<T> iitems = items is IList<T> list ? list.ToList() : items.ToList();
            // An empty input changes nothing and raises nothing.
            if (iitems.Count == 0) { return; }

            int startIndex;
            using (_ItemsLock.WriteLock())
            {
                startIndex = _Items.Count;
                _Items.AddRange(iitems);
            }

            QueueCountAndIndexer();

            RaiseOrQueue(CoalesceOrSplitAdds(iitems, startIndex));
        }

        /// <summary>
        /// Adds the elements of the specified collection to the end of the collection asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of items in the collection</typeparam>
        /// <param name="items">The collection whose elements should be added to the end of the collection.</param>
        /// <param name="ct">The cancellation token. If cancellation was requested <b>no</b> element of this collection is added.</param>
        /// <remarks>Never throws any exception but <see cref="OperationCanceledException"/> when <paramref name="ct"/> is set.</remarks>
        public Task AddRangeAsync(IEnumerable<T> items, CancellationToken ct = default)
        {
            ArgumentNullException.ThrowIfNull(items);

            return AddRangeAsyncInt(items, ct);
        }

        /// <summary>
        /// Inserts the <paramref name="items"/> into this collection beginning at <paramref name="index"/>.
        /// </summary>
        public void InsertRange(int index, IEnumerable<T> items)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);
            ArgumentNullException.ThrowIfNull(items);

            List<T> iitems = items is IList<T> list ? list.ToList() : items.ToList();
            if (iitems.Count == 0) { return; }

            using (_ItemsLock.WriteLock())
            {
                // Inserting at index equal to Count appends. Anything above Count throws before
                // the list is touched.
                ArgumentOutOfRangeException.ThrowIfGreaterThan(index, _Items.Count);

                _Items.InsertRange(index, iitems);
            }

            QueueCountAndIndexer();

            RaiseOrQueue(CoalesceOrSplitAdds(iitems, index));
        }

        /// <summary>
        /// Inserts the <paramref name="items"/> into this collection beginning at <paramref name="index"/>asychnronosly.
        /// </summary>
        /// <typeparam name="T">The type of items in the collection</typeparam> 
        /// <param name="index">The zero-based index at which the item(s) should be inserted.</param>
        /// <param name="items">The collection to insert the items from.</param>
        /// <param name="ct">The cancellation token. If cancellation was requested <b>no</b> element of this collection is added.</param>
        /// <returns>Returns a task representing the action.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than
        /// the collection's count. Will occur when <b>this</b> object changed its value middle during the execution.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="items"/> is null.</exception>
        public Task InsertRangeAsync(int index, IEnumerable<T> items, CancellationToken ct = default)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);
            ArgumentOutOfRangeException.ThrowIfGreaterThan(index, Count);
            ArgumentNullException.ThrowIfNull(items);

            return InsertRangeAsyncInt(index, items, ct);
        }

        private async Task AddRangeAsyncInt(IEnumerable<T> items, CancellationToken ct)
        {
            List<T> toAdd = items is IList<T> list ? list.ToList() : items.ToList();
            if (toAdd.Count == 0) { return; }

            int startIndex;
            using (await _ItemsLock.WriteLockAsync(ct).ConfigureAwait(false))
            {
                startIndex = _Items.Count;
                _Items.AddRange(toAdd);
            }

            await QueueCountAndIndexerAsync(ct).ConfigureAwait(false);

            await RaiseOrQueueAsync(CoalesceOrSplitAdds(toAdd, startIndex), ct).ConfigureAwait(false);
        }

        private async Task InsertRangeAsyncInt(int index, IEnumerable<T> items, CancellationToken ct)
        {
            List<T> toAdd = items is IList<T> list ? list.ToList() : items.ToList();
            if (toAdd.Count == 0) { return; }

            using (await _ItemsLock.WriteLockAsync(ct).ConfigureAwait(false))
            {
                _Items.InsertRange(index, toAdd);
            }

            await QueueCountAndIndexerAsync(ct).ConfigureAwait(false);

            await RaiseOrQueueAsync(CoalesceOrSplitAdds(toAdd, index), ct).ConfigureAwait(false);
        }

        #endregion

        #region [Async]RemoveRange

        /// <summary>
        /// <inheritdoc cref="List{T}.RemoveRange(int, int)"/>
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);
            ArgumentOutOfRangeException.ThrowIfNegative(count);

            // Removing zero items returns early, so it never locks or raises.
            if (count == 0) { return; }

            IReadOnlyCollection<T> removedItems;
            using (_ItemsLock.WriteLock())
            {
                // The end of the range must lie inside the list. For example, with Count 10 and
                // count 4, index may be at most 6.
                ArgumentOutOfRangeException.ThrowIfGreaterThan(index, _Items.Count - count);

                // The removed items are copied before removal so the events can carry them and
                // their indices.
                removedItems = _Items.GetRange(index, count);
                _Items.RemoveRange(index, count);
            }

            QueueCountAndIndexer();

            RaiseOrQueue(CoalesceOrSplitRemoves(removedItems, index));
        }

        /// <summary>
        /// Remove the specified range of items from this collection asychnronosly.
        /// </summary>
        /// <typeparam name="T">The type of items in the collection</typeparam> 
        /// <param name="index">The first index of the range to remove. Expected to be between index==0 and index==Count.</param>
        /// <param name="count">The number of items to remove.</param>
        /// <param name="ct">The cancellation token. If cancelation is requested <b>no</b> element is removed from this collection.</param>
        /// <remarks>Never throws any exception but <see cref="OperationCanceledException"/> when <paramref name="ct"/> is set.</remarks>
        public Task RemoveRangeAsync(int index, int count, CancellationToken ct = default)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);
            ArgumentOutOfRangeException.ThrowIfNegative(count);
            // Zero count completes at once, before any range check, even when index exceeds Count.
            if (count == 0) { return Task.CompletedTask; }

            // This is checked against the current Count before the task starts.
            // RemoveRangeAsyncInt does not check the range again.
            ArgumentOutOfRangeException.ThrowIfGreaterThan(index, Count - count);

            return RemoveRangeAsyncInt(index, count, ct);
        }

        private async Task RemoveRangeAsyncInt(int index, int count, CancellationToken ct)
        {
            IReadOnlyCollection<T> removedItems;
            using (await _ItemsLock.WriteLockAsync(ct).ConfigureAwait(false))
            {
                removedItems = _Items.GetRange(index, count);
                _Items.RemoveRange(index, count);
            }

            await QueueCountAndIndexerAsync(ct).ConfigureAwait(false);

            await RaiseOrQueueAsync(CoalesceOrSplitRemoves(removedItems, index), ct).ConfigureAwait(false);
        }

        #endregion

        #region Lock/Unlock/Force Update

        /// <summary>
        /// <inheritdoc cref="IObservableCollection{T}.IsUpdateLocked"/>
        /// </summary>
        public bool IsUpdateLocked => Volatile.Read(ref _UpdateLockCount) > 0;

        /// <summary>
        /// <inheritdoc cref="IObservableCollection{T}.LockUpdate"/>
        /// </summary>
        public void LockUpdate()
        {
            Interlocked.Increment(ref _UpdateLockCount);
        }

        /// <inheritdoc cref="LockUpdate"/>
        public Task LockUpdateAsync(CancellationToken ct = default)
        {
            // This completes synchronously. It is the same as LockUpdate and never waits.
            Interlocked.Increment(ref _UpdateLockCount);
            return Task.CompletedTask;
        }

        /// <inheritdoc cref="IObservableCollection{T}.UnlockUpdate"/>
        public void UnlockUpdate()
        {
            // Only the call that brings the count to zero drains the queue. Inner unlocks return
            // at once.
            if (Interlocked.Decrement(ref _UpdateLockCount) > 0) { return; }

            IReadOnlyCollection<NotifyCollectionChangedEventArgs> toRaise;
            bool countChanged, indexerChanged;

            using (BatchGate())
            {
                (IReadOnlyCollection<NotifyCollectionChangedEventArgs>? toRaiseNullable, countChanged, indexerChanged) = DrainPendingHeld(force: true);
                // When nothing was pending, this returns without posting anything.
                if (toRaiseNullable is null) { return; }
                toRaise = toRaiseNullable;
            }

            // The flush runs after the gate is released, so handlers that change the collection
            // can take the gate again.
            FlushRaised(toRaise, countChanged, indexerChanged);
        } 

        /// <summary>
        /// Releases one update lock asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of items in the collection</typeparam>
        /// <param name="ct">The cancellation token. If cancellation is requested and if this call releases the last update lock all events are raised immediately before cancellation is requested.</param>
        public async Task UnlockUpdateAsync(CancellationToken ct = default)
        {
            // Cancellation is checked only after the decrement, while waiting for the gate. A
            // cancelled call still counts as an unlock but leaves the held notices in place.
            if (Interlocked.Decrement(ref _UpdateLockCount) > 0) { return; }

            IReadOnlyCollection<NotifyCollectionChangedEventArgs> toRaise;
            bool countChanged, indexerChanged;

            using (await BatchGateAsync(ct).ConfigureAwait(false))
            {
                (IReadOnlyCollection<NotifyCollectionChangedEventArgs>? toRaiseNullable, countChanged, indexerChanged) = DrainPendingHeld(force: true);
                if (toRaiseNullable is null) { return; }
                toRaise = toRaiseNullable;
            }

            FlushRaised(toRaise, countChanged, indexerChanged);
        }

        /// <summary>
        /// <inheritdoc cref="IObservableCollection{T}.ForceUpdate"/>
        /// </summary>
        public void ForceUpdate()
        {
            // This flushes whatever is held even while updates stay locked. Changes made later are
            // held again until the next flush.
            IReadOnlyCollection<NotifyCollectionChangedEventArgs> toRaise;
            bool countChanged, indexerChanged;

            using (BatchGate())
            {
                (IReadOnlyCollection<NotifyCollectionChangedEventArgs>? toRaiseNullable, countChanged, indexerChanged) = DrainPendingHeld(force: true);
                if (toRaiseNullable is null) { return; }
                toRaise = toRaiseNullable;
            }

            FlushRaised(toRaise, countChanged, indexerChanged);
        }

        /// <summary>
        /// Raises (and removes) events that are normally pending because of #nUpdateLocks > 0 asychnronosly.
        /// </summary>
        /// <typeparam name="T">The type of items in the collection</typeparam>
        /// <param name="ct">The cancellation token. If set all events are raised immediately before cancellation is requested.</param>
        public async Task ForceUpdateAsync(CancellationToken ct = default)
        {
            IReadOnlyCollection<NotifyCollectionChangedEventArgs> toRaise;
            bool countChanged, indexerChanged;

            using (await BatchGateAsync(ct).ConfigureAwait(false))
            {
                (IReadOnlyCollection<NotifyCollectionChangedEventArgs>? toRaiseNullable, countChanged, indexerChanged) = DrainPendingHeld(force: true);
                if (toRaiseNullable is null) { return; }
                toRaise = toRaiseNullable;
            }

            FlushRaised(toRaise, countChanged, indexerChanged);
        }

        #endregion

        #region Event arguments, raising and queueing

        private static NotifyCollectionChangedEventArgs NewAddArgs(T item, int index)
        {
            return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (object?)item, index);
        }

        private static NotifyCollectionChangedEventArgs NewRemoveArgs(T item, int index)
        {
            return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (object?)item, index);
        }

        private static NotifyCollectionChangedEventArgs ResetArgs()
        {
            return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
        }

        /// <summary>
        /// A single item always gives one plain Add, whatever the flags. For several items the
        /// order of precedence is Reset, then one range Add, then one Add per item. For example, 3
        /// items at index 5 with both flags off give Adds at 5, 6 and 7.
        /// </summary>
        private IReadOnlyCollection<NotifyCollectionChangedEventArgs> CoalesceOrSplitAdds(IReadOnlyCollection<T> added, int startIndex)
        {
            if (added.Count == 0) { return []; }

            if (added.Count == 1) { return [NewAddArgs(added.First(), startIndex)]; }

            if (AreResetActionsAllowed) { return [ResetArgs()]; }

            if (AreRangeActionsAllowed)
            {
                // The items are copied so the event keeps its own list of the added items.
                return [new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added.ToList(), startIndex)];
            }

            List<NotifyCollectionChangedEventArgs> result = new(added.Count);
            int index = startIndex;
            foreach (T item in added)
            {
                result.Add(NewAddArgs(item, index++));
            }

            return result;
        }

        /// <summary>
        /// The same rules as for adds apply. Per-item Removes all carry startIndex, because each
        /// removal shifts the next item into that position.
        /// </summary>
        private IReadOnlyCollection<NotifyCollectionChangedEventArgs> CoalesceOrSplitRemoves(IReadOnlyCollection<T> removed, int startIndex)
        {
            if (removed.Count == 0) { return []; }

            if (removed.Count == 1) { return [NewRemoveArgs(removed.First(), startIndex)]; }

            if (AreResetActionsAllowed) { return [ResetArgs()]; }

            if (AreRangeActionsAllowed)
            {
                return [new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed.ToList(), startIndex)];
            }

            List<NotifyCollectionChangedEventArgs> result = new(removed.Count);
            int index = startIndex;
            foreach (T item in removed)
            {
                result.Add(NewRemoveArgs(item, index));
            }

            return result;
        }

        /// <summary>
        /// This sets both flags even when updates are not locked. The caller's next RaiseOrQueue
        /// then reads and clears them and raises them with its event.
        /// </summary>
        private void QueueCountAndIndexer()
        {
            using (BatchGate())
            {
                _PendingCountChanged = true;
                _PendingIndexerChanged = true;
            }
        }

        private async Task QueueCountAndIndexerAsync(CancellationToken ct)
        {
            using (await BatchGateAsync(CancellationToken.None).ConfigureAwait(false))
            {
                _PendingCountChanged = true;
                _PendingIndexerChanged = true;
            }
        }

        /// <summary>
        /// While updates are locked, the property is only marked. Otherwise it is marked and then
        /// every pending flag is taken, so Count may be raised here too if it was pending.
        /// </summary>
        private void RaiseOrQueuePropertyChanged(string propertyName)
        {
            if (IsUpdateLocked)
            {
                using (BatchGate())
                {
                    MarkPropertyPendingHeld(propertyName);
                }
                return;
            }

            bool countChanged, indexerChanged;
            using (BatchGate())
            {
                MarkPropertyPendingHeld(propertyName);
                (countChanged, indexerChanged) = ReadAndClearFlagsHeld();
            }

            FlushRaised(null, countChanged, indexerChanged);
        }

        private async Task RaiseOrQueuePropertyChangedAsync(string propertyName, CancellationToken ct)
        {
            if (IsUpdateLocked)
            {
                using (await BatchGateAsync(CancellationToken.None).ConfigureAwait(false))
                {
                    MarkPropertyPendingHeld(propertyName);
                }
                return;
            }

            bool countChanged, indexerChanged;
            using (await BatchGateAsync(CancellationToken.None).ConfigureAwait(false))
            {
                MarkPropertyPendingHeld(propertyName);
                (countChanged, indexerChanged) = ReadAndClearFlagsHeld();
            }

            FlushRaised(null, countChanged, indexerChanged);
        }

        private void MarkPropertyPendingHeld(string propertyName)
        {
            // Names other than Count and "Item[]" are ignored and never raised.
            if (propertyName == nameof(Count))
            {
                _PendingCountChanged = true;
            }
            else if (propertyName == _NAME_OF_INDEXER_PROPERTY)
            {
                _PendingIndexerChanged = true;
            }
        }

        private void RaiseOrQueue(NotifyCollectionChangedEventArgs args)
        {
            // IsUpdateLocked is read outside the gate, so a lock taken just after this check does
            // not hold back this event.
            if (IsUpdateLocked)
            {
                using (BatchGate())
                {
                    // Held events keep their arrival order until a drain sends them all or
                    // replaces them with one Reset.
                    _PendingEvents.Add(args);
                }
                return;
            }

            bool countChanged, indexerChanged;
            using (BatchGate())
            {
                (countChanged, indexerChanged) = ReadAndClearFlagsHeld();
            }

            FlushRaised([args], countChanged, indexerChanged);
        }

        private async Task RaiseOrQueueAsync(NotifyCollectionChangedEventArgs args, CancellationToken ct)
        {
            if (IsUpdateLocked)
            {
                using (await BatchGateAsync(CancellationToken.None).ConfigureAwait(false))
                {
                    _PendingEvents.Add(args);
                }
                return;
            }

            bool countChanged, indexerChanged;
            using (await BatchGateAsync(CancellationToken.None).ConfigureAwait(false))
            {
                (countChanged, indexerChanged) = ReadAndClearFlagsHeld();
            }

            FlushRaised([args], countChanged, indexerChanged);
        }

        private void RaiseOrQueue(IReadOnlyCollection<NotifyCollectionChangedEventArgs> events)
        {
            if (IsUpdateLocked)
            {
                using (BatchGate())
                {
                    _PendingEvents.AddRange(events);
                }
                return;
            }

            bool countChanged, indexerChanged;
            using (BatchGate())
            {
                (countChanged, indexerChanged) = ReadAndClearFlagsHeld();
            }

            // The events are copied, so the posted delegate does not depend on the caller's
            // collection.
            FlushRaised(events.ToList(), countChanged, indexerChanged);
        }

        private async Task RaiseOrQueueAsync(IReadOnlyCollection<NotifyCollectionChangedEventArgs> events, CancellationToken ct)
        {
            if (IsUpdateLocked)
            {
                using (await BatchGateAsync(CancellationToken.None).ConfigureAwait(false))
                {
                    _PendingEvents.AddRange(events);
                }
                return;
            }

            bool countChanged, indexerChanged;
            using (await BatchGateAsync(CancellationToken.None).ConfigureAwait(false))
            {
                (countChanged, indexerChanged) = ReadAndClearFlagsHeld();
            }

            FlushRaised(events.ToList(), countChanged, indexerChanged);
        }

        /// <summary>
        /// Must be called while holding the batch gate. It takes the pending flags and resets them,
        /// so each property notice goes out in exactly one flush.
        /// </summary>
        private (bool CountChanged, bool IndexerChanged) ReadAndClearFlagsHeld()
        {
            bool countChanged = _PendingCountChanged;
            bool indexerChanged = _PendingIndexerChanged;
            _PendingCountChanged = false;
            _PendingIndexerChanged = false;
            return (countChanged, indexerChanged);
        }

        /// <summary>
        /// Must be called while holding the batch gate, because it reads and clears _PendingEvents
        /// and both flags.
        /// </summary>
        private (IReadOnlyCollection<NotifyCollectionChangedEventArgs>? ToRaise, bool CountChanged, bool IndexerChanged) DrainPendingHeld(bool force)
        {
            // A null result means nothing was pending, and the callers return without posting
            // anything.
            if (_PendingEvents.Count == 0 && !_PendingCountChanged && !_PendingIndexerChanged)
            {
                return (null, false, false);
            }

            List<NotifyCollectionChangedEventArgs> toRaise;
            // With resets allowed, two or more held events collapse into one Reset. For example,
            // three queued Adds become a single Reset. A single held event is passed on as it is.
            if (AreResetActionsAllowed && _PendingEvents.Count > 1)
            {
                toRaise = [ResetArgs()];
            }
            else
            {
                toRaise = _PendingEvents.ToList();
            }

            bool countChanged = _PendingCountChanged;
            bool indexerChanged = _PendingIndexerChanged;

            // force is true at every call site, so a drain always empties the queue and clears
            // both flags. The values read above are returned even when the queue is not cleared.
            if (force || Volatile.Read(ref _UpdateLockCount) == 0)
            {
                _PendingEvents.Clear();
                _PendingCountChanged = false;
                _PendingIndexerChanged = false;
            }

            return (toRaise, countChanged, indexerChanged);
        }

        private void FlushRaised(IReadOnlyCollection<NotifyCollectionChangedEventArgs>? toRaise, bool countChanged, bool indexerChanged)
        {
            // Nothing is posted when there are no events and neither flag is set, so empty drains
            // and no-op flushes cost no dispatch.
            if (!(toRaise?.Count > 0) && !countChanged && !indexerChanged) { return; }

            // Count, then "Item[]", then the collection events are raised in one posted delegate.
            // A listener therefore sees the property notices before the matching change events,
            // and no other flush can interleave among them.
            PostEvent(() =>
            {
                if (countChanged)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
                }

                if (indexerChanged)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(_NAME_OF_INDEXER_PROPERTY));
                }

                if (toRaise != null)
                {
                    foreach (NotifyCollectionChangedEventArgs args in toRaise)
                    {
                        CollectionChanged?.Invoke(this, args);
                    }
                }
            });
        }

        private void PostEvent(Action raise)
        {
            if (_SynchronizationContext is null)
            {
                // With no context given, handlers run synchronously on whichever thread made the
                // change. That can be a worker thread, or a thread still inside an async method.
                raise();
                return;
            }

            try
            {
                // A disposed context can no longer post, so the notices are raised on the calling
                // thread rather than lost. Handlers may then run off the interface's thread.
                _SynchronizationContext.Post(_ => raise(), null);
            }
            catch (ObjectDisposedException)
            {
                raise();
            }
        }

        /// <summary>
        /// The batch gate guards _PendingEvents and the two pending flags. It is held only briefly
        /// and is never held while handlers run, because FlushRaised is always called after the
        /// using block ends.
        /// </summary>
        private IDisposable BatchGate()
        {
            _BatchGate.Wait();
            return new BatchGateReleaser(_BatchGate);
        }

        /// <summary>
        /// Cancellation applies only while waiting for the gate. Once it is entered, the release
        /// always happens through the returned releaser.
        /// </summary>
        private async Task<IDisposable> BatchGateAsync(CancellationToken ct)
        {
            await _BatchGate.WaitAsync(ct).ConfigureAwait(false);
            return new BatchGateReleaser(_BatchGate);
        }

        private sealed class BatchGateReleaser : IDisposable
        {
            private SemaphoreSlim? _Semaphore;

            public BatchGateReleaser(SemaphoreSlim semaphore)
            {
                _Semaphore = semaphore;
            }

            public void Dispose()
            {
                // The exchange makes Dispose idempotent, so a second Dispose never releases the
                // semaphore twice.
                Interlocked.Exchange(ref _Semaphore, null)?.Release();
            }
        }

        #endregion

        #region IList

        /// <summary>
        /// <inheritdoc cref="IList.this"/>
        /// </summary>
        [ExcludeFromCodeCoverage]
        object? IList.this[int index] { get => this[index]; set => this[index] = value is T typedValue ? typedValue : default!; }

        [ExcludeFromCodeCoverage]
        int IList.Add(object? value)
        {
            Add(CastAndValidate(value));

            return Count - 1;
        }

        /// <summary>
        /// <inheritdoc cref="IList.Remove"/>
        /// </summary>
        [ExcludeFromCodeCoverage]
        void IList.Remove(object? value)
        {
            Remove(CastAndValidate(value));
        }

        /// <summary>
        /// <inheritdoc cref="IList.Contains"/>
        /// </summary>
        [ExcludeFromCodeCoverage]
        bool IList.Contains(object? value)
        {
            return Contains(CastAndValidate(value));
        }

        /// <summary>
        /// <inheritdoc cref="IList.IndexOf"/>
        /// </summary>
        [ExcludeFromCodeCoverage]
        int IList.IndexOf(object? value)
        {
            return IndexOf(CastAndValidate(value));
        }

        /// <summary>
        /// <inheritdoc cref="IList.Insert"/>
        /// </summary>
        [ExcludeFromCodeCoverage]
        void IList.Insert(int index, object? value)
        {
            Insert(index, CastAndValidate(value));
        }

        [ExcludeFromCodeCoverage]
        [return: NotNull] // safe, but arbitrary. IList<T> has the exact same problem, but is not handled.
        private static T CastAndValidate(object? value)
        {
            // For a reference type, a null value fails this test, so null is rejected with
            // ArgumentException.
            if (value is T typedValue)
            {
                return typedValue;
            }

            throw new ArgumentException("Wrong type of value", nameof(value));
        }

        /// <summary>
        /// <inheritdoc cref="IList.IsFixedSize"/>
        /// </summary>
        [ExcludeFromCodeCoverage]
        bool IList.IsFixedSize => false;

        /// <summary>
        /// <inheritdoc cref="ICollection.IsSynchronized"/>
        /// </summary>
        [ExcludeFromCodeCoverage]
        bool ICollection.IsSynchronized => false;

        /// <summary>
        /// <inheritdoc cref="ICollection.SyncRoot"/>
        /// </summary>
        [ExcludeFromCodeCoverage]
        object ICollection.SyncRoot { get; } = new(); // `new()` is fine since it's not used

        [ExcludeFromCodeCoverage]
        void ICollection.CopyTo(Array array, int index)
        {
            // Only arrays of exactly type T[] are accepted. Other arrays throw here, even when
            // their elements could hold the items.
            if (array is not T[] typedArray)
            {
                throw new ArgumentException("Wrong type of value", nameof(array));
            }

            CopyTo(typedArray, index);
        }

        #endregion
    }
}
