using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Zenlelio.WELVIREL.UI
{
	/// <summary>
	/// Drop-down whose visibility follows its items unless IsHidden is set explicitly.
	/// </summary>
	public class UIToolBarDropDownStatusItemViewModel : UIToolBarItemViewModel, IUIToolBarDropDownStatusItem
	{
		private IEnumerable<IUIDropDownItem> _Items = new UIObservableCollection<IUIDropDownItem>();
		private IUIDropDownItem _SelectedItem;
		private int _SelectedIndex = -1;
		private bool? _IsHidden;
		/// <summary>
		/// Weak references so the unsubscribe pass does not by itself keep replaced items alive.
		/// </summary>
		private IList<WeakReference<INotifyPropertyChanged>> _SubscribedItems;
		private bool _IsChecked;
		private Enum _Icon;

		public UIToolBarDropDownStatusItemViewModel()
		{
			OnItemsChanged(null, _Items);
		}

		private void OnItemsChanged(IEnumerable<IUIDropDownItem> oldValue, IEnumerable<IUIDropDownItem> newValue)
		{
			if (oldValue is INotifyCollectionChanged oldCollection)
			{
				oldCollection.CollectionChanged -= OnItemsCollectionChanged;
			}

			if (newValue is INotifyCollectionChanged newCollection)
			{
				newCollection.CollectionChanged += OnItemsCollectionChanged;
			}

			UpdateSubscriptionPropertyChanged();
		}

		private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateSubscriptionPropertyChanged();
		}

		/// <summary>
		/// Detaches from every previously tracked item before attaching to the current ones, so an
		/// item is never subscribed twice after a collection change.
		/// </summary>
		private void UpdateSubscriptionPropertyChanged()
		{
			if (_SubscribedItems?.Count > 0)
			{
				foreach (var reference in _SubscribedItems)
				{
					if (reference.TryGetTarget(out var observable))
					{
						observable.PropertyChanged -= OnItemPropertyChanged;
					}
				}

				_SubscribedItems = null;
			}

			var observableItems = Items?.OfType<INotifyPropertyChanged>().ToList();
			if (observableItems?.Count > 0)
			{
				_SubscribedItems = new List<WeakReference<INotifyPropertyChanged>>();
				foreach (var observable in observableItems)
				{
					observable.PropertyChanged += OnItemPropertyChanged;
					_SubscribedItems.Add(new WeakReference<INotifyPropertyChanged>(observable));
				}
			}

			// Raised every time because adding or removing items can change the derived
			// visibility.
			OnPropertyChanged(nameof(IsHidden));
		}

		/// <summary>
		/// Only an item's IsHidden change can affect this item's derived visibility.
		/// </summary>
		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(IsHidden))
			{
				OnPropertyChanged(nameof(IsHidden));
			}
		}

		public IEnumerable<IUIDropDownItem> Items
		{
			get => _Items;
			set
			{
				// Only a new collection instance counts; changes inside the same collection arrive
				// through CollectionChanged instead.
				if (!ReferenceEquals(_Items, value))
				{
					var oldValue = _Items;

					_Items = value;
					OnPropertyChanged(nameof(Items));

					OnItemsChanged(oldValue, value);
				}
			}
		}

		public IUIDropDownItem SelectedItem { get => _SelectedItem; set => SetProperty(ref _SelectedItem, value, nameof(SelectedItem)); }
		public int SelectedIndex { get => _SelectedIndex; set => SetProperty(ref _SelectedIndex, value, nameof(SelectedIndex)); }
		public override bool IsHidden
		{
			// With no explicit value, hidden when Items is null, empty or holds only hidden items.
			get => _IsHidden ?? Items?.Any(item => !item.IsHidden) != true;
			set
			{
				// Setting null returns visibility to the value derived from the items.
				if (_IsHidden != value)
				{
					_IsHidden = value;
					OnPropertyChanged(nameof(IsHidden));
				}
			}
		}
		public bool IsSelected { get => _IsChecked; set => SetProperty(ref _IsChecked, value, nameof(IsSelected)); }
		public Enum Icon { get => _Icon; set => SetProperty(ref _Icon, value, nameof(Icon)); }
	}
}
