/*
 * Wraps one source item of a UITable as a tree node. It turns the table's property paths into
 * BindingResolver objects and listens to their ChainChanged events, which it relays as
 * property-change notifications. Child nodes come from a hierarchical collection property. Changes
 * to that collection, reported by INotifyCollectionChanged or IBindingList, are run on the table's
 * dispatcher and become add, remove, move or reset operations on _Children. Dispose unhooks
 * events, disposes resolvers and children recursively, and removes the node from the table's two
 * lookup dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
	public partial class UITable
	{
		internal partial class ItemData : UIViewModel, IItemData, IDisposable, IEnumerable<ItemData>
		{
			/// <summary>
			/// Starts as ItemId.Root, the same value Dispose puts back into Id when the node is
			/// torn down.
			/// </summary>
			private ItemId _Id = ItemId.Root;
			private double _SeparatorMargin = 7;

			public ItemData(UITable table, object item, ItemData ancestor)
			{
				Table = table;
				Ancestor = ancestor;
				Item = item;
				// Selection, highlight and separator state are seeded from the table's lists when
				// the node is built. They are written to fields, so no change notification fires
				// here.
				_IsSelected = Table.SelectedItem == Item || (Table.SelectedItemsList != null && Table.SelectedItemsList.Contains(Item));
				_IsHighlighted = Table.HighlightedItemsList != null && Table.HighlightedItemsList.Contains(Item);
				_HasSeparator = Table.SeparatedItemsList != null && Table.SeparatedItemsList.Contains(Item);
				_IsCellReadOnlyProperties = new Dictionary<int, BindingResolver<bool>>();
				// One resolver is created per column index. A null path stores a null entry, which
				// GetIsCellReadOnly treats as not read-only.
				foreach (var pair in Table._IsCellReadOnlyPropertyPaths)
				{
					_IsCellReadOnlyProperties[pair.Key] = pair.Value == null ? null : new BindingResolver<bool>(Item, pair.Value, false);
				}
				// Only valid resolvers are subscribed, and Dispose mirrors this by checking
				// IsValid before unsubscribing.
				_IsCellReadOnlyProperties.Where(pair => pair.Value?.IsValid == true)
					.ToList()
					.ForEach(pair =>
					{
						pair.Value.PropertyChain.ChainChanged += OnIsCellReadOnlyPropertyChanged;
					});
				// The first notification is queued with InvokeAsync at Send priority, so it runs
				// after the constructor returns rather than inside it. With no Dispatcher the
				// initial call is skipped.
				Table.Dispatcher?.InvokeAsync(() => { OnIsCellReadOnlyPropertyChanged(this, EventArgs.Empty); }, DispatcherPriority.Send);

				_ExpandModeProperty = new BindingResolver<EUITableItemExpandMode>(Item, Table._ExpandModePropertyPath, EUITableItemExpandMode.None);
				if (_ExpandModeProperty.IsValid)
				{
					_ExpandModeProperty.PropertyChain.ChainChanged += OnExpandModePropertyChanged;
					Table.Dispatcher?.InvokeAsync(() => { OnExpandModePropertyChanged(this, EventArgs.Empty); }, DispatcherPriority.Send);
				}
				_ExpanderVisibilityProperty = new BindingResolver<EUITableItemExpanderVisibility>(Item, Table._ExpanderVisibilityPropertyPath, EUITableItemExpanderVisibility.Visible);
				if (_ExpanderVisibilityProperty.IsValid)
				{
					_ExpanderVisibilityProperty.PropertyChain.ChainChanged += OnExpanderVisibilityPropertyChanged;
					Table.Dispatcher?.InvokeAsync(() => { OnExpanderVisibilityPropertyChanged(this, EventArgs.Empty); }, DispatcherPriority.Send);
				}
				_IsExpandedProperty = new BindingResolver<bool>(Item, Table._IsExpandedPropertyPath, false);
				if (_IsExpandedProperty.IsValid)
				{
					_IsExpandedProperty.PropertyChain.ChainChanged += OnIsExpandedPropertyChanged;
					Table.Dispatcher?.InvokeAsync(() => { OnIsExpandedPropertyChanged(this, EventArgs.Empty); }, DispatcherPriority.Send);
				}
				// Picks the first non-null path in key order. For example, keys 2→"A", 0→null and
				// 1→"B" give "B".
				_LeftLabelProperty = new BindingResolver<object>(Item, Table._LeftLabelPropertyPaths.OrderBy(p => p.Key).Select(p => p.Value).FirstOrDefault(t => t != null), null);
				if (_LeftLabelProperty.IsValid)
				{
					_LeftLabelProperty.PropertyChain.ChainChanged += OnLeftLabelPropertyChanged;
					Table.Dispatcher?.InvokeAsync(() => { OnLeftLabelPropertyChanged(this, EventArgs.Empty); }, DispatcherPriority.Send);
				}
				_LeftLabelOffsetProperty = new BindingResolver<double>(Item, Table._LeftLabelOffsetPropertyPaths.OrderBy(p => p.Key).Select(p => p.Value).FirstOrDefault(t => t != null), 0);
				if (_LeftLabelOffsetProperty.IsValid)
				{
					_LeftLabelOffsetProperty.PropertyChain.ChainChanged += OnLeftLabelOffsetPropertyChanged;
					Table.Dispatcher?.InvokeAsync(() => { OnLeftLabelOffsetPropertyChanged(this, EventArgs.Empty); }, DispatcherPriority.Send);
				}
				_RowColorProperty = new BindingResolver<EUITableRowColors>(Item, Table._RowColorPropertyPaths.OrderBy(p => p.Key).Select(p => p.Value).FirstOrDefault(t => t != null), EUITableRowColors.None);
				if (_RowColorProperty.IsValid)
				{
					_RowColorProperty.PropertyChain.ChainChanged += OnRowColorPropertyChanged;
					Table.Dispatcher?.InvokeAsync(() => { OnRowColorPropertyChanged(this, EventArgs.Empty); }, DispatcherPriority.Send);
				}

				// Unlike the other resolvers, the children handler runs synchronously. This means
				// _ChildrenCollection is already set and hooked when the constructor returns; the
				// child nodes themselves are built later on the dispatcher.
				_ChildrenCollectionProperty = new BindingResolver<IEnumerable<object>>(Item, Table._HierarchicalPropertyPath, null);
				_ChildrenCollection = null;
				if (_ChildrenCollectionProperty.IsValid)
				{
					_ChildrenCollectionProperty.PropertyChain.ChainChanged += OnChildrenCollectionPropertyChanged;
					OnChildrenCollectionPropertyChanged(this, EventArgs.Empty);
				}
			}

			/// <summary>
			/// Each resolver is unsubscribed before it is disposed. The table dictionaries are
			/// cleaned using Id and Item, so those removals must stay ahead of the lines that reset
			/// Id and Item at the end.
			/// </summary>
			public void Dispose()
			{
				if (_ChildrenCollectionProperty != default)
				{
					if (_ChildrenCollectionProperty.IsValid)
					{
						_ChildrenCollectionProperty.PropertyChain.ChainChanged -= OnChildrenCollectionPropertyChanged;
					}
					_ChildrenCollectionProperty.Dispose();
					_ChildrenCollectionProperty = default;
				}
				if (_IsExpandedProperty != default)
				{
					if (_IsExpandedProperty.IsValid)
					{
						_IsExpandedProperty.PropertyChain.ChainChanged -= OnIsExpandedPropertyChanged;
					}
					_IsExpandedProperty.Dispose();
					_IsExpandedProperty = default;
				}
				if (_IsCellReadOnlyProperties != default)
				{
					_IsCellReadOnlyProperties.Where(pair => pair.Value != default).ToList().ForEach(pair =>
					{
						if (pair.Value.IsValid)
						{
							pair.Value.PropertyChain.ChainChanged -= OnIsCellReadOnlyPropertyChanged;
						}
						pair.Value.PropertyChain.Dispose();
					});
					_IsCellReadOnlyProperties.Clear();
				}
				if (_ExpandModeProperty != default)
				{
					if (_ExpandModeProperty.IsValid)
					{
						_ExpandModeProperty.PropertyChain.ChainChanged -= OnExpandModePropertyChanged;
					}
					_ExpandModeProperty.Dispose();
					_ExpandModeProperty = default;
				}
				if (_ExpanderVisibilityProperty != null)
				{
					if (_ExpanderVisibilityProperty.IsValid)
					{
						_ExpanderVisibilityProperty.PropertyChain.ChainChanged -= OnExpanderVisibilityPropertyChanged;
					}
					_ExpanderVisibilityProperty.Dispose();
					_ExpanderVisibilityProperty = default;
				}
				if (_LeftLabelProperty != default)
				{
					if (_LeftLabelProperty.IsValid)
					{
						_LeftLabelProperty.PropertyChain.ChainChanged -= OnLeftLabelPropertyChanged;
					}
					_LeftLabelProperty.Dispose();
					_LeftLabelProperty = default;
				}
				if (_LeftLabelOffsetProperty != null)
				{
					if (_LeftLabelOffsetProperty.IsValid)
					{
						_LeftLabelOffsetProperty.PropertyChain.ChainChanged -= OnLeftLabelOffsetPropertyChanged;
					}
					_LeftLabelOffsetProperty.Dispose();
					_LeftLabelOffsetProperty = default;
				}
				if (_RowColorProperty != null)
				{
					if (_RowColorProperty.IsValid)
					{
						_RowColorProperty.PropertyChain.ChainChanged -= OnRowColorPropertyChanged;
					}
					_RowColorProperty.Dispose();
					_RowColorProperty = default;
				}
				// Children are disposed recursively, so disposing one node tears down its whole
				// subtree and removes each descendant from the table dictionaries.
				if (_Children != default)
				{
					_Children.ForEach(c => { c.Dispose(); });
					_Children = default;
				}
				if (_ChildrenCollection is INotifyCollectionChanged collection)
				{
					collection.CollectionChanged -= OnCollectionChanged;
				}
				_ChildrenCollection = default;
				// Clears the table's remembered previous selection if it refers to this item, so
				// it does not point at a discarded node.
				if (Table._PrevSelectedItem == Item)
				{
					Table._PrevSelectedItem = null;
				}

				Table._ItemIdToItemDataDictionary.Remove(Id);
				Table._ItemToItemDataDictionary.Remove(Item);

				_Row = default;
				Id = ItemId.Root;
				Table = default;
				Ancestor = default;
				Item = default;
			}

			/// <summary>
			/// Expands this node, if it is expandable, and then walks Ancestor links up to the
			/// root, expanding each expandable ancestor along the way.
			/// </summary>
			public void ExpandHierarchyUp()
			{
				if (IsExpandable)
				{
					IsExpanded = true;
				}

				for (var parent = Ancestor; parent != default; parent = parent.Ancestor)
				{
					if (parent.IsExpandable)
					{
						parent.IsExpanded = true;
					}
				}
			}

			/// <summary>
			/// Matches any ancestor at any depth, not just the direct parent, by reference. A node
			/// is not a child of itself.
			/// </summary>
			public bool IsChildOf(IItemData item)
			{
				for (var parent = Ancestor; parent != default; parent = parent.Ancestor)
				{
					if (parent == item)
					{
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Before any children are built, an empty enumerator is returned instead of null, so
			/// foreach over a leaf simply does nothing.
			/// </summary>
			public IEnumerator<ItemData> GetEnumerator()
			{
				if(_Children == null)
				{
					return _EmptyEnumerator;
				}

				var enumerator = _Children.GetEnumerator();

				return enumerator;
			}

			/// <summary>
			/// Move is found by reflection on an ObservableCollection&lt;T&gt; type and invoked
			/// with the two indexes. For a collection of any other type nothing is moved, yet true
			/// is still returned.
			/// </summary>
			public bool MoveItem(int oldIndex, int newIndex)
			{
				var type = _ChildrenCollection.GetType();
				if (TypeHelpers.IsAssignableFromGenericType(typeof(ObservableCollection<>), type))
				{
					var method = type.GetMethod("Move");

					if(method == null)
					{
						return false;
					}

					method.Invoke(_ChildrenCollection, new object[] { oldIndex, newIndex });
				}

				return true;
			}

			/// <summary>
			/// Add, Insert and Remove change only the source collection. The matching ItemData
			/// changes arrive through the collection's change events, if the collection raises
			/// them.
			/// </summary>
			public bool AddItem(object item)
			{
				if(!(_ChildrenCollection is System.Collections.IList list))
				{
					return false;
				}

				list.Add(item);

				return true;
			}

			public bool InsertItem(int index, object item)
			{
				if (!(_ChildrenCollection is System.Collections.IList list))
				{
					return false;
				}

				list.Insert(index, item);

				return true;
			}

			public bool RemoveItem(object item)
			{
				if (!(_ChildrenCollection is System.Collections.IList list))
				{
					return false;
				}

				list.Remove(item);

				return true;
			}

			/// <summary>
			/// Returns the next sibling, or null at the end. For example, with siblings [a,b,c] and
			/// this node b, the index is 2 and c is returned; for c the index is 3, which is not
			/// below 3, so null comes back.
			/// </summary>
			public ItemData GetNextLocal()
			{
				int index;

				if (Ancestor != default)
				{
					index = Ancestor._Children.FindIndex(item => item == this) + 1;
					if(index >= Ancestor._Children.Count)
					{
						return null;
					}

					return Ancestor._Children[index];
				}
				else
				{
					// A root node has no Ancestor, so its siblings are found by enumerating the
					// table's ItemsSource.
					var items = Table.ItemsSource.Cast<object>().ToList();
					index = items.FindIndex(item => item == Item) + 1;
					if (index >= items.Count)
					{
						return null;
					}

					// The indexer throws KeyNotFoundException if the next source item has no
					// ItemData registered.
					return Table._ItemToItemDataDictionary[items[index]];
				}
			}

			/// <summary>
			/// Collects this node plus every descendant by recursion, with Union dropping
			/// duplicates. A leaf returns a one-element array.
			/// </summary>
			public IEnumerable<ItemData> GetBranch()
			{
				if (_Children == default)
				{
					return new ItemData[] { this };
				}

				return _Children.AsParallel().Aggregate((IEnumerable<ItemData>)new ItemData[] { this }, (list, c) => list.Union(c.GetBranch()).ToList()).ToList();
			}

			/// <summary>
			/// Ordered from the root down to the direct parent. For the chain R → A → this, the
			/// result is [R, A]; a root node gets an empty array.
			/// </summary>
			public IEnumerable<ItemData> GetAncestors()
			{
				if (Ancestor == default)
				{
					return Array.Empty<ItemData>();
				}

				return Ancestor.GetAncestors().Concat(new[] { Ancestor });
			}

			public override string ToString() =>
				$"ancestor: {Ancestor?.Item?.ToString() ?? "null"} - {{{Ancestor?.Id.ToString()}}} | item: {Item?.ToString() ?? "null"} - {{{Id.ToString()}}} | row: {Row?.ToString() ?? "null"} | children: {_Children?.Count ?? 0}";

			/// <summary>
			/// Returns false when the index has no entry, the entry is null, or its resolver is
			/// invalid.
			/// </summary>
			public bool GetIsCellReadOnly(int index)
			{
				if (_IsCellReadOnlyProperties != default && _IsCellReadOnlyProperties.ContainsKey(index))
				{
					var isCellReadOnly = _IsCellReadOnlyProperties[index];
					return isCellReadOnly?.IsValid == true && isCellReadOnly.Value;
				}

				return false;
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

			#region Event Handling

			private void OnIsCellReadOnlyPropertyChanged(object sender, EventArgs eventArgs)
			{
			}

			/// <summary>
			/// Raises notifications for both IsExpanded and IsExpandable so that bindings to either
			/// re-read them when the expand mode changes.
			/// </summary>
			private void OnExpandModePropertyChanged(object sender, EventArgs eventArgs)
			{
				OnPropertyChanged(() => IsExpanded);
				OnPropertyChanged(() => IsExpandable);
			}

			private void OnExpanderVisibilityPropertyChanged(object sender, EventArgs eventArgs)
			{
				OnPropertyChanged(() => ExpanderVisibility);
			}

			private void OnLeftLabelPropertyChanged(object sender, EventArgs eventArgs)
			{
				OnPropertyChanged(() => LeftLabel);
			}

			private void OnLeftLabelOffsetPropertyChanged(object sender, EventArgs eventArgs)
			{
				OnPropertyChanged(() => LeftLabelOffset);
			}

			private void OnRowColorPropertyChanged(object sender, EventArgs eventArgs)
			{
				OnPropertyChanged(() => RowColor);
			}

			/// <summary>
			/// Pushes the source value through the IsExpanded setter. The validity check also
			/// guards against calls after Dispose has cleared the resolver.
			/// </summary>
			private void OnIsExpandedPropertyChanged(object sender, EventArgs eventArgs)
			{
				if (_IsExpandedProperty?.IsValid == true)
				{
					IsExpanded = _IsExpandedProperty.Value;
				}
			}

			/// <summary>
			/// The old collection is unhooked before the field is replaced; otherwise it would keep
			/// calling this node. INotifyCollectionChanged takes precedence over IBindingList.
			/// </summary>
			private void OnChildrenCollectionPropertyChanged(object sender, EventArgs eventArgs)
			{
				if (_ChildrenCollection is INotifyCollectionChanged notifyCollectionChanged)
				{
					notifyCollectionChanged.CollectionChanged -= OnCollectionChanged;
				}
				else if (_ChildrenCollection is IBindingList bindingList)
				{
					bindingList.ListChanged -= OnListChanged;
				}

				_ChildrenCollection = _ChildrenCollectionProperty?.IsValid == true ? _ChildrenCollectionProperty.Value : null;

				if (_ChildrenCollection is INotifyCollectionChanged notifyCollectionChanged2)
				{
					notifyCollectionChanged2.CollectionChanged += OnCollectionChanged;
				}
				else if (_ChildrenCollection is IBindingList bindingList2)
				{
					bindingList2.ListChanged += OnListChanged;
				}

				OnPropertyChanged(() => IsExpandable);

				if (!(Table is null) && _ChildrenCollection != null)
				{
					// The deferred rebuild uses only counts. If _Children holds 3 nodes and the
					// collection 5, a Reset runs. Equal counts skip it even when the contents
					// differ.
					Table.Dispatcher?.InvokeAsync(() =>
					{
						if (_Children == null || _Children.Count != _ChildrenCollection.Count())
						{
							OnCollectionChanged(_ChildrenCollection, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
						}
					}, DispatcherPriority.Send);
				}
			}

			/// <summary>
			/// Only these four change types force a Reset. ItemChanged and property-descriptor
			/// changes are ignored because they do not alter the tree's shape.
			/// </summary>
			private void OnListChanged(object sender, ListChangedEventArgs args)
			{
				switch (args.ListChangedType)
				{
					case ListChangedType.Reset:
					case ListChangedType.ItemAdded:
					case ListChangedType.ItemDeleted:
					case ListChangedType.ItemMoved:
						OnCollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
						break;
				}
			}

			/// <summary>
			/// Late events after Dispose, once Table is null, are dropped. Otherwise the work runs
			/// synchronously on the dispatcher thread, directly if already on it or through Invoke
			/// if not.
			/// </summary>
			private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
			{
				if (Table is null)
				{
					return;
				}

				if (Table.Dispatcher?.CheckAccess() == true)
				{
					OnCollectionChanged(args);
				}
				else
				{
					Table.Dispatcher?.Invoke(() => OnCollectionChanged(args));
				}
			}

			/// <summary>
			/// HasChildren and IsExpanded are captured first so that notifications fire only when
			/// the update actually changes them.
			/// </summary>
			private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
			{
				var hasChildren = HasChildren;
				var expanded = IsExpanded;

				switch (_ChildrenCollection)
				{
					case System.Collections.IList _:
						switch (args.Action)
						{
							case NotifyCollectionChangedAction.Add:
								AddItems(args);
								break;
							case NotifyCollectionChangedAction.Remove:
								RemoveItems(args, true);
								break;
							case NotifyCollectionChangedAction.Replace:
							case NotifyCollectionChangedAction.Move:
								MoveReplaceItems(args);
								break;
							case NotifyCollectionChangedAction.Reset:
							default:
								ResetItems();
								break;
						}
						break;
					// A collection that is not an IList has no usable indexes, so every change
					// rebuilds the children from scratch.
					default:
						ResetItems();
						break;
				}

				if (hasChildren != HasChildren)
				{
					OnPropertyChanged(() => HasChildren);
				}

				if (expanded != IsExpanded)
				{
					OnPropertyChanged(() => IsExpanded);
				}
			}

			private void AddItems(NotifyCollectionChangedEventArgs args, int offset = 0)
			{
				if (args.NewItems != null && args.NewItems.Count > 0)
				{
					var list = (System.Collections.IList) _ChildrenCollection;
					var start = args.NewStartingIndex + offset;
					// A NewStartingIndex of -1 means the position is unknown, and the items are
					// assumed to be appended. For example, a list of 5 with 2 new items gives
					// index 3.
					var index = start >= 0 ? start : list.Count - args.NewItems.Count;
					// Hands the new source items to ItemManagement.AddItems together with this
					// node, the table's id dictionary and the overload below as a callback.
					ItemManagement.AddItems(Table, index, Table._ItemIdToItemDataDictionary, args.NewItems, this, AddItems);
				}
			}

			private void AddItems(IEnumerable<ItemData> items)
			{
				// Reuses the array when one is passed, so the sequence is enumerated only once.
				var inner_args = items is ItemData[] _items ? _items : items.ToArray();
				foreach (var item in inner_args)
				{
					if (_Children == null)
					{
						_Children = new List<ItemData>();
					}
					// Each node is inserted at the last component of its Id path. For example,
					// Indexes [0,2,1] puts it at position 1. Items are inserted in order, so
					// earlier inserts shift later positions.
					_Children.Insert(item.Id.Indexes.Last(), item);
				}
				// The table is told about the new nodes only after _Children already holds them.
				Table.AddItems(inner_args);
			}

			#endregion
		}
	}
}
