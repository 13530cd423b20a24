using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// Represent the base class of setting items.
/// </summary>
/// <typeparam name="TItem">The type of the item.</typeparam>
/// <seealso cref="ViewModels.ExplorerAreaItemViewModel" />
/// <seealso cref="UiContracts.ISettingsStepItem" />
[ExcludeFromCodeCoverage]
abstract class SettingsStepItemViewModel<TItem> : ExplorerAreaItemViewModel, ISettingsStepItem
	where TItem : class, ISettingsStepItem
{
	protected bool _IsMainAreaVerticallyScrollable;
	private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
	private bool _IsInitItems;
	private ThreadSafeObservableCollection<TItem> _Items;
	private bool _IsSelected;

	/// <summary>
	/// Initializes a new instance of the <see cref="SettingsStepItemViewModel{TItem}" /> class.
	/// </summary>
	/// <param name="simpleComponentModelService">The service to access view models by contract.</param>
	/// <param name="header">The header.</param>
	/// <param name="regionName">Name of the region.</param>
	/// <param name="index">The index.</param>
	protected SettingsStepItemViewModel(ISimpleComponentModelServiceContract simpleComponentModelService,
		object header,
		string regionName, int index = 0) : base(header, regionName)
	{
		_SimpleComponentModelService = simpleComponentModelService;
		Index = index;
	}

	/// <summary>
	/// Ons the initialization.
	/// </summary>
	/// <param name="ancestorRegion">The ancestor region.</param>
	/// <param name="progressObserver">The progress observer.</param>
	/// <returns>
	/// <see langword="true"/> if the initialization was successful; otherwise, <see langword="false"/>.
	/// </returns>
	/// <exception cref="System.ArgumentNullException">ancestorRegion</exception>
	public override bool OnInitialization(IRegion ancestorRegion, Action<string> progressObserver = null)
	{
		// Detaches the handler from a previous region so a repeated initialization does not
		// subscribe twice.
		ArgumentNullException.ThrowIfNull(ancestorRegion);
		if (Region != null)
		{
			Region.PropertyChanged -= OnRegionPropertyChanged;
		}

		// The callbacks are evaluated lazily, so child regions reflect Items as it is when the
		// region reads it, not as it was at creation.
		Region = new Region(
			RegionName,
			() => (Region)ancestorRegion,
			() => [.. Items.Select(item => (Region)item.Region)],
			() => IsSelected,
			() =>
			{
				IsSelected = true;
				return Task.CompletedTask;
			},
			GetBadgeCount
		);

		Region.PropertyChanged += OnRegionPropertyChanged;

		// All stops at the first child that fails, so later children are not initialized.
		return Items.All(step => step.OnInitialization(Region, progressObserver));
	}

	/// <summary>
	/// Virtual method to notify if this Selectable item is selected or unselected.
	/// </summary>
	public virtual void OnSelectionChanged()
	{
		// Only a selected item re-announces scrollability, so the main area reads the value of the
		// item it is showing.
		if (_IsSelected)
		{
			OnPropertyChanged(nameof(IsMainAreaVerticallyScrollable));
		}
	}

	/// <summary>
	/// Resets the items.
	/// </summary>
	protected virtual void ResetItems()
	{
		// The collection is rebuilt on the next read of Items, which then asks the component
		// service for the contracted view models again.
		_Items = null;
		_IsInitItems = false;
		OnPropertyChanged(nameof(Items));
	}

	/// <summary>
	/// Inits the items.
	/// </summary>
	/// <returns>The observable collection.</returns>
	private ThreadSafeObservableCollection<TItem> InitItems()
	{
		// Children are sorted by Index, for example 1 before 99. Items with equal Index keep the
		// service's order.
		return new(_SimpleComponentModelService.GetContractedViewModelsWithException<TItem>().OrderBy(item => item.Index));
	}

	#region Items

	/// <summary>
	/// Gets the additional settings.
	/// </summary>
	/// <value>The additional settings.</value>
	public IReadOnlyObservableCollection<TItem> Items
	{
		get
		{
			// A flag is used instead of a null check, so InitItems runs once per reset even if it
			// returns an empty collection.
			if (_IsInitItems == false)
			{
				_IsInitItems = true;
				_Items = InitItems();
			}

			return _Items;
		}
	}

	#endregion

	#region Implementation of ISettingsStepItem

	/// <summary>
	/// Gets the index of this step item.
	/// </summary>
	public int Index { get; }

	/// <summary>
	/// Gets a value indicating whether this instance is available.
	/// </summary>
	public virtual bool IsAvailable { get; set; } = true;

	#endregion Implementation of ISettingsStepItem

	#region Implementation of IMainAreaItem

	/// <summary>
	/// Gets a value indicating whether the scrollbars are vertical.
	/// </summary>
	public bool IsMainAreaVerticallyScrollable => _IsMainAreaVerticallyScrollable;

	#endregion Implementation of IMainAreaItem

	#region Implementation of ISelectableItem

	/// <summary>
	/// Gets or sets a value indicating whether this instance is selected.
	/// </summary>
	/// <value><see langword="true"/> if this instance is selected; otherwise, <see langword="false"/>.</value>
	public bool IsSelected
	{
		get => _IsSelected;
		set
		{
			if (SetProperty(ref _IsSelected, value))
			{
				OnSelectionChanged();
			}
		}
	}

	#endregion Implementation of ISelectableItem

	#region Implementation of ISettingsStepItem

	IReadOnlyObservableCollection<ISettingsStepItem> ISettingsStepItem.Items => Items;

	#endregion Implementation of ISettingsStepItem

	#region Implementation of IHeaderedItems

	IReadOnlyList<IHeadered> IHeaderedItems.Items => Items;

	#endregion Implementation of IHeaderedItems
}
