/*
 * Extends ObservableCollection with batched notifications. Between LockUpdate and UnlockUpdate
 * each change event is swallowed and replayed as an edit to _AfterLock, a list of indexes into
 * _MappedItems. On unlock, _AfterLock is diffed against the lock-time snapshot in _BeforeLock to
 * raise Add and Remove events, or one Reset when the Qualifier scores favour it. The range methods
 * instead set _IsSimpleUpdateLock to swallow per-item events and raise one range event, falling
 * back to the full lock when range events are disallowed. ClearItems, ForceUpdate and Dispose end
 * in DoResetAction, which raises a Reset or Remove and Add events.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System;

namespace Zenlelio.WELVIREL.UI
{
    public class UIObservableCollection<T> : ObservableCollection<T>, IUIObservableCollection<T> where T : class
    {
        #region Constants

        /// <summary>
        /// Scores one change for the reset-or-diff choice in UnlockUpdate. The scores of the
        /// recorded events are summed and compared with the score of removing every old item and
        /// adding every new one, and a Reset is raised when the sum is at least that.
        /// </summary>
        public delegate int UpdateWeightQualifier(uint changePosition, int changeDelta, uint collectionCount);

        /// <summary>
        /// Returns -1000000 only for a change at position 0 that removes exactly the whole
        /// collection, and 1 otherwise. In UnlockUpdate this makes the removal term of the reset
        /// score -1000000. With items left, the reset score is -999999, which the summed events
        /// always reach, so a Reset follows. With none left it is -2000000: the guard skips the
        /// weighting and the -2000000 default still picks a Reset.
        /// </summary>
        public static readonly UpdateWeightQualifier ForceResetQualifier = (position, delta, count) => position == 0 && count == -(long)delta ? -1000000 : 1;


        #endregion Constants

        //---------------------------------------------------------------------


        #region Fields

        private readonly List<T> _MappedItems = new List<T>();
        /// <summary>
        /// Indexes into _MappedItems in the order observers last saw at LockUpdate; this list is
        /// not edited while locked.
        /// </summary>
        private readonly List<int> _BeforeLock = new List<int>();
        /// <summary>
        /// Mirrors the current order while locked. Added, moved and replaced items always get fresh
        /// indexes, so any index found in both lists has kept its relative order, which lets the
        /// diff in UnlockUpdate always make progress.
        /// </summary>
        private readonly List<int> _AfterLock = new List<int>();


        /// <summary>
        /// True only for the span of one range call or ClearItems; while set, OnPropertyChanged and
        /// OnCollectionChanged drop every event so the caller can raise one summary event itself.
        /// </summary>
        private bool _IsSimpleUpdateLock;
        /// <summary>
        /// Set when a locked change cannot be recorded as an index edit; later locked events are
        /// then ignored and UnlockUpdate raises a Reset from the lock-time items.
        /// </summary>
        private bool _IsReset;
        private UpdateWeightQualifier _Qualifier;


        #endregion Fields

        //---------------------------------------------------------------------


        #region Properties

        public virtual bool IsUpdateLocked { get; protected set; }
        /// <summary>
        /// When false, the range methods use LockUpdate/UnlockUpdate, and UnlockUpdate and
        /// DoResetAction raise one event per item instead of range events.
        /// </summary>
        public bool AreRangeActionsAllowed { get; set; } = true;
        /// <summary>
        /// When false, no Reset is raised: DoResetAction sends Remove of the old items and Add of
        /// the current ones, and UnlockUpdate skips the weighting so the diff events are kept.
        /// </summary>
        public bool AreResetActionsAllowed { get; set; } = true;
        /// <summary>
        /// Holds weak references to the items removed by a Reset only while its CollectionChanged
        /// handlers run, and is null otherwise.
        /// </summary>
        public IEnumerable<WeakReference<object>> LastResetItems { get; protected set; }
        public UpdateWeightQualifier Qualifier
        {
            // A null qualifier falls back to DefaultQualifier.
            get { return _Qualifier ?? DefaultQualifier; }
            set { _Qualifier = value; }
        }


        #endregion Properties

        //---------------------------------------------------------------------


        #region Construction

        public UIObservableCollection()
            : base()
        {
            // nothing to do
        }

        public UIObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
            // nothing to do
        }


        #endregion Construction

        //---------------------------------------------------------------------


        #region Methods

        public void Dispose()
        {
            // Since the ObservableCollection's base type does not implement a Dispose() method,
            // we will borrow this method's name and use it for clean-up by calling it manually in from the view-model.
            ClearItems();
        }

        public virtual void AddRange(IEnumerable<T> collection)
        {
            InsertRange(Count, collection);
        }

        /// <summary>
        /// A null or empty collection does nothing. An out-of-range index is clamped, so on a
        /// five-item list index -3 inserts at 0 and index 9 inserts at 5.
        /// </summary>
        public virtual void InsertRange(int index, IEnumerable<T> collection)
        {
            if ((collection as IList<T> ?? collection?.ToList()) is IList<T> list && list.Count > 0)
            {
                if (index < 0)
                    index = 0;

                if (index > Count)
                    index = Count;

                // Remembered so that only a lock taken by this call is released, leaving a
                // caller's own lock span open.
                var isUpdateLocked = IsUpdateLocked;

                // If a lock is already open, the inserts are just recorded by it.
                if (!IsUpdateLocked)
                {
                    if (AreRangeActionsAllowed)
                        _IsSimpleUpdateLock = true;
                    else
                        LockUpdate();
                }

                var i = index;
                // Each InsertItem raises an Add that is either swallowed by the simple lock or
                // recorded into _AfterLock.
                foreach (var item in list)
                    InsertItem(i++, item);

                if (_IsSimpleUpdateLock)
                {
                    // Cleared before raising, so the overrides let the summary events through.
                    _IsSimpleUpdateLock = false;

                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
                    OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                    // One Add for the whole block, starting at the clamped index.
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, list as System.Collections.IList ?? list.ToList(), index));
                }
                else
                {
                    if (!isUpdateLocked && IsUpdateLocked)
                        UnlockUpdate();
                }
            }
        }

        /// <summary>
        /// The range is clipped to the collection: index -2 with count 5 becomes index 0 with count
        /// 3, and index 4 with count 10 on a six-item list removes 2. Nothing happens when the
        /// clipped count is zero or less.
        /// </summary>
        public virtual void RemoveRange(int index, int count)
        {
            if (index < 0)
            {
                count += index;
                index = 0;
            }

            if (index + count > Count)
                count = Count - index;

            if (count > 0)
            {
                var isUpdateLocked = IsUpdateLocked;

                if (!IsUpdateLocked)
                {
                    if (AreRangeActionsAllowed)
                        _IsSimpleUpdateLock = true;
                    else
                        LockUpdate();
                }

                // Items are captured before removal only when a single summary Remove will need
                // them.
                var items = _IsSimpleUpdateLock ? this.Skip(index).Take(count).ToList() : null;

                // Removing from the end backward keeps the lower indexes of the block valid.
                for (int i = index + count - 1; i >= index; i--)
                    RemoveAt(i);

                if (_IsSimpleUpdateLock)
                {
                    _IsSimpleUpdateLock = false;

                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
                    OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items, index));
                }
                else
                {
                    if (!isUpdateLocked && IsUpdateLocked)
                        UnlockUpdate();
                }
            }
        }

        public virtual void RemoveRange(IEnumerable<T> collection)
        {
            // Items not in the collection are skipped; each found item is removed with Remove,
            // which takes the first equal item.
            if ((collection as IList<T> ?? collection?.ToList()) is IList<T> list && list.Count > 0)
            {
                var isUpdateLocked = IsUpdateLocked;

                if (!IsUpdateLocked)
                {
                    if (AreRangeActionsAllowed)
                        _IsSimpleUpdateLock = true;
                    else
                        LockUpdate();
                }

                // Indexes are taken before any removal and sorted ascending, which the run
                // grouping below relies on.
                var deleteList = list.Select(item => new { item, index = IndexOf(item) }).Where(pair => pair.index >= 0).OrderBy(pair => pair.index).ToList();
                foreach (var pair in deleteList)
                    Remove(pair.item);

                if (_IsSimpleUpdateLock)
                {
                    _IsSimpleUpdateLock = false;

                    if (deleteList.Count > 0)
                    {
                        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
                        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                        // Each run of adjacent removed items gets its own event, its starting index
                        // shifted down by the items removed before it.
                        for (int k = 0, removed = 0; k < deleteList.Count;)
                        {
                            var start = k;
                            // Example: indexes 2, 3 and 7 give a Remove of two items at 2, then a
                            // Remove of one item at 7 - 2 = 5.
                            while (++k < deleteList.Count && deleteList[k].index == deleteList[k - 1].index + 1) { }
                            OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                                NotifyCollectionChangedAction.Remove,
                                deleteList.Skip(start).Take(k - start).Select(pair => pair.item).ToList(),
                                deleteList[start].index - removed));
                            removed += k - start;
                        }
                    }
                }
                else
                {
                    if (!isUpdateLocked && IsUpdateLocked)
                        UnlockUpdate();
                }
            }
        }

        /// <summary>
        /// Does nothing when already locked, so locks do not nest and one UnlockUpdate ends the
        /// span.
        /// </summary>
        public virtual void LockUpdate()
        {
            if (!IsUpdateLocked)
            {
                IsUpdateLocked = true;

                // Both lists start as 0..Count-1, each pointing to the item at that position when
                // the lock was taken.
                foreach (var item in this)
                {
                    var index = _MappedItems.Count;

                    _BeforeLock.Add(index);
                    _AfterLock.Add(index);
                    _MappedItems.Add(item);
                }
            }
        }

        public virtual void UnlockUpdate()
        {
            // The lock flag is cleared before anything is raised so the overrides pass events
            // through. Identical orders raise nothing and only drop the bookkeeping.
            if (IsUpdateLocked)
            {
                IsUpdateLocked = false;

                if (!_BeforeLock.SequenceEqual(_AfterLock))
                {
                    if (_IsReset)
                    {
                        _IsReset = false;

                        // Old items must be read before ReleaseExternals clears _MappedItems.
                        var oldItems = _BeforeLock.Select(i => _MappedItems[i]).ToList();
                        ReleaseExternals();
                        DoResetAction(oldItems);
                    }
                    else
                    {
                        var notifications = new List<NotifyCollectionChangedEventArgs>();
                        // bi walks _BeforeLock and ai walks _AfterLock. Matching indexes advance
                        // both; a mismatch emits the removed block before the added one, each at
                        // position ai, which is its place once the earlier events are applied.
                        var bi = 0;
                        var bie = _BeforeLock.Count;
                        var ai = 0;
                        var aie = _AfterLock.Count;
                        while (bi < bie || ai < aie)
                        {
                            if (bi == bie || ai == aie || _BeforeLock[bi] != _AfterLock[ai])
                            {
                                // Example: before [0,1,2] and after [0,3,2] give Remove of item 1
                                // at 1, then Add of item 3 at 1.
                                var args = ExtractDeleteAction(ref bi, ai) ?? ExtractAddAction(bi, ref ai);
                                if (args != null)
                                    notifications.Add(args);
                            }
                            else
                            {
                                bi++;
                                ai++;
                            }
                        }

                        // Range events are split. Adds go to consecutive indexes, while each
                        // removal from a block uses the same starting index because it shifts the
                        // rest down: Remove [a, b] at 3 becomes Remove a at 3 and Remove b at 3.
                        if (!AreRangeActionsAllowed)
                        {
                            var rangeNotifications = notifications;

                            notifications = new List<NotifyCollectionChangedEventArgs>();
                            rangeNotifications.ForEach(rn =>
                            {
                                if (rn.Action == NotifyCollectionChangedAction.Add)
                                {
                                    for (int i = 0; i < rn.NewItems.Count; i++)
                                        notifications.Add(new NotifyCollectionChangedEventArgs(rn.Action, rn.NewItems[i], rn.NewStartingIndex + i));
                                }
                                else if (rn.Action == NotifyCollectionChangedAction.Remove)
                                {
                                    for (int i = 0; i < rn.OldItems.Count; i++)
                                        notifications.Add(new NotifyCollectionChangedEventArgs(rn.Action, rn.OldItems[i], rn.OldStartingIndex));
                                }
                            });

                            rangeNotifications.Clear();
                        }

                        // Score for replacing everything: removing all old items from position 0
                        // plus adding all current ones to an empty list. With DefaultQualifier, 10
                        // old and 9 current items give 10 + 9 = 19.
                        var resetWeight = Qualifier(0, -_BeforeLock.Count, (uint)_BeforeLock.Count) + Qualifier(0, _AfterLock.Count, 0);

                        // Starts below any reachable score so that, when weighting is skipped, a
                        // Reset is chosen only if resetWeight is at most -2000000.
                        var weightAccumWeight = -2000000;
                        if (AreResetActionsAllowed && resetWeight > -1000000)
                        {
                            var itemsCount = _BeforeLock.Count;
                            // itemsCount follows the count as each event is applied in order, so
                            // each event is scored against the size it actually sees.
                            weightAccumWeight = notifications.Aggregate(0, (sum, args) =>
                            {
                                uint changePos;
                                int changeDelta;
                                var currentCount = (uint)itemsCount;

                                if (args.Action == NotifyCollectionChangedAction.Add)
                                {
                                    changePos = (uint)args.NewStartingIndex;
                                    changeDelta = args.NewItems.Count;
                                }
                                else
                                {
                                    changePos = (uint)args.OldStartingIndex;
                                    changeDelta = -args.OldItems.Count;
                                }
                                itemsCount += changeDelta;

                                return sum + Qualifier(changePos, changeDelta, currentCount);
                            });
                        }

                        // Example with DefaultQualifier on ten items left at nine: removing index
                        // 9 scores 1 and removing index 0 scores 10, both below 19, so the event
                        // is sent as is.
                        if (weightAccumWeight >= resetWeight)
                        {
                            var oldItems = _BeforeLock.Select(i => _MappedItems[i]).ToList();
                            ReleaseExternals();
                            DoResetAction(oldItems);
                        }
                        else
                        {
                            // Bookkeeping is dropped before the events go out, so a handler that
                            // locks again starts from a fresh snapshot.
                            ReleaseExternals();

                            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
                            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                            notifications.ForEach(OnCollectionChanged);
                        }
                    }
                }
                else
                    ReleaseExternals();
            }
        }

        /// <summary>
        /// While locked, the lock-time items are reported as the old ones and the pending record is
        /// discarded. The method then locks again on the current contents, so the lock stays in
        /// effect.
        /// </summary>
        public virtual void ForceUpdate()
        {
            var items = (!IsUpdateLocked ? Items : _BeforeLock.Select(i => _MappedItems[i])).ToList();
            var isUpdateLocked = IsUpdateLocked;

            if (IsUpdateLocked)
            {
                IsUpdateLocked = false;
                ReleaseExternals();
            }

            DoResetAction(items);

            if (isUpdateLocked)
                LockUpdate();
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Count and indexer notifications are held back under both lock kinds; UnlockUpdate,
            // the range methods and DoResetAction raise them afterwards.
            if (!IsUpdateLocked && !_IsSimpleUpdateLock)
                base.OnPropertyChanged(e);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Under the simple lock the caller raises one summary event itself.
            if (_IsSimpleUpdateLock)
                return;

            if (IsUpdateLocked)
            {
                // Once a Reset is pending, a precise record is no longer needed.
                if (_IsReset)
                    return;

                var oldItemsCount = e.OldItems?.Count ?? 0;
                // Without a starting index, the removed item is found by reference in the current
                // recorded order; the result is -1 if it is not there.
                var oldIndex = oldItemsCount > 0
                    ? (e.OldStartingIndex >= 0 ? e.OldStartingIndex : _AfterLock.Select((mapIndex, localIndex) => new { item = _MappedItems[mapIndex], index = localIndex }).FirstOrDefault(p => ReferenceEquals(p.item, e.OldItems[0]))?.index ?? -1)
                    : -1;
                var newItemsCount = e.NewItems?.Count ?? 0;
                // An Add without a starting index is taken as appended at the end.
                var newIndex = newItemsCount > 0
                    ? (e.NewStartingIndex >= 0 ? e.NewStartingIndex : _AfterLock.Count)
                    : -1;

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (newIndex >= 0 && newItemsCount > 0)
                        {
                            var mapIndex = _MappedItems.Count;
                            var itemsIndexes = new int[newItemsCount];

                            for (int i = 0; i < newItemsCount; i++)
                            {
                                // Each added item gets a new slot in _MappedItems, and its index
                                // is spliced into _AfterLock at the insert position.
                                _MappedItems.Add(e.NewItems?[i] as T);
                                itemsIndexes[i] = mapIndex + i;
                            }

                            _AfterLock.InsertRange(newIndex, itemsIndexes);
                        }
                        else
                            _IsReset = true;
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        // The removed slots stay in _MappedItems so ExtractDeleteAction can still
                        // report those items.
                        if (oldIndex >= 0 && oldItemsCount > 0)
                            _AfterLock.RemoveRange(oldIndex, oldItemsCount);
                        else
                            _IsReset = true;
                        break;

                    case NotifyCollectionChangedAction.Move:
                        if (newIndex >= 0 && newItemsCount > 0 && oldIndex >= 0 && oldItemsCount == newItemsCount)
                        {
                            // A move to its own position is a no-op on the order and is not
                            // recorded.
                            if (newIndex != oldIndex)
                            {
                                // Moved items are recorded as fresh indexes rather than reordered
                                // old ones, so the diff reports a move as a Remove plus an Add.
                                var mapIndex = _MappedItems.Count;
                                var itemsIndexes = new int[newItemsCount];

                                for (int i = 0; i < newItemsCount; i++)
                                {
                                    _MappedItems.Add(e.NewItems?[i] as T);
                                    itemsIndexes[i] = mapIndex + i;
                                }

                                _AfterLock.RemoveRange(oldIndex, oldItemsCount);
                                // The new index is already the final position after removing the
                                // old block.
                                _AfterLock.InsertRange(newIndex, itemsIndexes);
                            }
                        }
                        else
                            _IsReset = true;
                        break;

                    case NotifyCollectionChangedAction.Replace:
                        // Only a replacement at the same position and of the same size is
                        // recorded. The slot gets a fresh index, so the diff shows the old item
                        // removed and the new one added.
                        if (newIndex >= 0 && newItemsCount > 0 && oldIndex == newIndex && oldItemsCount == newItemsCount)
                        {
                            var mapIndex = _MappedItems.Count;

                            for (int i = 0; i < newItemsCount; i++)
                            {
                                _MappedItems.Add(e.NewItems?[i] as T);
                                _AfterLock[newIndex + i] = mapIndex + i;
                            }
                        }
                        else
                            _IsReset = true;
                        break;

                    // Reset and any other action cannot be mapped to index edits.
                    default:
                        _IsReset = true;
                        break;
                }
            }
            else
                base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            // Observers get the items they last saw: the current ones, or the lock-time ones if a
            // lock is open.
            var oldItems = (!IsUpdateLocked ? Items : _BeforeLock.Select(i => _MappedItems[i])).ToList();
            var isUpdateLocked = IsUpdateLocked;

            // The lock and its record are dropped first so the final notifications are not
            // recorded. The base clear runs under the simple lock so its own Reset is swallowed.
            IsUpdateLocked = false;
            ReleaseExternals();
            _IsSimpleUpdateLock = true;
            base.ClearItems();
            _IsSimpleUpdateLock = false;
            DoResetAction(oldItems);

            // A lock that was open is taken again over the now empty collection.
            if (isUpdateLocked)
                LockUpdate();
        }

        /// <summary>
        /// oldItems should be the items observers last saw; the current Items are the new state.
        /// </summary>
        protected void DoResetAction(IList<T> oldItems)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));

            if (!AreResetActionsAllowed)
            {
                var newItems = Items?.ToList();

                if (oldItems != null && oldItems.Count > 0)
                {
                    if (AreRangeActionsAllowed)
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItems.ToList()));
                    else
                    {
                        for (int i = 0; i < oldItems.Count; i++)
                            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItems[i]));
                    }
                }

                if (newItems != null && newItems.Count > 0)
                {
                    if (AreRangeActionsAllowed)
                        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems));
                    else
                    {
                        for (int i = 0; i < newItems.Count; i++)
                            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems[i]));
                    }
                }
            }
            else
            {
                // Handlers read LastResetItems during the Reset to learn the removed items; the
                // references are weak, and the property is null again once the event returns.
                LastResetItems = oldItems?.Select(item => new WeakReference<object>(item)).ToArray();
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                LastResetItems = null;
            }
        }

        /// <summary>
        /// Must run only after any old items have been read from _MappedItems.
        /// </summary>
        private void ReleaseExternals()
        {
            _MappedItems.Clear();
            _BeforeLock.Clear();
            _AfterLock.Clear();
        }

        /// <summary>
        /// Collects the run of lock-time items from bi that no longer appear anywhere from ai
        /// onward in the current order, stopping at the first that still does. It advances bi past
        /// them and returns one Remove at position ai, or null if the item at bi still exists.
        /// </summary>
        private NotifyCollectionChangedEventArgs ExtractDeleteAction(ref int bi, int ai)
        {
            var oldIndexes = new List<int>();

            while (bi < _BeforeLock.Count)
            {
                var value = _BeforeLock[bi];
                var newIndex = ai;

                // search old item in the current state
                while (newIndex < _AfterLock.Count && _AfterLock[newIndex] != value)
                    newIndex++;

                if (newIndex < _AfterLock.Count)
                    break;

                oldIndexes.Add(value);
                bi++;
            }

            return oldIndexes.Count > 0
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldIndexes.Select(index => _MappedItems[index] as object).ToList(), ai)
                : null;
        }

        /// <summary>
        /// Collects the run of current items from ai that do not appear from bi onward in the
        /// lock-time order. It advances ai past them and returns one Add at the run's start, or
        /// null if the item at ai existed at lock time.
        /// </summary>
        private NotifyCollectionChangedEventArgs ExtractAddAction(int bi, ref int ai)
        {
            var startIndex = ai;
            var newIndexes = new List<int>();

            while (ai < _AfterLock.Count)
            {
                var value = _AfterLock[ai];
                var oldIndex = bi;

                // search new item in the begginning state
                while (oldIndex < _BeforeLock.Count && _BeforeLock[oldIndex] != value)
                    oldIndex++;

                if (oldIndex < _BeforeLock.Count)
                    break;

                newIndexes.Add(value);
                ai++;
            }

            return newIndexes.Count > 0
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newIndexes.Select(index => _MappedItems[index] as object).ToList(), startIndex)
                : null;
        }

        /// <summary>
        /// Scores a change by how many items sit at or after its position plus how many it adds;
        /// removals add nothing more. Example: inserting 2 items at position 3 of 10 scores 7 + 2 =
        /// 9.
        /// </summary>
        private static int DefaultQualifier(uint changePosition, int changeDelta, uint collectionCount)
        {
            return (int)(collectionCount - changePosition) + (changeDelta >= 0 ? changeDelta : 0);
        }


        #endregion Methods
    }
}
