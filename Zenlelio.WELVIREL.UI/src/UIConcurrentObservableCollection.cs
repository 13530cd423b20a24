using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// An observable collection class that provides thread-safe access and enables background thread
    /// changes of the collection without exceptions. Changes are applied and participate in collection change notifications
    /// a) only if a win32 user interface message loop for this collection is running (even in background thread)
    ///    or 
    /// b) the collection is accessed from within the UI thread
    /// c) the collection is given exclusive access by a call to GetBlockingAccessContext() or TryGetBlockingAccessContext()
    ///    and the returned IDisposable instance remains in memory (i.e. when disposing the context, previously
    ///    issued change actions are applied to the collection in addition
    /// To ensure thread safety, the class uses atomic and spinlock operations besides blocking access context logic.
    /// The implementation covers read-access operations by locks and write access operations by switching to "exclusive
    /// access mode" which results in blocking access for other threads until the exlusive access is revoked.
    /// </summary>
    /// <typeparam name="T">Generic type parameter of the collection.</typeparam>
    /// <remarks>
    /// <para>All public instance methods are thread safe and may be used from any thread without synchronization.</para>
    /// <para>All instance methods of this class throw UIExclusiveAccessException if locking fails due to unavailable access</para>
    /// <para>as collection, that wraps a complex work into a function call, that can be invoked on multiple thread,</para>
    /// <para>will automatically invoke user interaction and throw the mentioned exceptions for threads without exclusive</para>
    /// <para>collection access</para>
    /// </remarks>
    public class UIConcurrentObservableCollection<T>: IUIBlockingAccessContextHost, IUIConcurrentObservableCollection<T>
    {
        #region Fields
        ///<summary>
        ///Locking object used by all locking operations in this class.
        ///</summary>
        private readonly object _AccessContextLockObject = new object();
        private IUIBlockingAccessContext _AccessContext;
        private readonly List<T> _Items;
        private long _Count;
        private ConcurrentQueue<PendingAction> _PendingActions = new ConcurrentQueue<PendingAction>();
        private ConcurrentQueue<PendingNotification> _PendingNotifications = new ConcurrentQueue<PendingNotification>();
        private long _UpdateLockCounter;
        private IEqualityComparer<T> _ReferenceEqualityComparer;
        private IEnumerable<WeakReference<Object>> _LastResetItems;
        #endregion

        #region Blocking access context logic
        /// <summary>
        /// Tries synchronously to get a blocking access context. Returns null if context cannot be granted soon.
        /// Please note that it may take some time for collection to be updated with pending actions from other
        /// threads; because of that, collection getters can temporarily return outdated results.
        /// </summary>
        /// <returns>Return valid IDisposable instance if exclusive data access has soon been granted, null otherwise.</returns>
        /// <exception cref="System.TimeoutException">
        /// Thrown if blocking access thread is available but didn't answer request for access in a fixed
        /// time range.
        /// </exception>
        public IUIBlockingAccessContext TryGetBlockingAccessContext()
        {
            // A context is created only while none exists. This makes the field the single marker
            // of exclusive ownership.
            return LockHelpers.TryExecuteJob(_AccessContextLockObject,
                () => _AccessContext == null,
                () => _AccessContext = new AccessContext(this));
        }
        /// <summary>
        /// Synchronously gets a blocking access context. Exception is thrown if context cannot be granted soon.
        /// </summary>
        /// <returns>IDisposable instance.</returns>
        /// <exception cref="System.TimeoutException">
        /// Thrown if blocking access thread is available but didn't answer request for access in a fixed
        /// time range.
        /// </exception>
        public IUIBlockingAccessContext GetBlockingAccessContext()
        {
            return LockHelpers.ExecuteJobOrWaitCondition(_AccessContextLockObject,
                () => _AccessContext == null,
                () => _AccessContext = new AccessContext(this));
        }
        /// <summary>
        /// Synchronously gets a blocking access context. Exception is thrown if context cannot be granted soon.
        /// </summary>
        /// <param name="millisecondsTimeout">Timeout in milliseconds to be used to try granting access.</param>
        /// <returns>IDisposable instance.</returns>
        /// <exception cref="System.TimeoutException">
        /// Thrown if blocking access thread is available but didn't answer request for access in a fixed
        /// time range.
        /// </exception>
        public IUIBlockingAccessContext GetBlockingAccessContext(int millisecondsTimeout)
        {
            return LockHelpers.ExecuteJobOrWaitCondition(_AccessContextLockObject, millisecondsTimeout,
                () => _AccessContext == null,
                () => _AccessContext = new AccessContext(this));
        }
        /// <summary>
        /// Asynchronously gets a blocking access context. Exception is indirectly thrown if context cannot be granted soon.
        /// </summary>
        /// <returns>Task object that eventually returns a IDisposable instance.</returns>
        /// <exception cref="System.TimeoutException">
        /// Thrown if blocking access thread is available but didn't answer request for access in a fixed
        /// time range.
        /// </exception>
        public Task<IUIBlockingAccessContext> GetBlockingAccessContextAsync()
        {
            // The blocking wait runs on a pool thread, so the caller is not blocked. A timeout or
            // other failure shows up through the returned task.
            return Task.Run(new Func<IUIBlockingAccessContext>(GetBlockingAccessContext));
        }
        /// <summary>
        /// Asynchronously gets a blocking access context. Exception is indirectly thrown if context cannot be granted soon.
        /// </summary>
        /// <param name="millisecondsTimeout">Timeout in milliseconds to be used to try granting access.</param>
        /// <returns>Task object that eventually returns a IDisposable instance.</returns>
        /// <exception cref="System.TimeoutException">
        /// Thrown if blocking access thread is available but didn't answer request for access in a fixed
        /// time range.
        /// </exception>
        public Task<IUIBlockingAccessContext> GetBlockingAccessContextAsync(int millisecondsTimeout)
        {
            return Task.Run(() => GetBlockingAccessContext(millisecondsTimeout));
        }
        /// <summary>
        /// Checks whether the current thread has access to the observable collection. The collection which lives in
        /// client thread and enables the collection to changes from a worker thread temporarily blocking the collection
        /// during worker updates. The function works only if there is an active user interface message loop. I.e. the
        /// calling thread itself or another worker thread invokes DispatcherFrame.PushFrame.
        /// </summary>
        public bool CheckAccess()
        {
            int associatedThreadId;
            lock (_AccessContextLockObject)
            {
                if (_AccessContext?.IsValid == true)
                {
                    associatedThreadId = _AccessContext.AssociatedThreadId;
                }
                else
                {
                    associatedThreadId = 0;
                }
            }
            // A thread id of 0 means no valid owner, so every thread is counted as having access
            // until a context binds a thread.
            return associatedThreadId == 0 || associatedThreadId == Thread.CurrentThread.ManagedThreadId;
        }
        /// <summary>
        /// Tries returning blocking access to the caller. Optionally returns context to dispose. Returns true if blocking
        /// access is in place for current thread, false otherwise.
        /// </summary>
        /// <param name="contextToDispose">Outputs context to dispose if not null.</param>
        private Boolean TryGetBlockingAccess(out IDisposable contextToDispose)
        {
            var lockTaken = false;
            contextToDispose = null;
            // The check and the creation of a context happen under the same lock, so two threads
            // cannot both see no context and both create one.
            lock (_AccessContextLockObject)
            {
                // If context is instantiated and valid, we use that to get access (if thread is already associated).
                if (_AccessContext?.IsValid == true)
                {
                    // A valid context held by another thread means access is denied here. The
                    // caller then either queues the change or throws.
                    lockTaken = _AccessContext.AssociatedThreadId == Thread.CurrentThread.ManagedThreadId;
                }
                // If context is either null or not valid, we instantiate a new context if possible.
                else
                {
                    // TryGetBlockingAccessContext takes the same lock again. This is allowed
                    // because Monitor locks are re-entrant on the same thread.
                    var context = TryGetBlockingAccessContext();
                    if (context != null)
                    {
                        context.AssociateThread();
                        contextToDispose = context;
                        lockTaken = true;
                    }
                }
            }
            return lockTaken;
        }
        /// <summary>
        /// Gets blocking access to the caller. Optionally returns disposable context to dispose. Throws
        /// UIExclusiveAccessException if blocking access is not in place for current thread.
        /// </summary>
        /// <param name="contextToDispose">Outputs context to dispose if not null.</param>
        private void TryGetBlockingAccessOrThrowException(out IDisposable contextToDispose)
        {
            if (!TryGetBlockingAccess(out contextToDispose))
            {
                throw new UIExclusiveAccessException("blocking access context", null);
            }
        }
        /// <summary>
        /// Gaining a context applies the queued actions first, so the thread that now owns the list
        /// never sees it without changes that were already counted.
        /// </summary>
        void IUIBlockingAccessContextHost.AccessContextAssociated(IUIBlockingAccessContext accessContext)
        {
            ApplyPendingActions();
        }
        void IUIBlockingAccessContextHost.AccessContextDissociated(IUIBlockingAccessContext accessContext)
        {
        }
        void IUIBlockingAccessContextHost.AccessContextDisposed(IUIBlockingAccessContext accessContext)
        {
            // The context is cleared only if the one being disposed is still the current one. A
            // late dispose of an old context then cannot drop a newer owner. Waiters are released
            // by the changed wait condition.
            LockHelpers.ExecuteJobAndChangeWaitCondition(_AccessContextLockObject,
                () => accessContext == _AccessContext,
                () => _AccessContext = null);
        }
        #endregion

        #region Public API
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public UIConcurrentObservableCollection()
        {
            this._Items = new List<T>();
        }

        /// <summary>
        /// Constructor copying the items of the specified collection.
        /// </summary>
        /// <param name="collection">The collection whose items are copied.</param>
        public UIConcurrentObservableCollection(IEnumerable<T> collection)
        {
            this._Items = new List<T>(collection);
            this._Count = this._Items.Count;
        }

        /// <summary>
        /// Disposes the collection thread safely.
        /// </summary>
        public void Dispose()
        {
            // The counters are reset before the list is cleared. A concurrent caller may already
            // be inside an operation and can still see items.
            InterlockedHelpers.ExchangeLongThreadSafe(ref _Count, 0);
            InterlockedHelpers.ExchangeLongThreadSafe(ref _UpdateLockCounter, 0);
            _Items.Clear();
            _PendingActions = new ConcurrentQueue<PendingAction>();
            _PendingNotifications = new ConcurrentQueue<PendingNotification>();
            if (this._AccessContext?.IsValid == true)
            {
                _AccessContext?.Dispose();
            }
            _AccessContext = null;
        }

        /// <summary>
        /// Locks any notification for this collection from being generated to allow bulk changes.
        /// If multiple changes happen, the notifications are generated at time, the collection
        /// is unlocked from updates.
        /// </summary>
        public void LockUpdate() => InterlockedHelpers.AddLongThreadSafe(ref _UpdateLockCounter, 1);

        /// <summary>
        /// Unlocks notification updates. Changes applied to the collection missing notification until
        /// the moment to unlock the collection will impact the collection starting with next change
        /// method invocation. Collection change notification will be generated only if the lock counter
        /// of the collection's internal update lock reaches zero.
        /// </summary>
        public void UnlockUpdate()
        {
            // The counter is decremented first, and notifications are flushed only when it reaches
            // exactly zero. With nested LockUpdate calls, only the outermost UnlockUpdate raises
            // events.
            var loadedCounter = InterlockedHelpers.AddLongThreadSafe(ref _UpdateLockCounter, -1);
            // An extra UnlockUpdate would push the counter below zero. It is reset to zero, but
            // loadedCounter keeps the negative value, so that call raises nothing.
            if (loadedCounter < 0)
            {
                InterlockedHelpers.ExchangeLongThreadSafe(ref _UpdateLockCounter, 0);
            }
            if (loadedCounter == 0 && !_PendingNotifications.IsEmpty)
            {
                var properties = new List<PendingNotification>();
                var collectionActions = new List<PendingNotification>();
                while (!_PendingNotifications.IsEmpty)
                {
                    if (_PendingNotifications.TryDequeue(out var pendingNotification))
                    {
                        // Notifications are split by type because property and collection
                        // notifications are merged in different ways. Any other type of EventArgs
                        // in the queue stops the flush with an exception, and the notifications
                        // already dequeued are lost.
                        if (pendingNotification.Args is PropertyChangedEventArgs)
                        {
                            properties.Add(pendingNotification);
                        }
                        else if (pendingNotification.Args is NotifyCollectionChangedEventArgs)
                        {
                            collectionActions.Add(pendingNotification);
                        }
                        else
                        {
                            throw new NotSupportedException("Other types of notifications are not supported.");
                        }
                    }
                }
                // Property notifications are raised before collection notifications, with
                // duplicates removed by name, so Count fires once for any number of queued
                // changes.
                if (properties.Count > 0)
                {
                    GeneratePropertyChangedNotifications(properties, OnPropertyChanged);
                }
                // A single collection notification is raised unchanged. Merging is worth doing
                // only when there are two or more.
                if (collectionActions.Count > 1)
                {
                    // Optimal case: Bulk update
                    if (AreResetActionsAllowed && ForceResetAction)
                    {
                        // When a reset is forced, every queued collection notification becomes one
                        // Reset. The items it carries are those removed, replaced or carried by
                        // earlier resets.
                        collectionActions = ConvertToResetNotification(collectionActions, AreRangeActionsAllowed,
                            ref _ReferenceEqualityComparer);
                    }
                    else if (collectionActions.Count > 1)
                    {
                        // After here, we are in the case to generate a reset (ForceResetActions is false) or range
                        // notification (AreResetActionsAllowed is false) or range/item-wise notifications (both false)
                        if ((!AreResetActionsAllowed || !ForceResetAction))
                        {
                            // Range merging runs first. If it still leaves more than one
                            // notification and resets are allowed, those are folded into a single
                            // Reset.
                            if (collectionActions.Count > 1 && AreRangeActionsAllowed)
                            {
                                // Because range actions are allowed, we want to have range actions when applicable.
                                collectionActions = ConvertToRangeNotifications(collectionActions,
                                    ref _ReferenceEqualityComparer);
                            }
                            // Finally, if ranges are not allowed but resets, we generate these.
                            if (collectionActions.Count > 1 && AreResetActionsAllowed)
                            {
                                collectionActions = ConvertToResetNotification(collectionActions, AreRangeActionsAllowed,
                                    ref _ReferenceEqualityComparer);
                            }
                        }
                    }
                }
                // The target synchronization context is read once for the whole batch and passed
                // down. getAgainSynchronizationContext is false, so it is not looked up again for
                // each notification. A null context means the events are raised on the current
                // thread.
                SynchronizationContext synchronizationContext = null;
                lock (_AccessContextLockObject)
                {
                    if (_AccessContext is AccessContext accessContext && accessContext.IsValid)
                    {
                        synchronizationContext = accessContext.SynchronizationContext;
                    }
                }
                foreach (var collectionAction in collectionActions)
                {
                    // Ignore potential invariance of previous PropertyChangedEventArgs
                    OnCollectionChanged((NotifyCollectionChangedEventArgs) collectionAction.Args,
                        collectionAction.ResetItems, synchronizationContext, false);
                }
            }
        }

        /// <summary>
        /// Raises all pending notifications regardless of the update lock and restores the
        /// lock counter afterwards.
        /// </summary>
        public void ForceUpdate()
        {
            // The counter is set to 1 so that the UnlockUpdate below brings it to zero and
            // flushes. The earlier nesting depth is then put back, so an outer
            // LockUpdate/UnlockUpdate pair stays balanced.
            var loadedCounter = InterlockedHelpers.ExchangeLongThreadSafe(ref _UpdateLockCounter, 1);
            UnlockUpdate();
            InterlockedHelpers.ExchangeLongThreadSafe(ref _UpdateLockCounter, loadedCounter);
        }

        /// <summary>
        /// Determines if the current collection is locked temporarily from updates.
        /// </summary>
        public bool IsUpdateLocked => InterlockedHelpers.GetLongThreadSafe(ref _UpdateLockCounter) != 0;

        /// <summary>
        /// Determines whether to allow range notifications in the collection.
        /// </summary>
        public bool AreRangeActionsAllowed { get; set; } = true;

        /// <summary>
        /// Determines whether to allow reset notifications in the collection.
        /// </summary>
        public bool AreResetActionsAllowed { get; set; } = true;

        /// <summary>
        /// Determines whether to force reset change notifications instead of other ones, which
        /// improves performance on heavy updates in UI in general.
        /// </summary>
        public bool ForceResetAction { get; set; }

        /// <summary>
        /// Gets the number of items in the collection.
        /// </summary>
        public Int32 Count => (Int32)InterlockedHelpers.GetLongThreadSafe(ref _Count);

        /// <summary>
        /// Gets an item at given index.
        /// </summary>
        /// <param name="index">Index of the item to access within the collection.</param>
        /// <returns>Item at given index.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The index is out of range.</exception>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access.</exception>
        public T this[int index]
        {
            get
            {
                // The index is checked against _Count, which already includes queued changes. It
                // can therefore pass here, and the List indexer still checks it after the queued
                // actions are applied.
                if (index < 0 || index >= InterlockedHelpers.GetLongThreadSafe(ref _Count))
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                TryGetBlockingAccessOrThrowException(out IDisposable disposable);
                try
                {
                    ApplyPendingActions();
                    return _Items[index];
                }
                finally
                {
                    // The context is disposed before returning. A disposed context is only ever
                    // created by this call, so a context the thread already held stays in place.
                    disposable?.Dispose();
                }
            }
            set
            {
                if (index < 0 || index >= InterlockedHelpers.GetLongThreadSafe(ref _Count))
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                // This thread gets no access, so the replace is queued and a Reset is raised. A
                // precise Replace notification would need the old item, which is only known once
                // the queue is applied.
                if (TryGetBlockingAccess(out IDisposable disposable))
                {
                    T oldItem;
                    try
                    {
                        ApplyPendingActions();
                        oldItem = _Items[index];
                        _Items[index] = value;
                    }
                    finally
                    {
                        disposable?.Dispose();
                    }
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        value,
                        oldItem, index));
                }
                else if (AreResetActionsAllowed)
                {
                    AddReplacePendingAction(index, value);
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
                else
                {
                    throw new UIExclusiveAccessException("collection", "[] is not supported from threads" +
                                                                       " without exclusive access to the" +
                                                                       " collection with deactivated Reset" +
                                                                       " actions.");
                }
            }
        }

        /// <summary>
        /// Gets access to the last reset items within a collection changed notification event invocation.
        /// </summary>
        public IEnumerable<WeakReference<Object>> LastResetItems
        {
            get => InterlockedHelpers.GetObjectThreadSafe(ref _LastResetItems);
            set => InterlockedHelpers.ExchangeObjectThreadSafe(ref _LastResetItems, value);
        }

        /// <summary>
        /// Adds the specified item to the collection.
        /// </summary>
        /// <param name="item">The item to add.</param>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access.</exception>
        public void Add(T item)
        {
            if (TryGetBlockingAccess(out IDisposable disposable))
            {
                ApplyPendingActions();
                _Items.Add(item);

                // Access is given up before events are raised. Handlers may run on another thread
                // through Send, and that thread would otherwise be locked out while this one
                // waits.
                disposable?.Dispose();
            }
            else
            {
                AddAddPendingAction(item);
            }
            // _Count changes on both paths. A queued add is therefore visible in Count straight
            // away, before _Items holds the item.
            InterlockedHelpers.AddLongThreadSafe(ref _Count, 1);
            OnPropertyChanged(nameof(Count));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
        }

        /// <summary>
        /// Inserts an item at specified location into the collection.
        /// </summary>
        /// <param name="index">The index to insert the item at.</param>
        /// <param name="item">The item to insert at given location.</param>
        /// <exception cref="ArgumentOutOfRangeException">The index is out of range.</exception>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access.</exception>
        public void Insert(int index, T item)
        {
            if (index < 0 || index > InterlockedHelpers.GetLongThreadSafe(ref _Count))
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            if (TryGetBlockingAccess(out IDisposable disposable))
            {
                try
                {
                    ApplyPendingActions();
                    _Items.Insert(index, item);
                }
                finally
                {
                    disposable?.Dispose();
                }
            }
            else
            {
                AddInsertPendingAction(index, item);
            }
            InterlockedHelpers.AddLongThreadSafe(ref _Count, 1);
            OnPropertyChanged(nameof(Count));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        /// <returns>True if removal was successful, false otherwise.</returns>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access.</exception>
        public bool Remove(T item)
        {
            var success = false;
            // When Count is zero, nothing is done and false is returned. No access is requested
            // and no exception is thrown.
            if (InterlockedHelpers.GetLongThreadSafe(ref _Count) > 0)
            {
                // Removing by value cannot be queued, because the position of the item is unknown
                // until the queue is applied. Without access this always throws.
                if (!TryGetBlockingAccess(out var context))
                {
                    throw new UIExclusiveAccessException("collection", "Remove is not supported from threads" +
                                                                       " without exclusive access.");
                }
                ApplyPendingActions();
                if (_Items.Remove(item))
                {
                    InterlockedHelpers.AddLongThreadSafe(ref _Count, -1);
                    OnPropertyChanged(nameof(Count));
                    success = true;
                }
                // The context is disposed only after _Items has been changed and counted.
                context?.Dispose();
                if (success)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
                }
            }
            return success;
        }

        /// <summary>
        /// Removes an item from the collection at given position.
        /// </summary>
        /// <param name="index">The index of the item to remove from the collection.</param>
        /// <exception cref="ArgumentOutOfRangeException">The index is out of range.</exception>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access and Reset actions are not
        /// allowed in given context.</exception>
        public void RemoveAt(int index)
        {
            if (index < 0 || index >= InterlockedHelpers.GetLongThreadSafe(ref _Count))
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            if (TryGetBlockingAccess(out IDisposable disposable))
            {
                T item;
                try
                {
                    ApplyPendingActions();
                    item = _Items[index];
                    _Items.RemoveAt(index);
                }
                finally
                {
                    disposable?.Dispose();
                }
                InterlockedHelpers.AddLongThreadSafe(ref _Count, -1);
                OnPropertyChanged(nameof(Count));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            }
            else
            {
                // A queued index remove can only be announced as Reset, because the removed item
                // is not known yet. With resets turned off, it cannot be announced at all and
                // throws.
                if (AreResetActionsAllowed)
                {
                    AddRemovePendingAction(index, 1);
                    InterlockedHelpers.AddLongThreadSafe(ref _Count, -1);
                    OnPropertyChanged(nameof(Count));
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
                else
                {
                    throw new UIExclusiveAccessException("collection", "RemoveAt is not supported from threads" +
                                                                       " without exclusive access to the" +
                                                                       " collection with deactivated Reset" +
                                                                       " actions.");
                }
            }
        }

        /// <summary>
        /// Clears the collection of all items. If called from multiple threads with different states
        /// synchronization, this operation affects synchronization state of the collection if thread
        /// does not have exclusive data access.
        /// </summary>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access and Reset actions are not
        /// allowed in given context.</exception>
        public void Clear()
        {
            if (InterlockedHelpers.GetLongThreadSafe(ref _Count) > 0)
            {
                if (TryGetBlockingAccess(out IDisposable disposable))
                {
                    ApplyPendingActions();
                    if (AreResetActionsAllowed)
                    {
                        // Weak references to the cleared items are kept, so Reset handlers can
                        // read them through LastResetItems without keeping the items alive.
                        var lastResetItems = _Items.Select(item => new WeakReference<Object>(item)).ToArray();
                        _Items.Clear();
                        disposable?.Dispose();
                        // Count is raised only if it really changed. Another thread may have set
                        // it to zero already.
                        if (InterlockedHelpers.ExchangeLongThreadSafe(ref _Count, 0) != 0)
                        {
                            OnPropertyChanged(nameof(Count));
                        }
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset),
                            lastResetItems);
                    }
                    else
                    {
                        var itemsClone = _Items.ToList();
                        _Items.Clear();
                        disposable?.Dispose();
                        if (InterlockedHelpers.ExchangeLongThreadSafe(ref _Count, 0) != 0)
                        {
                            OnPropertyChanged(nameof(Count));
                        }
                        if (AreRangeActionsAllowed)
                        {
                            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, itemsClone));
                        }
                        else
                        {
                            foreach (var item in itemsClone)
                            {
                                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
                            }
                        }
                    }
                }
                else
                {
                    if (AreResetActionsAllowed)
                    {
                        // Without access, Count drops to zero at once, while the list is emptied
                        // only when the clear action is applied later.
                        if (InterlockedHelpers.ExchangeLongThreadSafe(ref _Count, 0) != 0)
                        {
                            OnPropertyChanged(nameof(Count));
                        }
                        AddClearPendingAction();
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    }
                    else
                    {
                        throw new UIExclusiveAccessException("collection", "Clear is not supported from threads" +
                                                                           " without exclusive access to the" +
                                                                           " collection with deactivated Reset" +
                                                                           " actions.");
                    }
                }
            }
        }

        /// <summary>
        /// Adds the elements of the specified collection to the end of the UIObservableCollection.
        /// </summary>
        /// <param name="collection">The collection whose elements should be added to the end of the UIObservableCollection.
        /// The collection itself cannot be null, but it can contain elements that are null, if type T is a reference type.
        /// </param>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access and Range actions are not
        /// allowed in given context.</exception>
        public void AddRange(IEnumerable<T> collection)
        {
            // A non-generic IList that also implements IList<T> is used as it is. Any other input
            // is copied once with ToList, so it is enumerated only once. A null input stays null
            // and is rejected below.
            var convertedCollection = collection as IList as IList<T> ?? collection?.ToList();
            if (convertedCollection == null)
            {
                throw new ArgumentNullException(nameof(collection) + " is null.");
            }
            var count = convertedCollection.Count;
            if (count == 0)
            {
                return;
            }
            T[] itemsArray = null;
            if (TryGetBlockingAccess(out IDisposable disposable))
            {
                ApplyPendingActions();

                _Items.AddRange(convertedCollection);

                disposable?.Dispose();

            }
            else
            {
                // The items are copied to an array when queued, so later changes to the caller's
                // list cannot alter the queued action. The same array is used as the event
                // payload.
                AddAddPendingAction(itemsArray = convertedCollection.ToArray());
            }
            
            InterlockedHelpers.AddLongThreadSafe(ref _Count, count);
            OnPropertyChanged(nameof(Count));
            // A batch of one is raised as a single Add. Larger batches become one range Add, or a
            // Reset if ranges are off, or one Add per item if both are off.
            if (count > 1 && AreRangeActionsAllowed)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)itemsArray ?? convertedCollection.ToList()));
            }
            else if (count > 1 && AreResetActionsAllowed)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            else
            {
                for (var i = 0; i < count; i++)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, convertedCollection[i]));
                }
            }
        }

        /// <summary>
        /// Inserts the elements of a collection into the UIObservableCollection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which the new elements should be inserted.</param>
        /// <param name="collection">The collection whose elements should be inserted into the UIObservableCollection.
        /// The collection itself cannot be null, but it can contain elements that are null, if type T is a reference type.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">Index is smaller than 0 or larger than current count,
        /// i.e. it does not denote a valid index in the current collection.</exception>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access and Range actions are not
        /// allowed in given context.</exception>
        public void InsertRange(int index, IEnumerable<T> collection)
        {
            if (index < 0 || index > InterlockedHelpers.GetLongThreadSafe(ref _Count))
            {
                throw new ArgumentOutOfRangeException("index is out of range.");
            }
            // Checks here are the same as in AddRange. The index is checked against _Count, which
            // counts queued changes.
            var convertedCollection = collection as IList as IList<T> ?? collection?.ToList();
            if (convertedCollection == null)
            {
                throw new ArgumentNullException(nameof(collection) + " is null.");
            }
            var count = convertedCollection.Count;
            if (count == 0)
            {
                return;
            }
            T[] itemsArray = null;
            if (TryGetBlockingAccess(out IDisposable disposable))
            {
                try
                {
                    ApplyPendingActions();

                    _Items.InsertRange(index, convertedCollection);
                }
                finally
                {
                    disposable?.Dispose();
                }
            }
            else
            {
                AddInsertPendingAction(index, itemsArray = convertedCollection.ToArray());
            }
            
            InterlockedHelpers.AddLongThreadSafe(ref _Count, count);
            OnPropertyChanged(nameof(Count));
            if (count > 1 && AreRangeActionsAllowed)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)itemsArray ?? convertedCollection.ToList(), index));
            }
            else if (count > 1 && AreResetActionsAllowed)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            else
            {
                for (var i = 0; i < count; i++)
                {
                    // The per-item Add notifications carry increasing positions, index + i, which
                    // match the order the items were inserted.
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, convertedCollection[i], index + i));
                }
            }
        }

        /// <summary>
        /// Removes the first occurrence of each item in the specified collection from the UIObservableCollection.
        /// </summary>
        /// <param name="collection">The collection whose elements to remove from the UIObservableCollection.
        /// The collection itself cannot be null, but it can contain elements that are null, if type T is a reference type.
        /// </param>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access and Range actions are not
        /// allowed in given context.</exception>
        public void RemoveRange(IEnumerable<T> collection)
        {
            var convertedCollection = collection as IList as IList<T> ?? collection?.ToList();
            if (convertedCollection == null)
            {
                throw new ArgumentNullException(nameof(collection) + " is null.");
            }
            var count = convertedCollection.Count;
            if (count == 0)
            {
                return;
            }
            // Only items that were actually found are reported as removed. An item listed twice is
            // removed twice if the list holds it twice.
            var removedItems = new List<T>();
            if (!TryGetBlockingAccess(out IDisposable disposable))
            {
                throw new UIExclusiveAccessException("collection", "RemoveRange with given items to remove is" +
                                                                   " not supported from threads" +
                                                                   " without exclusive access.");
            }
            ApplyPendingActions();
            foreach (var item in convertedCollection)
            {
                if (_Items.Remove(item))
                {
                    removedItems.Add(item);
                }
            }
            // _Count goes down by the number of items really removed, not by the number asked for.
            InterlockedHelpers.AddLongThreadSafe(ref _Count, -removedItems.Count);
            OnPropertyChanged(nameof(Count));

            disposable?.Dispose();

            // The choice of notification uses the requested count, not the removed count. A range
            // or Reset notification can therefore carry no items at all.
            if (count > 1 && AreRangeActionsAllowed)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItems));
            }
            else if (count > 1 && AreResetActionsAllowed)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset),
                    removedItems.Select(item => new WeakReference<Object>(item)).ToArray());
            }
            else
            {
                foreach (var item in removedItems)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
                }
            }
        }

        /// <summary>
        /// Removes a range of elements from collection.
        /// </summary>
        /// <param name="index">Index to start removing elements.</param>
        /// <param name="count">Number of elements to remove.</param>
        /// <exception cref="ArgumentOutOfRangeException">Index or count are outside the valid range.</exception>
        /// <exception cref="ArgumentException">Range of elements, denoted by parameters index and count,
        /// are not valid in current state of the collection.</exception>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access and Range actions are not
        /// allowed in given context.</exception>
        public void RemoveRange(int index, int count)
        {
            var loadedCount = InterlockedHelpers.GetLongThreadSafe(ref _Count);
            // If index is inside the list and count is at least 1, then index + count can still go
            // past the end. This is checked separately below; for Count = 5, index 3 and count 3
            // are each accepted, but 3 + 3 = 6 is rejected.
            if (index < 0 || index >= loadedCount)
            {
                throw new ArgumentOutOfRangeException(nameof(index) + " is out of range.");
            }
            if (count <= 0 || count > loadedCount)
            {
                throw new ArgumentOutOfRangeException(nameof(count) + " is out of range.");
            }
            if (index + count > loadedCount)
            {
                throw new ArgumentException("index and count do not denote a valid range of elements.");
            }
            if (TryGetBlockingAccess(out IDisposable disposable))
            {
                List<T> removedItems;
                try
                {
                    ApplyPendingActions();
                    removedItems = _Items.GetRange(index, count);
                    _Items.RemoveRange(index, count);
                }
                finally
                {
                    disposable?.Dispose();
                }
                InterlockedHelpers.AddLongThreadSafe(ref _Count, -count);
                OnPropertyChanged(nameof(Count));
                if (count > 1 && AreRangeActionsAllowed)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList) removedItems, index));
                }
                else if (count > 1 && AreResetActionsAllowed)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset),
                        removedItems.Select(item => new WeakReference<Object>(item)).ToArray());
                }
                else
                {
                    // Removes are announced from the last index to the first, so each reported
                    // index is still valid when a listener applies it. For index 2 and count 3,
                    // the order is 4, 3, 2.
                    for (var i = count - 1; i >= 0; i--)
                    {
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItems[i], index + i));
                    }
                }
            }
            else
            {
                if (AreResetActionsAllowed)
                {
                    AddRemovePendingAction(index, count);
                    InterlockedHelpers.AddLongThreadSafe(ref _Count, -count);
                    OnPropertyChanged(nameof(Count));
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
                else
                {
                    throw new UIExclusiveAccessException("collection", "RemoveRange is not supported from threads" +
                                                                       " without exclusive access to the" +
                                                                       " collection with deactivated Reset" +
                                                                       " actions.");
                }
            }
        }

        /// <summary>
        /// Determines whether an element is in the collection.
        /// </summary>
        /// <param name="item">The object to locate in the collection.</param>
        /// <returns>true if item is found in the collection; otherwise, false</returns>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access.</exception>
        public bool Contains(T item)
        {
            TryGetBlockingAccessOrThrowException(out IDisposable disposable);
            ApplyPendingActions();
            var result = _Items.Contains(item);
            disposable?.Dispose();
            return result;
        }

        /// <summary>
        /// Searches for the specified object and returns the zero-based index of the first occurrence within the entire collection.
        /// </summary>
        /// <param name="item">The object to locate in the collection.</param>
        /// <returns>The zero-based index of the first occurrence of item within the entire UIObservableCollection,
        /// if found; otherwise, –1.</returns>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access.</exception>
        public int IndexOf(T item)
        {
            TryGetBlockingAccessOrThrowException(out IDisposable disposable);
            ApplyPendingActions();
            var result = _Items.IndexOf(item);
            disposable?.Dispose();
            return result;
        }

        /// <summary>
        /// Copies the elements of the UIObservableCollection to an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from
        /// UIObservableCollection. The Array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access.</exception>
        public void CopyTo(T[] array, int arrayIndex)
        {
            TryGetBlockingAccessOrThrowException(out IDisposable disposable);
            ApplyPendingActions();
            // The copy is shortened to the room left in the array, so a short target array gets a
            // partial copy with no error. A negative arrayIndex is not caught here.
            _Items.CopyTo(0, array, arrayIndex, Math.Min(_Items.Count, array.Length - arrayIndex));
            disposable?.Dispose();
        }

        /// <summary>
        /// Copies the elements of the UIObservableCollection to a new Array.
        /// </summary>
        /// <returns>An array containing copies of the elements of the UIObservableCollection.</returns>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access.</exception>
        public T[] ToArray()
        {
            TryGetBlockingAccessOrThrowException(out IDisposable disposable);
            ApplyPendingActions();
            var result = _Items.ToArray();
            disposable?.Dispose();
            return result;
        }

        /// <summary>
        /// Creates a list from the items in the collection.
        /// </summary>
        /// <returns>List containing all items in the collection.</returns>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access.</exception>
        public List<T> ToList()
        {
            TryGetBlockingAccessOrThrowException(out IDisposable disposable);
            ApplyPendingActions();
            var result = new List<T>(_Items);
            disposable?.Dispose();
            return result;
        }
        
        /// <summary>
        /// Creates a new Enumerator that enumerates a copy of the collection.
        /// </summary>
        /// <returns>Enumerates a copy of the collection.</returns>
        /// <exception cref="UIExclusiveAccessException">There is no exclusive data access.</exception>
        public IEnumerator<T> GetEnumerator() => this.ToList().GetEnumerator();
        
        #region IProducerConsumerCollection<T>
        public bool TryAdd(T item)
        {
            Add(item);
            return true;
        }
        
        /// <summary>
        /// Tries taking the first item from the collection and removes it. If the current thread has no
        /// blocking access, it waits for a blocking access context.
        /// </summary>
        /// <param name="item">If this function returns true, this property determines the item, which was taken from the
        /// collection.</param>
        /// <returns>True if an item was taken from the collection, false otherwise.</returns>
        public bool TryTake(out T item)
        {
            var result = false;
            item = default;
            if (InterlockedHelpers.GetLongThreadSafe(ref _Count) > 0)
            {
                // Unlike the other methods, this one waits for access instead of failing or
                // queuing. GetBlockingAccessContext waits until the current owner releases.
                if (!TryGetBlockingAccess(out IDisposable disposable))
                {
                    disposable = GetBlockingAccessContext();
                }
                ApplyPendingActions();
                // _Count may say there are items while the list is empty once the queue is
                // applied, for example after a queued clear. The list is checked again here, and
                // false is returned.
                if (_Items.Count > 0)
                {
                    item = _Items[0];
                    _Items.RemoveAt(0);

                    // The context is disposed early here so that no access is held while events
                    // are raised. The dispose below then runs a second time on the same context.
                    disposable?.Dispose();

                    InterlockedHelpers.AddLongThreadSafe(ref _Count, -1);
                    OnPropertyChanged(nameof(Count));
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                        item, 0));
                    result = true;
                }
                disposable?.Dispose();
            }
            return result;
        } 
        #endregion

        #region Synchronization helpers
        /// <summary>
        /// This returns the inner list itself, after the context has been released. The caller gets
        /// the live storage with no protection.
        /// </summary>
        internal List<T> ToListUnsafe()
        {
            TryGetBlockingAccessOrThrowException(out IDisposable disposable);
            ApplyPendingActions();
            disposable?.Dispose();
            return _Items;
        }
        #endregion

        #region Helper methods
        internal static void GeneratePropertyChangedNotifications(IList<PendingNotification> notifications,
            Action<string> onPropertyChanged)
        {
            // A HashSet removes repeated property names, and null or blank names are skipped. Each
            // property is raised once, in set order.
            var propertyNames = new HashSet<string>(notifications.Select(notification =>
                    ((PropertyChangedEventArgs) notification.Args).PropertyName)
                .Where(name => !string.IsNullOrWhiteSpace(name)));
            foreach (var name in propertyNames)
            {
                onPropertyChanged.Invoke(name);
            }
        }
        /// <summary>
        /// Every collection notification is folded into one Reset. Removed, replaced and earlier
        /// reset items are gathered by reference identity, so an item seen twice is listed once.
        /// Add notifications add nothing.
        /// </summary>
        internal static List<PendingNotification> ConvertToResetNotification(List<PendingNotification> notifications,
            bool areRangeActionsAllowed, ref IEqualityComparer<T> referenceEqualityComparer)
        {
            HashSet<T> differentItems = null;
            foreach (var rawNotification in notifications)
            {
                var notification = (NotifyCollectionChangedEventArgs) rawNotification.Args;
                switch (notification.Action)
                {
                    case NotifyCollectionChangedAction.Remove:
                    case NotifyCollectionChangedAction.Replace:
                        if (notification.OldItems?.Count > 0)
                        {
                            foreach (var oldItem in notification.OldItems)
                            {
                                if (oldItem is T convertedItem)
                                {
                                    // The shared comparer is created once and stored through the
                                    // ref parameter, so later merges use the same instance.
                                    differentItems ??= new HashSet<T>(referenceEqualityComparer ??= new ReferenceEqualityComparer());
                                    differentItems.Add(convertedItem);
                                }
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        if (rawNotification.ResetItems != null)
                        {
                            foreach (var item in rawNotification.ResetItems)
                            {
                                // Items that have already been collected are skipped without an
                                // error.
                                if (item.TryGetTarget(out var target) &&  target is T convertedItem)
                                {
                                    differentItems ??= new HashSet<T>(referenceEqualityComparer ??= new ReferenceEqualityComparer());
                                    differentItems.Add(convertedItem);
                                }
                            }
                        }
                        break;
                }
            }
            WeakReference<Object>[] resetItems = null;
            if (differentItems?.Count > 0)
            {
                var index = 0;
                resetItems = new WeakReference<Object>[differentItems.Count];
                foreach (var differentItem in differentItems)
                {
                    resetItems[index++] = new WeakReference<Object>(differentItem);
                }
            }
            return new List<PendingNotification> {new PendingNotification(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), resetItems)};
        }
        /// <summary>
        /// Neighbouring notifications of the same action are merged into ranges, walking the list
        /// in order. An Add at 3 followed by an Add at 4 becomes one Add of two items at 3. Any
        /// Reset in the list makes the whole input come back unchanged.
        /// </summary>
        internal static List<PendingNotification> ConvertToRangeNotifications(
            List<PendingNotification> notifications, ref IEqualityComparer<T> referenceEqualityComparer)
        {
            List<T> newItems = null;
            List<T> oldItems = null;
            NotifyCollectionChangedEventArgs firstNotification = null;
            var startingIndex = -1;
            var lastIndex = notifications.Count - 1;
            var convertedNotifications = new List<PendingNotification>();
            for (var i = 0; i < notifications.Count; i++)
            {
                var notification = (NotifyCollectionChangedEventArgs) notifications[i].Args;
                if (firstNotification == null)
                {
                    firstNotification = notification;
                }
                switch (notification.Action)
                {
                    case NotifyCollectionChangedAction.Reset:
                        return notifications;
                    case NotifyCollectionChangedAction.Add:
                        newItems ??= new List<T>();
                        // A notification at a higher index is appended to the range. One at the
                        // same or a lower index is put in front and moves the start down. An Add
                        // at 5 followed by an Add at 5 gives [second, first] at 5.
                        if (startingIndex < 0 || startingIndex < notification.NewStartingIndex)
                        {
                            newItems.AddRange(notification.NewItems.Cast<T>());
                            if (startingIndex < 0)
                            {
                                startingIndex = notification.NewStartingIndex;
                            }
                        }
                        else
                        {
                            newItems.InsertRange(0, notification.NewItems.Cast<T>());
                            startingIndex = notification.NewStartingIndex;
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        newItems ??= new List<T>();
                        oldItems ??= new List<T>();
                        if (startingIndex < 0 || startingIndex < notification.OldStartingIndex)
                        {
                            newItems.AddRange(notification.NewItems.Cast<T>());
                            oldItems.AddRange(notification.OldItems.Cast<T>());
                            if (startingIndex < 0)
                            {
                                startingIndex = notification.OldStartingIndex;
                            }
                        }
                        else
                        {
                            newItems.InsertRange(0, notification.NewItems.Cast<T>());
                            oldItems.InsertRange(0, notification.OldItems.Cast<T>());
                            startingIndex = notification.OldStartingIndex;
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        oldItems ??= new List<T>();
                        if (startingIndex < 0 || startingIndex <= notification.OldStartingIndex)
                        {
                            oldItems.AddRange(notification.OldItems.Cast<T>());
                            if (startingIndex < 0)
                            {
                                startingIndex = notification.OldStartingIndex;
                            }
                        }
                        else
                        {
                            oldItems.InsertRange(0, notification.OldItems.Cast<T>());
                            startingIndex = notification.OldStartingIndex;
                        }
                        break;
                }
                // After each notification, the range is closed if the next notification has a
                // different action, or starts neither right after the range nor at its start. A
                // range of one keeps the original notification.
                var nextNotification = (i == lastIndex ? null : (NotifyCollectionChangedEventArgs) notifications[i + 1].Args);
                var newItemCount = (newItems?.Count ?? 0);
                var oldItemCount = (oldItems?.Count ?? 0);
                switch (notification.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (nextNotification == null ||
                            nextNotification.Action != NotifyCollectionChangedAction.Add ||
                            (nextNotification.NewStartingIndex != startingIndex + newItemCount &&
                             startingIndex != nextNotification.NewStartingIndex))
                        {
                            // A range that holds only its first notification is passed on
                            // unchanged, which keeps its original index data.
                            if (ReferenceEquals(notification, firstNotification))
                            {
                                convertedNotifications.Add(new PendingNotification(notification, null));
                            }
                            else
                            {
                                convertedNotifications.Add(new PendingNotification(
                                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                                        newItems, startingIndex), null));
                            }
                            firstNotification = null;
                            newItems = null;
                            startingIndex = -1;
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        if (nextNotification == null ||
                            nextNotification.Action != NotifyCollectionChangedAction.Replace ||
                            (nextNotification.OldStartingIndex < 0 ||
                             nextNotification.OldStartingIndex != startingIndex + oldItemCount &&
                             startingIndex != nextNotification.OldStartingIndex +
                             nextNotification.OldItems.Count))
                        {
                            if (ReferenceEquals(notification, firstNotification))
                            {
                                convertedNotifications.Add(new PendingNotification(notification, null));
                            }
                            else
                            {
                                convertedNotifications.Add(new PendingNotification(
                                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                                        newItems, oldItems, startingIndex), null));
                            }
                            firstNotification = null;
                            newItems = null;
                            oldItems = null;
                            startingIndex = -1;
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (nextNotification == null ||
                            nextNotification.Action != NotifyCollectionChangedAction.Remove ||
                            (nextNotification.OldStartingIndex < 0 && startingIndex >= 0) ||
                            (nextNotification.OldStartingIndex >= 0 && startingIndex < 0) ||
                            (nextNotification.OldStartingIndex >= 0 && startingIndex >= 0 &&
                            (nextNotification.OldStartingIndex != startingIndex &&
                             startingIndex != nextNotification.OldStartingIndex + nextNotification.OldItems.Count)))
                        {
                            if (ReferenceEquals(notification, firstNotification))
                            {
                                convertedNotifications.Add(new PendingNotification(notification, null));
                            }
                            else if (startingIndex < 0)
                            {
                                // Removes without an index drop repeated items by reference, so
                                // the same object is reported once.
                                oldItems = new HashSet<T>(oldItems, referenceEqualityComparer ??= new ReferenceEqualityComparer()).ToList();
                                convertedNotifications.Add(new PendingNotification(
                                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                                        oldItems), null));
                            }
                            else
                            {
                                convertedNotifications.Add(new PendingNotification(
                                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                                        oldItems, startingIndex), null));
                            }
                            firstNotification = null;
                            oldItems = null;
                            startingIndex = -1;
                        }
                        break;
                    default:
                        throw new NotSupportedException("Not supported Action types.");
                }
            }
            return convertedNotifications;
        }
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                // While updates are locked, the notification is queued and raised at the final
                // UnlockUpdate.
                if (IsUpdateLocked)
                {
                    AddPendingNotification(args);
                }
                else
                {
                    SynchronizationContext synchronizationContext = null;
                    lock (_AccessContextLockObject)
                    {
                        if (_AccessContext is AccessContext accessContext && accessContext.IsValid)
                        {
                            synchronizationContext = accessContext.SynchronizationContext;
                        }
                    }
                    // When a context owner has a synchronization context and this thread is not on
                    // it, the event is raised there with Send. Send blocks until the handlers
                    // finish, so calling this while holding the lock could deadlock; the context
                    // is read under the lock but Send runs outside it.
                    if (synchronizationContext != null && SynchronizationContext.Current != synchronizationContext)
                    {
                        synchronizationContext.Send(info =>
                        {
                            if (info is Tuple<UIConcurrentObservableCollection<T>, PropertyChangedEventArgs> pair)
                            {
                                PropertyChanged?.Invoke(pair.Item1, pair.Item2);
                            }
                        }, new Tuple<UIConcurrentObservableCollection<T>, PropertyChangedEventArgs>(this, args));
                    }
                    else
                    {
                        PropertyChanged?.Invoke(this, args);
                    }
                }
            }
        }
        private void OnCollectionChanged(NotifyCollectionChangedEventArgs args,
            IEnumerable<WeakReference<Object>> lastResetItems = null,
            SynchronizationContext synchronizationContext = null,
            bool getAgainSynchronizationContext = true)
        {
            if (CollectionChanged != null)
            {
                if (IsUpdateLocked)
                {
                    AddPendingNotification(args, lastResetItems);
                } else
                {
                    if (synchronizationContext == null && getAgainSynchronizationContext)
                    {
                        lock (_AccessContextLockObject)
                        {
                            if (_AccessContext is AccessContext accessContext && accessContext.IsValid)
                            {
                                synchronizationContext = accessContext.SynchronizationContext;
                            }
                        }
                    }
                    if (synchronizationContext != null && SynchronizationContext.Current != synchronizationContext)
                    {
                        synchronizationContext.Send(pair =>
                        {
                            if (pair is Tuple<UIConcurrentObservableCollection<T>,
                                    NotifyCollectionChangedEventArgs, IEnumerable<WeakReference<Object>>>
                                typedPair)
                            {
                                if (typedPair.Item2.Action == NotifyCollectionChangedAction.Reset)
                                {
                                    // LastResetItems is set only while the handlers run and
                                    // cleared straight after. Handlers read it only during a Reset
                                    // event.
                                    typedPair.Item1.LastResetItems = typedPair.Item3;
                                }
                                typedPair.Item1.CollectionChanged?.Invoke(typedPair.Item1, typedPair.Item2);
                                typedPair.Item1.LastResetItems = null;
                            }
                        }, new Tuple<UIConcurrentObservableCollection<T>, NotifyCollectionChangedEventArgs,
                            IEnumerable<WeakReference<Object>>>(this, args, lastResetItems));
                    }
                    else
                    {
                        if (args.Action == NotifyCollectionChangedAction.Reset)
                        {
                            LastResetItems = lastResetItems;
                        }
                        // The CollectionChanged field is read here without a fresh null check, so
                        // this relies on the check at the top.
                        CollectionChanged(this, args);
                        LastResetItems = null;
                    }
                }
            }
        }

        /// <summary>
        /// Pending actions are applied only on a path that holds blocking access, so _Items is
        /// never changed by two threads at once. Every read or write of _Items calls this first,
        /// which makes the list match _Count, since _Count was already changed when the action was
        /// queued.
        /// </summary>
        private void ApplyPendingActions()
        {
            if (!_PendingActions.IsEmpty)
            {
                var actions = new List<PendingAction>();
                // All queued actions are drained into a local list before they are applied.
                // Actions queued by other threads during the apply wait for the next call.
                while (!_PendingActions.IsEmpty)
                {
                    if (_PendingActions.TryDequeue(out var pendingAction))
                    {
                        actions.Add(pendingAction);
                    }
                }
                PendingAction.ApplyActions(actions, _Items);
            }
        }

        private void AddAddPendingAction(params T[] items)
        {
            _PendingActions.Enqueue(PendingAction.CreateAddAction(items));
        }

        private void AddInsertPendingAction(int index, params T[] items)
        {
            _PendingActions.Enqueue(PendingAction.CreateInsertAction(index, items));
        }

        private void AddRemovePendingAction(int index, int count)
        {
            _PendingActions.Enqueue(PendingAction.CreateRemoveAction(index, count));
        }

        private void AddReplacePendingAction(int index, params T[] items)
        {
            _PendingActions.Enqueue(PendingAction.CreateReplaceAction(index, items));
        }

        private void AddClearPendingAction()
        {
            _PendingActions.Enqueue(PendingAction.CreateClearAction());
        }

        private void AddPendingNotification(EventArgs args, IEnumerable<WeakReference<Object>> resetItems = null)
        {
            _PendingNotifications.Enqueue(new PendingNotification(args, resetItems));
        }
        #endregion

        #region Inner types
        /// <summary>
        /// Provides information about the sender. Required internally to track
        /// sender's updates and apply them within locks or actions.
        /// </summary>
        internal class PendingNotification: IEquatable<PendingNotification>
        {
            public EventArgs Args { get; }
            public IEnumerable<WeakReference<Object>> ResetItems { get; }

            public PendingNotification(EventArgs args, IEnumerable<WeakReference<Object>> resetItems)
            {
                Args = args;
                ResetItems = resetItems;
            }
            /// <summary>
            /// Implements the operator ==.
            /// </summary>
            /// <param name="first">The first object to compare.</param>
            /// <param name="second">The second object to compare.</param>
            /// <returns>
            /// True if both objects are identical, otherwise false.
            /// </returns>
            public static Boolean operator ==(PendingNotification first, PendingNotification second)
            {
                return Object.Equals(first, second);
            }

            /// <summary>
            /// Implements the operator !=.
            /// </summary>
            /// <param name="first">The first object to compare.</param>
            /// <param name="second">The second object to compare.</param>
            /// <returns>
            /// False if both objects are identical, otherwise true.
            /// </returns>
            public static Boolean operator !=(PendingNotification first, PendingNotification second)
            {
                return Object.Equals(first, second) == false;
            }

            /// <summary>
            /// Indicates whether the current object is equal to another object of the same type.
            /// </summary>
            /// <param name="other">An object to compare with this object.</param>
            /// <returns>
            /// True if the current object is equal to the other parameter; otherwise, false.
            /// </returns>
            public Boolean Equals(PendingNotification other)
            {
                // ResetItems are compared by reference and Args with object.Equals.
                return other != null &&
                       ReferenceEquals(ResetItems, other.ResetItems) &&
                       object.Equals(Args, other.Args);
            }

            /// <summary>
            /// Determines whether the specified Object is equal to the current Object.
            /// </summary>
            /// <param name="obj">The Object to compare with the current Object.</param>
            /// <returns>
            /// Returns true if the specified Object  is equal to the current Object; otherwise, false.
            /// </returns>
            public override Boolean Equals(Object obj)
            {
                var other = obj as PendingNotification;
                return other != null && this.Equals(other);
            }

            /// <summary>
            /// Serves as a hash function for this type.
            /// </summary>
            /// <returns>Hash code of this object.</returns>
            public override Int32 GetHashCode()
            {
                // The constant hash keeps equal objects on equal hashes. Hashed lookups then fall
                // back to Equals for each entry.
                return 0;
            }

            /// <summary>
            /// Returns a System.String that represents the current Object.
            /// </summary>
            /// <returns>A System.String that represents the current System.Object</returns>
            public override string ToString()
            {
                var argsSymbol = (Args as PropertyChangedEventArgs)?.PropertyName ?? 
                                 (Args as NotifyCollectionChangedEventArgs)?.Action.ToString() ?? "null";
                var itemsSymbol = ResetItems?.Count().ToString() ?? "null";
                return argsSymbol + " - " + itemsSymbol;
            }
        }
        internal class PendingAction: IEquatable<PendingAction>
        {
            public T[] Items { get; }
            public Int32? Index { get; }
            public Int32 Count { get; }

            private PendingAction(Int32? index, params T[] items)
            {
                Items = items;
                Index = index;
                // A Count of -1 marks an action that carries items. Only remove actions set a
                // Count of zero or more, and ApplyActions checks for that before it removes.
                Count = -1;
            }

            private PendingAction(Int32 index, Int32 count)
            {
                Items = null;
                Index = index;
                Count = count;
            }

            public static PendingAction CreateAddAction(params T[] items)
            {
                return new PendingAction(null, items);
            }
            public static PendingAction CreateInsertAction(Int32 index, params T[] items)
            {
                return new PendingAction(index, items);
            }
            public static PendingAction CreateRemoveAction(Int32 index, Int32 count)
            {
                return new PendingAction(index, count);
            }
            public static PendingAction CreateReplaceAction(Int32 index, params T[] items)
            {
                // A replace is told apart from an insert by a negative index: index k is stored as
                // -(k + 1), so index 0 becomes -1 and index 4 becomes -5, and zero stays free for
                // an insert at the front. ApplyActions turns it back with -Index - 1.
                return new PendingAction(-(index + 1), items);
            }
            public static PendingAction CreateClearAction()
            {
                // The clear action is marked by Int32.MinValue with no items. A replace index can
                // never reach that value, since -(index + 1) for the largest valid index is
                // Int32.MinValue + 1.
                return new PendingAction(Int32.MinValue, null);
            }
            /// <summary>
            /// Actions are applied in queue order, and each one uses indexes that were valid when
            /// it was queued. If the order changes, a queued insert or remove lands at the wrong
            /// position or runs out of range.
            /// </summary>
            public static void ApplyActions(List<PendingAction> actions, List<T> items)
            {
                var actionCount = actions.Count;
                if (actionCount > 0)
                {
                    for (var i = 0; i < actionCount; i++)
                    {
                        var currentAction = actions[i];
                        // Actions with items are add (null index), insert (index zero or more) and
                        // replace (negative index). Actions without items are clear
                        // (Int32.MinValue) and remove (index and count). An item action with an
                        // empty array does nothing.
                        if (currentAction.Items?.Length > 0)
                        {
                            if (currentAction.Index == null)
                            {
                                if (currentAction.Items.Length > 1)
                                {
                                    items.AddRange(currentAction.Items);
                                }
                                else
                                {
                                    items.Add(currentAction.Items[0]);
                                }
                            }
                            else if (currentAction.Index >= 0)
                            {
                                if (currentAction.Items.Length > 1)
                                {
                                    items.InsertRange(currentAction.Index.Value, currentAction.Items);
                                }
                                else
                                {
                                    items.Insert(currentAction.Index.Value, currentAction.Items[0]);
                                }
                            }
                            else if (currentAction.Index < 0)
                            {
                                // This undoes the replace encoding, so a stored -5 becomes index
                                // 4.
                                var index = -currentAction.Index.Value - 1;
                                if (currentAction.Items.Length > 1)
                                {
                                    // A replace with several items writes over neighbouring slots
                                    // starting at the decoded index. For items [a, b] at index 4,
                                    // slots 4 and 5 are overwritten and no slot is inserted.
                                    foreach (var item in currentAction.Items)
                                    {
                                        items[index++] = item;
                                    }
                                }
                                else
                                {
                                    items[index] = currentAction.Items[0];
                                }
                            }
                            else
                            {
                                throw new NotSupportedException();
                            }
                        }
                        else
                        {
                            // The clear marker must be tested before the remove branch.
                            // Int32.MinValue is negative, so it would otherwise fail the remove
                            // test and throw.
                            if (currentAction.Index == Int32.MinValue)
                            {
                                items.Clear();
                            }
                            else if (currentAction.Index >= 0 && currentAction.Count >= 0)
                            {
                                if (currentAction.Count == 1)
                                {
                                    items.RemoveAt(currentAction.Index.Value);
                                }
                                else
                                {
                                    items.RemoveRange(currentAction.Index.Value, currentAction.Count);
                                }
                            }
                            else
                            {
                                throw new NotSupportedException();
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Implements the operator ==.
            /// </summary>
            /// <param name="first">The first object to compare.</param>
            /// <param name="second">The second object to compare.</param>
            /// <returns>
            /// True if both objects are identical, otherwise false.
            /// </returns>
            public static Boolean operator ==(PendingAction first, PendingAction second)
            {
                return Object.Equals(first, second);
            }

            /// <summary>
            /// Implements the operator !=.
            /// </summary>
            /// <param name="first">The first object to compare.</param>
            /// <param name="second">The second object to compare.</param>
            /// <returns>
            /// False if both objects are identical, otherwise true.
            /// </returns>
            public static Boolean operator !=(PendingAction first, PendingAction second)
            {
                return Object.Equals(first, second) == false;
            }

            /// <summary>
            /// Indicates whether the current object is equal to another object of the same type.
            /// </summary>
            /// <param name="other">An object to compare with this object.</param>
            /// <returns>
            /// True if the current object is equal to the other parameter; otherwise, false.
            /// </returns>
            public Boolean Equals(PendingAction other)
            {
                // Items arrays are compared by reference, so two actions with equal but separate
                // arrays count as different.
                return other != null &&
                       this.Index == other.Index && 
                       this.Count == other.Count &&
                       this.Items == other.Items;
            }

            /// <summary>
            /// Determines whether the specified Object is equal to the current Object.
            /// </summary>
            /// <param name="obj">The Object to compare with the current Object.</param>
            /// <returns>
            /// Returns true if the specified Object  is equal to the current Object; otherwise, false.
            /// </returns>
            public override Boolean Equals(Object obj)
            {
                var other = obj as PendingAction;
                return other != null && this.Equals(other);
            }

            /// <summary>
            /// Serves as a hash function for this type.
            /// </summary>
            /// <returns>Hash code of this object.</returns>
            public override Int32 GetHashCode()
            {
                return 0;
            }
        }
        private class ReferenceEqualityComparer : IEqualityComparer<T>
        {
            public bool Equals(T x, T y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(T obj)
            {
                // The hash comes from the item's own GetHashCode, while equality is by reference.
                // Equal references always give equal hashes, so the set stays consistent. A null
                // item throws here.
                return obj.GetHashCode();
            }
        }
        #endregion

        #region Not-Implemented or throwing interface members
        void IList.Clear()
        {
            this.Clear();
        }

        void ICollection<T>.Clear()
        {
            this.Clear();
        }

        void ICollection.CopyTo(Array array, Int32 index)
        {
            // Arrays that are not T[] are skipped without an error, and nothing is copied.
            if (array is T[] typedArray)
            {
                this.CopyTo(typedArray, index);
            }
            // Else: Do nothing
        }

        Boolean IList.IsReadOnly => false;

        Boolean ICollection<T>.IsReadOnly => false;

        Boolean IList.IsFixedSize => false;

        Object ICollection.SyncRoot => throw new NotSupportedException();

        /// <summary>
        /// This reports whether the current thread could access the collection right now. It does
        /// not show that a SyncRoot exists, since SyncRoot throws.
        /// </summary>
        Boolean ICollection.IsSynchronized => this.CheckAccess();

        Object IList.this[Int32 index]
        {
            get => this[index];
            set
            {
                if (value is T typedValue)
                {
                    this[index] = typedValue;
                }
                // Else: Do nothing
            }
        }

        Int32 ICollection.Count => (Int32) InterlockedHelpers.GetLongThreadSafe(ref _Count);

        Int32 IList.Add(Object value)
        {
            if (!(value is T typedValue))
            {
                return -1;
            }
            // The count is read before the add, so the returned index can be out of date if other
            // threads add at the same time.
            var count = (Int32) InterlockedHelpers.GetLongThreadSafe(ref _Count);
            try
            {
                this.Add(typedValue);
            }
            catch (NotSupportedException)
            {
                return -1;
            }
            return count;
        }

        Boolean IList.Contains(Object value)
        {
            if (value is T typedValue)
            {
                return this.Contains(typedValue);
            }
            return false;
        }

        Int32 IList.IndexOf(Object value)
        {
            if (!(value is T typedValue))
            {
                return -1;
            }
            return this.IndexOf(typedValue);
        }

        void IList.Insert(Int32 index, Object value)
        {
            if (value is T typedValue)
            {
                this.Insert(index, typedValue);
            }
            // Else: Do nothing
        }

        void IList.Remove(Object value)
        {
            if (value is T typedValue)
            {
                this.Remove(typedValue);
            }
            // Else: Do nothing
        }

        void IList.RemoveAt(Int32 index)
        {
            this.RemoveAt(index);
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        void IProducerConsumerCollection<T>.CopyTo(T[] array, Int32 arrayIndex)
        {
            this.CopyTo(array, arrayIndex);
        }
        #endregion
    }
}
