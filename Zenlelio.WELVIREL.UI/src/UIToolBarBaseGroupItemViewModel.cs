using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// ViewModel of a GroupItem in a <see cref="IUIToolBar"/>.
    /// </summary>
    public abstract class UIToolBarBaseGroupItemViewModel<T> : UIToolBarItemViewModel where T : IUIToolBarItem
    {
        #region Fields

        /// <summary>
        /// Backing field of Items property.
        /// </summary>
        private IEnumerable<T> _Items;

        /// <summary>
        /// Backing field of _SubscribedItems property.
        /// </summary>
        private IList<WeakReference<INotifyPropertyChanged>> _SubscribedItems;

        /// <summary>
        /// Backing field of IsHidden property to have a property explicitly.
        /// </summary>
        private bool? _IsHidden;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Manages the <see cref="INotifyCollectionChanged.CollectionChanged"/> event applying changes to the <see cref="UIToolBarBaseGroupItemViewModel{T}.Items"/> collection.
        /// Caches the new value and raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the <see cref="IsHidden"/> propery.
        /// </summary>
        /// <param name="oldValue">Old value used to cancel the current <see cref="INotifyCollectionChanged.CollectionChanged"/> subscription, if any.</param>
        /// <param name="newValue">The new collection assigned to the <see cref="UIToolBarBaseGroupItemViewModel{T}.Items"/> collection.</param>
        private void OnItemsChanged(IEnumerable<T> oldValue, IEnumerable<T> newValue)
        {
            if (oldValue is INotifyCollectionChanged oldNC)
            {
                oldNC.CollectionChanged -= OnItemsCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newNC)
            {
                newNC.CollectionChanged += OnItemsCollectionChanged;
            }

            // A property change is raised only when old subscriptions were removed or new ones
            // added. An empty new list after an empty old one raises nothing.
            if (UpdateSubscriptionPropertyChanged(newValue))
            {
                OnPropertyChanged(nameof(IsHidden));
            }
        }

        /// <summary>
        /// Manages changes in the <see cref="UIToolBarBaseGroupItemViewModel{T}.Items"/> collection updating the <see cref="UIToolBarBaseGroupItemViewModel{T}._SubscribedItems"/> collection.    
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the <see cref="IsHidden"/> propery.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (UpdateSubscriptionPropertyChanged(Items))
            {
                OnPropertyChanged(nameof(IsHidden));
            }
        }

        /// <summary>
        /// Manages the <see cref="UIToolBarBaseGroupItemViewModel{T}._SubscribedItems"/> collection.
        /// </summary>
        /// <param name="newCollection">Collection of items to track for changes.</param>
        /// <returns>Returns <c>true</c> if the subscribed items changed, otherwise <c>false</c>.</returns>
        private bool UpdateSubscriptionPropertyChanged(IEnumerable<T> newCollection)
        {
            bool changed = false;

            // Old handlers are detached before new ones are attached, so a child is never
            // subscribed twice. Children already collected are skipped.
            if (_SubscribedItems?.Count > 0)
            {
                foreach (WeakReference<INotifyPropertyChanged> wr in _SubscribedItems)
                {
                    if (wr.TryGetTarget(out INotifyPropertyChanged target))
                    {
                        // The weak event manager is used with a filter on the IsHidden name, so
                        // children do not keep this group alive, and other property changes are
                        // not delivered.
                        PropertyChangedEventManager.RemoveHandler(target, OnItemPropertyChanged, nameof(IsHidden));
                    }
                }
                _SubscribedItems = null;
                changed = true;
            }

            var newNPCs = newCollection?.OfType<INotifyPropertyChanged>().ToList();
            if (newNPCs?.Count > 0)
            {
                _SubscribedItems = new List<WeakReference<INotifyPropertyChanged>>();
                foreach (INotifyPropertyChanged npc in newNPCs)
                {
                    PropertyChangedEventManager.AddHandler(npc, OnItemPropertyChanged, nameof(IsHidden));
                    _SubscribedItems.Add(new WeakReference<INotifyPropertyChanged>(npc));
                }
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the <see cref="IsHidden"/> propery.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // While the hidden state is explicit, changes in the children cannot affect the
            // result, so the event is not raised.
            if (!_IsHidden.HasValue)
            {
                OnPropertyChanged(nameof(IsHidden));
            }
        }
        #endregion Methods

        #region IUIToolBarGroupItem Implementation

        /// <summary>
        /// Gets an enumerable collection containing the child items of this item.
        /// </summary>
        public IEnumerable<T> Items
        {
            get
            {
                // The collection is created lazily on first read. Tracking starts only if hidden
                // is still computed from the children.
                if (_Items == null)
                {
                    _Items = new ObservableCollection<T>();
                    if (!_IsHidden.HasValue)
                    {
                        OnItemsChanged(null, _Items);
                    }
                }
                return _Items;
            }
            set
            {
                if (_Items != value)
                {
                    // When hidden is set explicitly, the old and new collections are not
                    // subscribed. The collection handler stays attached to any collection
                    // subscribed earlier.
                    if (!_IsHidden.HasValue)
                    {
                        OnItemsChanged(_Items, value);
                    }
                    _Items = value;
                    OnPropertyChanged(nameof(Items));
                }
            }
        }

        #endregion

        #region IUIToolBarBaseGroupItemViewModel Implementation

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the item should be hidden or not.
        /// </summary>
        public override bool IsHidden
        {
            // A null or empty collection counts as hidden, because All is true on empty and null
            // compares unequal to false. For example, children that are hidden, hidden, visible
            // give not hidden.
            get => _IsHidden ?? _Items?.All(item => item.IsHidden) != false;
            set
            {
                if (_IsHidden != value)
                {
                    _IsHidden = value;
                    if (_Items != null)
                    {
                        // An explicit value makes child tracking useless, so all item
                        // subscriptions are dropped. Setting null later does not resubscribe until
                        // Items changes.
                        UpdateSubscriptionPropertyChanged(null);
                    }
                    OnPropertyChanged(nameof(IsHidden));
                }
            }
        }

        #endregion

        #endregion
    }
}
