/*
 * Keeps two collections in step: a change in either one is converted item by item, filtered, and
 * written into the other when that one implements IList, with per-side locks that stop one
 * direction. Collection change handlers pass each notification to the nested
 * CollectionSynchronizer, which maps Add, Remove, Replace, Move and Reset onto the target list. A
 * shared looping flag and two lock bits stop an edit from echoing back into the collection it came
 * from. Items of one side at a time, chosen by the locks, are watched for PropertyChanged, and
 * both collection and item changes surface through the Changed event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Zenlelio.WELVIREL.UI
{
	/// <summary>
	/// Raised for collection and item changes alike; propertyName is null for a collection change
	/// and the item's property name for an item change.
	/// </summary>
	public delegate void UICollectionSynchronizationChangedEventHandler(object sender, string propertyName);

	/// <summary>
	/// A collection is written to only when it implements IList of its item type, so a plain
	/// enumerable acts only as a source. Item observation follows the locks: the first collection's
	/// items while it is unlocked, else the second's while that is unlocked, else none.
	/// </summary>
	public class UICollectionSynchronization<TFirstCollectionItem, TSecondCollectionItem> : IUICollectionSynchronizationInt
	{
		/// <summary>
		/// Bit flags combined in _UpdateLockState: 1 marks the first collection locked, 2 the
		/// second, so 3 means both are locked.
		/// </summary>
		private const long _UPDATE_LOCK_NONE_STATE = 0; private const long _UPDATE_LOCK_FIRST_STATE = 1; private const long _UPDATE_LOCK_SECOND_STATE = 2;

		/// <summary>
		/// Runs every sync and every Changed raise; the lock and looping flags are set before and
		/// cleared after this call returns, so they cover the work only if the executor runs the
		/// action before returning.
		/// </summary>
		private readonly Action<Action> _ActionExecutor;
		private readonly Func<TFirstCollectionItem, TSecondCollectionItem> _FirstToSecond;
		private readonly Func<TSecondCollectionItem, TFirstCollectionItem> _SecondToFirst;
		private readonly Predicate<TFirstCollectionItem> _FirstCollectionFilter;
		private readonly Predicate<TSecondCollectionItem> _SecondCollectionFilter;

		private IEnumerable<TFirstCollectionItem> _FirstCollection;
		/// <summary>
		/// Created only when a weak event listener service is given; otherwise these stay null and
		/// the handlers attach to collections and items directly with += and -=.
		/// </summary>
		private readonly IUIWeakEnumerableEventListener _FirstWeakEventListener;
		/// <summary>
		/// One listener per observed item, added by SubscribeItemsPropertyChanged and all released
		/// together by UnsubscribeItemsPropertyChanged.
		/// </summary>
		private readonly List<IUIWeakPropertyEventListener> _FirstWeakPropertyEventListeners;
		private IEnumerable<TSecondCollectionItem> _SecondCollection;
		private readonly IUIWeakEnumerableEventListener _SecondWeakEventListener;
		private readonly List<IUIWeakPropertyEventListener> _SecondWeakPropertyEventListeners;
		private readonly IUIWeakEventListenerService _WelService;

		/// <summary>
		/// Starts at 1, so item property changes are observed by default.
		/// </summary>
		private long _ObserveItemsPropertyChangedState = 1;
		/// <summary>
		/// Non-zero while a handler is syncing or raising Changed; a collection event arriving
		/// then, such as the target's own event for an edit just applied to it, skips its sync.
		/// </summary>
		private long _LockLoopingState = 0;
		private long _UpdateLockState = _UPDATE_LOCK_NONE_STATE;

		public event UICollectionSynchronizationChangedEventHandler Changed;

		public UICollectionSynchronization(
			Action<Action> actionExecutor = null,
			Func<TFirstCollectionItem, TSecondCollectionItem> firstToSecond = null,
			Func<TSecondCollectionItem, TFirstCollectionItem> secondToFirst = null,
			Predicate<TFirstCollectionItem> firstCollectionFilter = null,
			Predicate<TSecondCollectionItem> secondCollectionFilter = null,
			IUIWeakEventListenerService welService = null)
		{
			this._ActionExecutor = actionExecutor ?? (action => action?.Invoke());
			// The default conversion is a cast through object, so with unrelated item types and no
			// converter the first sync throws InvalidCastException.
			this._FirstToSecond = firstToSecond ?? (item => (TSecondCollectionItem)(object)item);
			this._SecondToFirst = secondToFirst ?? (item => (TFirstCollectionItem)(object)item);
			// Each filter is applied to converted items on their way into its own collection, not
			// to the items read from the source.
			this._FirstCollectionFilter = firstCollectionFilter ?? (item => true);
			this._SecondCollectionFilter = secondCollectionFilter ?? (item => true);
			this._WelService = welService;

			if (this._WelService != null)
			{
				this._FirstWeakEventListener = this._WelService.CreateWeakEnumerableEventListener();
				this._FirstWeakEventListener.CollectionChanged += this.OnFirstCollectionChanged;
				this._FirstWeakPropertyEventListeners = new List<IUIWeakPropertyEventListener>();

				this._SecondWeakEventListener = this._WelService.CreateWeakEnumerableEventListener();
				this._SecondWeakEventListener.CollectionChanged += this.OnSecondCollectionChanged;
				this._SecondWeakPropertyEventListeners = new List<IUIWeakPropertyEventListener>();
			}
		}

		/// <summary>
		/// The second side is locked first, so the first lock's setter already sees it locked and
		/// does not subscribe the second's items only to unsubscribe them again; afterwards no
		/// items are observed.
		/// </summary>
		public void LockUpdateOfBoth()
		{
			IsUpdateOfSecondLocked = true;
			IsUpdateOfFirstLocked = true;
		}

		public void LockUpdateOfFirstCollection()
		{
			IsUpdateOfFirstLocked = true;
		}

		public void LockUpdateOfSecondCollection()
		{
			IsUpdateOfSecondLocked = true;
		}

		/// <summary>
		/// Clearing the lock and replaying a Reset from the second collection rebuilds the first
		/// from the second, catching up on edits it missed while locked; nothing happens if it was
		/// not locked.
		/// </summary>
		public void UnlockUpdateOfFirstCollection()
		{
			if (IsUpdateOfFirstLocked)
			{
				IsUpdateOfFirstLocked = false;

				this.OnSecondCollectionChanged(this.SecondCollection, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		/// <summary>
		/// Clearing the lock and replaying a Reset from the first collection rebuilds the second
		/// from the first.
		/// </summary>
		public void UnlockUpdateOfSecondCollection()
		{
			if (IsUpdateOfSecondLocked)
			{
				IsUpdateOfSecondLocked = false;

				this.OnFirstCollectionChanged(this.FirstCollection, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		/// <summary>
		/// Acts only when both are locked. Clearing first before second leaves the first
		/// collection's items observed; the Reset then rebuilds the first from the second.
		/// </summary>
		public void UnlockUpdateOfBothAndUpdateFirstCollection()
		{
			if (IsUpdateOfFirstLocked && IsUpdateOfSecondLocked)
			{
				IsUpdateOfFirstLocked = false;
				IsUpdateOfSecondLocked = false;

				this.OnSecondCollectionChanged(this.SecondCollection, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		/// <summary>
		/// Same unlocking as the method above, but the Reset rebuilds the second collection from
		/// the first.
		/// </summary>
		public void UnlockUpdateOfBothAndUpdateSecondCollection()
		{
			if (IsUpdateOfFirstLocked && IsUpdateOfSecondLocked)
			{
				IsUpdateOfFirstLocked = false;
				IsUpdateOfSecondLocked = false;

				this.OnFirstCollectionChanged(this.FirstCollection, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		/// <summary>
		/// Handles an edit of the first collection or a replayed Reset: refreshes item observation
		/// when the first side is the observed one, then, unless a sync is already running, mirrors
		/// the change into the second collection and raises Changed.
		/// </summary>
		private void OnFirstCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			if (this.IsObserveItemsPropertyChanged && !IsUpdateOfFirstLocked)
			{
				// The removed items and all current items are unsubscribed, and all current items
				// subscribed again, so each item still in the collection is observed exactly once.
				IEnumerable<INotifyPropertyChanged> oldElementsArg = (args?.OldItems?
					.OfType<INotifyPropertyChanged>() ?? Enumerable.Empty<INotifyPropertyChanged>()).Concat(this._FirstCollection?
					.OfType<INotifyPropertyChanged>() ?? Enumerable.Empty<INotifyPropertyChanged>());
				this.UnsubscribeItemsPropertyChanged(oldElementsArg, this._FirstWeakPropertyEventListeners);

				IEnumerable<INotifyPropertyChanged> newElementsArg = this._FirstCollection?
					.OfType<INotifyPropertyChanged>();
				this.SubscribeItemsPropertyChanged(newElementsArg, this._FirstWeakPropertyEventListeners);
			}

			// The second collection's own event for the edits made below arrives while this flag
			// is set, so it is not copied back into the first.
			if (!IsLockLooping)
			{
				IsLockLooping = true;

				// A null first collection is not synced, so replacing the first with null leaves
				// the second as it was.
				if (!IsUpdateOfSecondLocked && this._FirstCollection != null)
				{
					// When the first side is locked the second is the observed side, so setting
					// and then clearing this lock unsubscribes the second's items and subscribes
					// its current ones, refreshing observation after the edit.
					IsUpdateOfSecondLocked = true;
					// While the first collection is locked its edits still reach the second, but
					// as a Reset that rebuilds the second from the whole first, since edits to the
					// second were not copied back meanwhile and the two can differ. A second
					// collection that is not an IList arrives as null and nothing is written.
					this._ActionExecutor(() => CollectionSynchronizer<TFirstCollectionItem, TSecondCollectionItem>.SourceChanged(
						this._FirstCollection, IsUpdateOfFirstLocked ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset) : args,
						this._SecondCollection as IList<TSecondCollectionItem>, this._FirstToSecond, this._SecondCollectionFilter));
					IsUpdateOfSecondLocked = false;

				}

				// Changed is raised with the collection as sender and a null property name while
				// the looping flag is still set, so a collection edit made by a Changed handler is
				// not mirrored.
				this._ActionExecutor(() => Changed?.Invoke(sender, null));

				IsLockLooping = false;
			}
		}

		/// <summary>
		/// Counterpart of OnFirstCollectionChanged for the second collection; its items are
		/// refreshed only while the first is locked and the second is not.
		/// </summary>
		private void OnSecondCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			if (IsObserveItemsPropertyChanged && IsUpdateOfFirstLocked && !IsUpdateOfSecondLocked)
			{
				// The removed items and all current items are unsubscribed, and all current items
				// subscribed again, so each item still in the collection is observed exactly once.
				IEnumerable<INotifyPropertyChanged> oldElementsArg = (args?.OldItems?
					.OfType<INotifyPropertyChanged>() ?? Enumerable.Empty<INotifyPropertyChanged>()).Concat(this._SecondCollection?
					.OfType<INotifyPropertyChanged>() ?? Enumerable.Empty<INotifyPropertyChanged>());
				this.UnsubscribeItemsPropertyChanged(oldElementsArg, this._SecondWeakPropertyEventListeners);

				IEnumerable<INotifyPropertyChanged> newElementsArg = this._SecondCollection?
					.OfType<INotifyPropertyChanged>();
				this.SubscribeItemsPropertyChanged(newElementsArg, this._SecondWeakPropertyEventListeners);
			}

			if (!IsLockLooping)
			{
				IsLockLooping = true;

				if (!IsUpdateOfFirstLocked && this._SecondCollection != null)
				{
						// Locking the first side unsubscribes its items and, while the second is
						// unlocked, subscribes the second's; clearing it afterwards reverses that,
						// leaving the first collection's current items observed.
						IsUpdateOfFirstLocked = true;
						// With the second collection locked its edits still reach the first, but
						// as a full Reset.
						this._ActionExecutor(() => CollectionSynchronizer<TSecondCollectionItem, TFirstCollectionItem>.SourceChanged(
							this._SecondCollection, IsUpdateOfSecondLocked ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset) : args,
							this._FirstCollection as IList<TFirstCollectionItem>, this._SecondToFirst, this._FirstCollectionFilter));
						IsUpdateOfFirstLocked = false;
				}

				this._ActionExecutor(() => Changed?.Invoke(sender, null));

				IsLockLooping = false;
			}
		}

		/// <summary>
		/// Forwards an item's PropertyChanged as Changed with the item as sender; suppressed while
		/// a sync or another Changed raise is running, and while both sides are locked.
		/// </summary>
		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (!IsLockLooping)
			{
				if (!IsUpdateOfFirstLocked || !IsUpdateOfSecondLocked)
				{
					IsLockLooping = true;

					this._ActionExecutor(() => Changed?.Invoke(sender, args?.PropertyName));

					IsLockLooping = false;
				}
			}
		}

		/// <summary>
		/// With the service, each item gets its own weak listener kept in the given list so it can
		/// be released later; without it, the handler is attached to the item itself. In that case
		/// an item subscribed twice raises Changed twice per property change, which is why the
		/// callers unsubscribe before subscribing.
		/// </summary>
		private void SubscribeItemsPropertyChanged(IEnumerable<INotifyPropertyChanged> items, List<IUIWeakPropertyEventListener> propertyEventListeners)
		{
			if (this._WelService != null)
			{
				if (items != null)
				{
					items.ToList().ForEach(item =>
					{
						var propertyListener = this._WelService.CreateWeakPropertyEventListener();
						propertyListener.Register(item, string.Empty);
						propertyListener.PropertyChanged += this.OnItemPropertyChanged;

						propertyEventListeners.Add(propertyListener);
					});
				}
			}
			else
			{
				if (items != null)
				{
					items.ToList().ForEach(item => item.PropertyChanged += this.OnItemPropertyChanged);
				}
			}
		}

		/// <summary>
		/// With the service the items argument is ignored: every listener in the list is detached
		/// and released, whichever items it was for. Without it the handler is removed from each
		/// given item, and removing it from an item it was never attached to has no effect.
		/// </summary>
		private void UnsubscribeItemsPropertyChanged(IEnumerable<INotifyPropertyChanged> items, List<IUIWeakPropertyEventListener> propertyEventListeners)
		{
			if (this._WelService != null)
			{
				propertyEventListeners.ForEach(listener =>
				{
					listener.PropertyChanged -= this.OnItemPropertyChanged;
					listener.Unregister();
				});
				propertyEventListeners.Clear();
			}
			else
			{
				if (items != null)
				{
					items.ToList().ForEach(item => item.PropertyChanged -= this.OnItemPropertyChanged);
				}
			}
		}

		/// <summary>
		/// A value that is not an IEnumerable of the first item type becomes null here, which
		/// detaches the current first collection.
		/// </summary>
		IEnumerable IUICollectionSynchronizationInt.FirstCollection
		{
			get { return this.FirstCollection; }
			set { this.FirstCollection = value as IEnumerable<TFirstCollectionItem>; }
		}

		public IEnumerable<TFirstCollectionItem> FirstCollection
		{
			get { return this._FirstCollection; }
			set
			{
				// Only a different reference is processed; assigning the same collection again
				// does nothing, not even a resync.
				if (this._FirstCollection != value)
				{
					// Captured before the swap, since the subscriptions below must match whether
					// the first side was the observed one.
					bool wasItemsPropertyChangedObserved = this.IsObserveItemsPropertyChanged && !IsUpdateOfFirstLocked;

					INotifyCollectionChanged oldObservableCollection = this._FirstCollection as INotifyCollectionChanged;
					if (this._FirstWeakEventListener != null)
					{
						this._FirstWeakEventListener.Unregister();
					}
					else if (oldObservableCollection != null)
					{
						oldObservableCollection.CollectionChanged -= this.OnFirstCollectionChanged;
					}
					// Any() enumerates the old collection once to learn whether it held items.
					bool oldFirstCollectionWasEmpty = this._FirstCollection == null || !this._FirstCollection.Any();
					if (!oldFirstCollectionWasEmpty && wasItemsPropertyChangedObserved)
						UnsubscribeItemsPropertyChanged(this._FirstCollection?.OfType<INotifyPropertyChanged>(), this._FirstWeakPropertyEventListeners);

					this._FirstCollection = value;

					INotifyCollectionChanged newObservableCollection = this._FirstCollection as INotifyCollectionChanged;
					if (this._FirstWeakEventListener != null)
					{
						this._FirstWeakEventListener.Register(this._FirstCollection);
					}
					else if (newObservableCollection != null)
					{
						newObservableCollection.CollectionChanged += this.OnFirstCollectionChanged;
					}
					bool newFirstCollectionWasEmpty = this._FirstCollection == null || !this._FirstCollection.Any();
					if (!newFirstCollectionWasEmpty && wasItemsPropertyChangedObserved)
						SubscribeItemsPropertyChanged(this._FirstCollection.OfType<INotifyPropertyChanged>(), this._FirstWeakPropertyEventListeners);

					// A Reset runs only when the old or new collection held items, so swapping
					// null for an empty collection changes nothing downstream. It rebuilds the
					// second collection from the new first one, or, when the new one is null,
					// leaves the second as is and only raises Changed.
					if (!oldFirstCollectionWasEmpty || !newFirstCollectionWasEmpty)
					{
						OnFirstCollectionChanged(this._FirstCollection, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
					}
				}
			}
		}

		IEnumerable IUICollectionSynchronizationInt.SecondCollection
		{
			get { return this.SecondCollection; }
			set { this.SecondCollection = value as IEnumerable<TSecondCollectionItem>; }
		}

		public IEnumerable<TSecondCollectionItem> SecondCollection
		{
			get { return this._SecondCollection; }
			set
			{
				if (this._SecondCollection != value)
				{
					// The second side's items are observed only while the first is locked and the
					// second is not.
					bool wasItemsPropertyChangedObserved = IsObserveItemsPropertyChanged && IsUpdateOfFirstLocked && !IsUpdateOfSecondLocked;

					INotifyCollectionChanged oldObservableCollection = this._SecondCollection as INotifyCollectionChanged;
					if (this._SecondWeakEventListener != null)
					{
						this._SecondWeakEventListener.Unregister();
					}
					else if (oldObservableCollection != null)
					{
						oldObservableCollection.CollectionChanged -= this.OnSecondCollectionChanged;
					}
					bool oldSecondCollectionWasEmpty = this._SecondCollection == null || !this._SecondCollection.Any();
					if (!oldSecondCollectionWasEmpty && wasItemsPropertyChangedObserved)
						UnsubscribeItemsPropertyChanged(this._SecondCollection?.OfType<INotifyPropertyChanged>(), this._SecondWeakPropertyEventListeners);

					this._SecondCollection = value;

					INotifyCollectionChanged newObservableCollection = this._SecondCollection as INotifyCollectionChanged;
					if (this._SecondWeakEventListener != null)
					{
						this._SecondWeakEventListener.Register(this._SecondCollection);
					}
					else if (newObservableCollection != null)
					{
						newObservableCollection.CollectionChanged += this.OnSecondCollectionChanged;
					}
					bool newSecondCollectionWasEmpty = this._SecondCollection == null || !this._SecondCollection.Any();
					if (!newSecondCollectionWasEmpty && wasItemsPropertyChangedObserved)
						SubscribeItemsPropertyChanged(this._SecondCollection.OfType<INotifyPropertyChanged>(), this._SecondWeakPropertyEventListeners);

					// The Reset rebuilds the first collection from the new second one unless the
					// first is locked, in which case only Changed is raised.
					if (!oldSecondCollectionWasEmpty || !newSecondCollectionWasEmpty)
					{
						OnSecondCollectionChanged(this._SecondCollection, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
					}
				}
			}
		}

		/// <summary>
		/// Turning observation on or off subscribes or unsubscribes the items of whichever side the
		/// locks select: the first when it is unlocked, otherwise the second when it is unlocked,
		/// otherwise neither.
		/// </summary>
		public bool IsObserveItemsPropertyChanged
		{
			get { return Interlocked.Read(ref this._ObserveItemsPropertyChangedState) != 0; }

			set
			{
				if (this.IsObserveItemsPropertyChanged != value)
				{
					if (value)
					{
						Interlocked.Exchange(ref this._ObserveItemsPropertyChangedState, 1);

						if (!IsUpdateOfFirstLocked)
							SubscribeItemsPropertyChanged(this._FirstCollection?.OfType<INotifyPropertyChanged>(), this._FirstWeakPropertyEventListeners);
						else if (!IsUpdateOfSecondLocked)
							SubscribeItemsPropertyChanged(this._SecondCollection?.OfType<INotifyPropertyChanged>(), this._SecondWeakPropertyEventListeners);
					}
					else
					{
						Interlocked.Exchange(ref this._ObserveItemsPropertyChangedState, 0);

						if (!IsUpdateOfFirstLocked)
							UnsubscribeItemsPropertyChanged(this._FirstCollection?.OfType<INotifyPropertyChanged>(), this._FirstWeakPropertyEventListeners);
						else if (!IsUpdateOfSecondLocked)
							UnsubscribeItemsPropertyChanged(this._SecondCollection?.OfType<INotifyPropertyChanged>(), this._SecondWeakPropertyEventListeners);
					}
				}
			}
		}

		/// <summary>
		/// Changing this lock moves item observation: locking the first side unsubscribes its items
		/// and, if the second is unlocked, subscribes the second's; unlocking reverses that. The
		/// new value is built by OR or AND-NOT on the state just read, so the second bit is kept;
		/// with state 2 (second locked), locking first stores 2 | 1 = 3.
		/// </summary>
		private bool IsUpdateOfFirstLocked
		{
			get { return (Interlocked.Read(ref this._UpdateLockState) & _UPDATE_LOCK_FIRST_STATE) != 0; }

			set
			{
				long lockState = Interlocked.Read(ref this._UpdateLockState);

				if (value)
				{
					if ((lockState & _UPDATE_LOCK_FIRST_STATE) == 0)
					{
						Interlocked.Exchange(ref this._UpdateLockState, lockState | _UPDATE_LOCK_FIRST_STATE);

						if (IsObserveItemsPropertyChanged)
						{
							UnsubscribeItemsPropertyChanged(this._FirstCollection?.OfType<INotifyPropertyChanged>(), this._FirstWeakPropertyEventListeners);

							if (!IsUpdateOfSecondLocked)
								SubscribeItemsPropertyChanged(this._SecondCollection?.OfType<INotifyPropertyChanged>(), this._SecondWeakPropertyEventListeners);
						}
					}
				}
				else
				{
					if ((lockState & _UPDATE_LOCK_FIRST_STATE) != 0)
					{
						Interlocked.Exchange(ref this._UpdateLockState, lockState & ~_UPDATE_LOCK_FIRST_STATE);

						if (IsObserveItemsPropertyChanged)
						{
							if (!IsUpdateOfSecondLocked)
								UnsubscribeItemsPropertyChanged(this._SecondCollection?.OfType<INotifyPropertyChanged>(), this._SecondWeakPropertyEventListeners);

							SubscribeItemsPropertyChanged(this._FirstCollection?.OfType<INotifyPropertyChanged>(), this._FirstWeakPropertyEventListeners);
						}
					}
				}
			}
		}

		/// <summary>
		/// Observation changes here only while the first is locked, since only then is the second
		/// the observed side.
		/// </summary>
		private bool IsUpdateOfSecondLocked
		{
			get { return (Interlocked.Read(ref this._UpdateLockState) & _UPDATE_LOCK_SECOND_STATE) != 0; }

			set
			{
				long lockState = Interlocked.Read(ref this._UpdateLockState);

				if (value)
				{
					if ((lockState & _UPDATE_LOCK_SECOND_STATE) == 0)
					{
						Interlocked.Exchange(ref this._UpdateLockState, lockState | _UPDATE_LOCK_SECOND_STATE);

						if (IsObserveItemsPropertyChanged && IsUpdateOfFirstLocked)
							UnsubscribeItemsPropertyChanged(this._SecondCollection?.OfType<INotifyPropertyChanged>(), this._SecondWeakPropertyEventListeners);
					}
				}
				else
				{
					if ((lockState & _UPDATE_LOCK_SECOND_STATE) != 0)
					{
						Interlocked.Exchange(ref this._UpdateLockState, lockState & ~_UPDATE_LOCK_SECOND_STATE);

						if (IsObserveItemsPropertyChanged && IsUpdateOfFirstLocked)
							SubscribeItemsPropertyChanged(this._SecondCollection?.OfType<INotifyPropertyChanged>(), this._SecondWeakPropertyEventListeners);
					}
				}
			}
		}

		/// <summary>
		/// Stored as 0 or 1 in a long so it can be read and written through Interlocked.
		/// </summary>
		private bool IsLockLooping
		{
			get { return Interlocked.Read(ref this._LockLoopingState) != 0; }
			set { Interlocked.Exchange(ref this._LockLoopingState, value ? 1 : 0); }
		}

		/// <summary>
		/// Applies one change notification from a source collection to a target list, converting
		/// items with sourceToTarget and dropping converted items the filter rejects before they
		/// are added.
		/// </summary>
		private static class CollectionSynchronizer<TSourceItem, TTargetItem>
		{
			public static void SourceChanged(IEnumerable<TSourceItem> source, NotifyCollectionChangedEventArgs args, IList<TTargetItem> target,
				Func<TSourceItem, TTargetItem> sourceToTarget, Predicate<TTargetItem> filter)
			{
				if (target == null)
					return;

				// Removed items are converted but not filtered, and are then found in the target
				// by Equals, so the converter must yield items equal to those it produced on the
				// way in; with the default cast they are the same references. OfType also drops
				// null items from both lists.
				List<TTargetItem> oldItems = args.OldItems?.OfType<TSourceItem>().Select(sourceToTarget).ToList();
				List<TTargetItem> newItems = args.NewItems?.OfType<TSourceItem>().Select(sourceToTarget).Where(item => filter == null || filter(item)).ToList();

				switch (args.Action)
				{
					case NotifyCollectionChangedAction.Add:
						// Source and target indices match only while the filter has dropped
						// nothing; an index past the target's end, or -1 when the source gave
						// none, falls back to appending. For example, an Add at index 5 into a
						// 3-item target appends.
						if (args.NewStartingIndex < 0 || args.NewStartingIndex > target.Count)
							AddItems(target, newItems);
						else
							InsertItems(target, newItems, args.NewStartingIndex);
						break;

					case NotifyCollectionChangedAction.Remove:
						RemoveItems(target, oldItems, args.OldStartingIndex);
						break;

					case NotifyCollectionChangedAction.Replace:
						ReplaceItems(target, newItems, oldItems, args.NewStartingIndex);
						break;

					case NotifyCollectionChangedAction.Move:
						MoveItems(target, newItems, args.NewStartingIndex, args.OldStartingIndex);
						break;

					case NotifyCollectionChangedAction.Reset:
						// Reset rebuilds the whole target from the current source contents instead
						// of from the args.
						ResetItems(target, source?.Select(sourceToTarget).Where(item => filter == null || filter(item)).ToList());
						break;
				}
			}

			/// <summary>
			/// A List target takes the items in one AddRange; any other IList gets one Add per
			/// item, each of which may raise its own change event.
			/// </summary>
			private static void AddItems(IList<TTargetItem> target, IList<TTargetItem> items)
			{
				if (items != null)
				{
					if (target is List<TTargetItem> targetList)
					{
						targetList.AddRange(items);
					}
					else
					{
						foreach (TTargetItem item in items)
						{
							target.Add(item);
						}
					}
				}
			}

			/// <summary>
			/// Items go to consecutive positions starting at index, keeping their order.
			/// </summary>
			private static void InsertItems(IList<TTargetItem> target, IList<TTargetItem> items, int index)
			{
				if (items != null)
				{
					if (target is List<TTargetItem> targetList)
					{
						targetList.InsertRange(index, items);
					}
					else
					{
						for (int i = 0; i < items.Count; i++)
						{
							target.Insert(index + i, items[i]);
						}
					}
				}
			}

			/// <summary>
			/// Scans forward from index and removes each target entry found in removedItems, taking
			/// it out of removedItems as well, so a duplicate is removed once per listed
			/// occurrence; the scan stops when all are found. Entries before index are not
			/// searched, and the list passed in loses every item found.
			/// </summary>
			private static void RemoveItems(IList<TTargetItem> target, IList<TTargetItem> removedItems, int index)
			{
				if (removedItems != null)
				{
					if (index < 0)
						index = 0;

					for (int i = index; i < target.Count && removedItems.Count > 0; i++)
					{
						TTargetItem item = target[i];

						if (removedItems.Contains(item))
						{
							removedItems.Remove(item);
							// Stepping i back keeps the scan on the entry that slid into the
							// removed slot.
							target.RemoveAt(i--);
						}
					}
				}
			}

			/// <summary>
			/// Acts only when the counts match, which the filter can break by dropping new items.
			/// Pairs are matched by position in the two lists: with oldItems [a, b], newItems [x,
			/// y] and the target holding b then a from index, b sits at old position 1 and becomes
			/// y, the lists shrink to [a] and [x], then a becomes x.
			/// </summary>
			private static void ReplaceItems(IList<TTargetItem> target, IList<TTargetItem> newItems, IList<TTargetItem> oldItems, int index)
			{
				if (newItems != null && oldItems != null && newItems.Count == oldItems.Count && index >= 0)
				{
					for (int i = index; i < target.Count && oldItems.Count > 0; i++)
					{
						int oldItemIndex = oldItems.IndexOf(target[i]);

						if (oldItemIndex >= 0)
						{
							oldItems.RemoveAt(oldItemIndex);
							target[i] = newItems[oldItemIndex];
							// Removing from both lists at the same position keeps the remaining
							// pairs aligned.
							newItems.RemoveAt(oldItemIndex);
						}
					}
				}
			}

			/// <summary>
			/// Moves by removing and reinserting. For a forward move the insert comes first, at
			/// newIndex + count, so removing the originals afterwards shifts the copies down to
			/// newIndex: target [a, b, c, d] with a moved from 0 to 2 becomes [a, b, c, a, d] after
			/// the insert at 3, then [b, c, a, d] after removal from 0.
			/// </summary>
			private static void MoveItems(IList<TTargetItem> target, IList<TTargetItem> items, int newIndex, int oldIndex)
			{
				if (items != null && items.Count > 0)
				{
					// A move that lands on its own old index changes nothing in the target, so
					// it is skipped.
					if (newIndex != oldIndex) // not the same
					{
						if (newIndex < oldIndex)
						{
							// A copy is passed because RemoveItems empties the list it is given,
							// and items is still needed for the insert.
							RemoveItems(target, items.ToList(), oldIndex);
							InsertItems(target, items, newIndex);
						}
						else
						{
							InsertItems(target, items, newIndex + items.Count);
							RemoveItems(target, items, oldIndex);
						}
					}
				}
			}

			/// <summary>
			/// A null list leaves the target empty.
			/// </summary>
			private static void ResetItems(IList<TTargetItem> target, IList<TTargetItem> newItems)
			{
				target.Clear();
				AddItems(target, newItems);
			}
		}
	}
}
