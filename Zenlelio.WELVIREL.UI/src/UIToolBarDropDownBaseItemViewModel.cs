namespace Zenlelio.WELVIREL.UI
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    #endregion

    /// <summary>
    /// ViewModel of DropDownItem element in a <see cref="IUIToolBar"/>.
    /// </summary>
    public class UIToolBarDropDownBaseItemViewModel : UIToolBarItemViewModel, IUIToolBarDropDownBaseItem
    {
        #region Fields

        /// <summary>
        /// Backing field of Items property.
        /// </summary>
        private IEnumerable<IUIDropDownItem> _Items = new UIObservableCollection<IUIDropDownItem>();
        /// <summary>
        /// Backing field of SelectedItem property.
        /// </summary>
        private IUIDropDownItem _SelectedItem;
        /// <summary>
        /// Backing field of SelectedIndex property.
        /// </summary>
        private int _SelectedIndex = -1;
        /// <summary>
        /// Backing field of <see cref="IsHidden"/> property.
        /// </summary>
        private bool? _IsHidden;
        /// <summary>
        /// Items whose property changes are tracked.
        /// </summary>
        private IList<WeakReference<INotifyPropertyChanged>> _SubscribedItems;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="UIToolBarDropDownBaseItemViewModel"/> class.
        /// </summary>
        public UIToolBarDropDownBaseItemViewModel()
        {
            OnItemsChanged(null, _Items);
        }

        #region Methods

        /// <summary>
        /// Manages the <see cref="INotifyCollectionChanged.CollectionChanged"/> event applying changes to the <see cref="UIToolBarDropDownBaseItemViewModel.Items"/> collection.
        /// Caches the new value and raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the <see cref="IsHidden"/> propery.
        /// </summary>
        /// <param name="oldValue">Old value used to cancel the current <see cref="INotifyCollectionChanged.CollectionChanged"/> subscription, if any.</param>
        /// <param name="newValue">The new collection assigned to the <see cref="UIToolBarDropDownBaseItemViewModel.Items"/> collection.</param>
        private void OnItemsChanged(IEnumerable<IUIDropDownItem> oldValue, IEnumerable<IUIDropDownItem> newValue)
        {
            if (oldValue is INotifyCollectionChanged oldNC)
            {
                oldNC.CollectionChanged -= OnItemsCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newNC)
            {
                newNC.CollectionChanged += OnItemsCollectionChanged;
            }

            // Always raises the IsHidden change, even when the new collection is empty.
            UpdateSubscriptionPropertyChanged();
        }

        /// <summary>
        /// Manages changes in the <see cref="UIToolBarDropDownBaseItemViewModel.Items"/> collection updating the <see cref="UIToolBarDropDownBaseItemViewModel._SubscribedItems"/> collection.    
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the <see cref="IsHidden"/> propery.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateSubscriptionPropertyChanged();
        }

        /// <summary>
        /// Manages the <see cref="UIToolBarDropDownBaseItemViewModel._SubscribedItems"/> collection.
        /// </summary>
        private void UpdateSubscriptionPropertyChanged()
        {
            // Plain event handlers are used here, so this item is held by its children until it
            // unsubscribes. Any child already collected is skipped.
            if (_SubscribedItems?.Count > 0)
            {
                foreach (WeakReference<INotifyPropertyChanged> wr in _SubscribedItems)
                {
                    if (wr.TryGetTarget(out INotifyPropertyChanged target))
                    {
                        target.PropertyChanged -= OnItemPropertyChanged;
                    }
                }
                _SubscribedItems = null;
            }

            List<INotifyPropertyChanged> newNPCs = Items?.OfType<INotifyPropertyChanged>().ToList();
            if (newNPCs?.Count > 0)
            {
                _SubscribedItems = new List<WeakReference<INotifyPropertyChanged>>();
                foreach (INotifyPropertyChanged npc in newNPCs)
                {
                    npc.PropertyChanged += OnItemPropertyChanged;
                    _SubscribedItems.Add(new WeakReference<INotifyPropertyChanged>(npc));
                }
            }
            OnPropertyChanged(nameof(IsHidden));
        }

        /// <summary>
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the <see cref="IsHidden"/> propery.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only an IsHidden change of a child is forwarded; all other property changes are
            // ignored.
            if (e.PropertyName == nameof(IsHidden))
            {
                OnPropertyChanged(nameof(IsHidden));
            }
        }

        #endregion Methods

        #region IUIToolBarDropDownBaseItem Implementation

        #region Properties

        /// <summary>
        /// Gets or sets the DropDownItems.
        /// </summary>
        public IEnumerable<IUIDropDownItem> Items
        {
            get => _Items;
            set
            {
                if (_Items != value)
                {
                    IEnumerable<IUIDropDownItem> oldValue = _Items;
                    // The field is stored and Items announced before resubscribing, so the
                    // recomputed IsHidden reads the new collection.
                    _Items = value;
                    OnPropertyChanged(nameof(Items));
                    OnItemsChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected item of the Item property.
        /// </summary>
        public IUIDropDownItem SelectedItem
        {
            get => _SelectedItem;
            set => SetProperty(ref _SelectedItem, value);
        }

        /// <summary>
        /// Gets or sets the index of the selected item in the Items or -1 by default.
        /// </summary>
        public int SelectedIndex
        {
            get => _SelectedIndex;
            set => SetProperty(ref _SelectedIndex, value);
        }
        
        /// <summary>
        /// Gets a value indicating whether the item should be hidden or not.
        /// </summary>
        public override bool IsHidden
        {
            // Hidden when the list is null or empty, or when no child is visible. An explicit
            // value overrides this, yet child changes still raise IsHidden events.
            get => _IsHidden ?? Items?.Any(item => !item.IsHidden) != true;
            set
            {
                if (_IsHidden != value)
                {
                    _IsHidden = value;
                    OnPropertyChanged(nameof(IsHidden));
                }
            }
        }
        #endregion
        #endregion
    }
}
