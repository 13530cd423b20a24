/*
 * Builds a step whose children are steps of type TItem, held in a collection that is created
 * lazily on first access of Items. OnInitialization builds this step's own Region and then
 * initializes each child under it. The region reads its parent, children, selection and badge
 * count through delegates. Weak property listeners are re-registered on every collection change
 * and forward each child's IsSelected changes, which keep SelectedItem pointing at the child that
 * reports being selected. Nested steps are flattened in order to find the selected leaf.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.UI;


namespace Zenlelio.WELVIREL.Suite.ViewModels
{
	/// <summary>
	/// Composite base view model class that holds a list of steps.
	/// </summary>
	[SuppressMessage("Minor Bug", "S3881:\"IDisposable\" should be implemented correctly", Justification = "Not necessary for this class.")]
	[SuppressMessage("Design", "CA1063:Implement IDisposable Correctly", Justification = "Not necessary for this class.")]
	internal abstract class CompositeStepViewModel<TItem> : BaseStepViewModel, ICompositeStep where TItem : class, IStep
	{
		#region fields

		/// <summary>
		/// Set before InitItems runs; ResetItems clears it so the next Items access builds a fresh
		/// collection.
		/// </summary>
		private bool _IsInitItems;
		private IReadOnlyObservableCollection<TItem>? _Items;
		private TItem? _SelectedItem;

		private readonly IUIWeakPropertyEventListeners _ItemListeners;

		#endregion

		protected CompositeStepViewModel(object? header, string? regionName, Enum? icon, StepGroup? stepGroup, ISettingsServiceContract settingsService, IUIWeakEventListenerService weakEventListenerService, ILoggerFactory loggerFactory, ITelemetryLoggerFactory telemetryLoggerFactory) : base(header, regionName, icon, stepGroup, settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
		{
			// The listener set and its handler are created once per instance; OnStepsChanged only
			// changes what they listen to.
			_ItemListeners = weakEventListenerService.CreateWeakPropertyEventListeners();
			_ItemListeners.PropertyChanged += OnStepPropertyChanged;
		}

		#region Methods

		public override bool OnInitialization(IRegion ancestorRegion, Action<string>? progressObserver = null)
		{
			ArgumentNullException.ThrowIfNull(ancestorRegion);

			// Detach from the previous region before replacing it, so repeated initialization
			// leaves no handler on the old region.
			if (Region is not null)
				Region.PropertyChanged -= OnRegionPropertyChanged;

			// A blank RegionName gives this step no region of its own, so children are initialized
			// under the ancestor region instead. The children delegate reads Items on each call,
			// so later additions are included.
			Region = string.IsNullOrWhiteSpace(RegionName) ? null : new Region(RegionName!,
				() => (Region)ancestorRegion,
				() => Items.Select(item => (Region)item.Region).ToList(),
				() => IsSelected,
				() =>
				{
					IsSelected = true;
					return Task.CompletedTask;
				},
				GetBadgeCount);

			if (Region is not null)
				Region.PropertyChanged += OnRegionPropertyChanged;

			// All stops at the first child that returns false, so later children are not
			// initialized; an empty Items returns true.
			return Items.All(step => step.OnInitialization(Region ?? ancestorRegion, progressObserver));
		}

		/// <summary>
		/// Searches only the flattened leaves, so a selected composite child is not returned
		/// itself, only a selected leaf inside it.
		/// </summary>
		public override IStep? GetSelectedStep() => GetsNestedSteps().FirstOrDefault(item => item.IsSelected);

		public virtual IReadOnlyList<IStep> GetsNestedSteps()
		{
			// Composite children are replaced by their own flattened steps in order: children [A,
			// C(B1, B2), D] give [A, B1, B2, D].
			return Items.Select(item => item is ICompositeStep compositeStep ? compositeStep.GetsNestedSteps() : [item]).SelectMany(steps => steps).ToArray();
		}

		protected virtual ThreadSafeObservableCollection<TItem> InitItems()
		{
			var result = new ThreadSafeObservableCollection<TItem>();
			// Subscribing here is what drives listener registration; an override that does not
			// call this method must attach OnStepsChanged itself.
			result.CollectionChanged += OnStepsChanged;

			return result;
		}

		protected virtual void ResetItems()
		{
			// Fields are cleared directly rather than through the SelectedItem setter, so
			// MainAreaContent is not raised here.
			_SelectedItem = default;
			_Items = default;
			_IsInitItems = false;

			OnPropertyChanged(nameof(Items));
			OnPropertyChanged(nameof(SelectedItem));
		}

		private void OnStepPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (sender is TItem step && e.PropertyName == nameof(IStep.IsSelected))
			{
				// Deselecting the current item clears SelectedItem, and selecting a different item
				// moves the selection to it. Deselecting an item that is not current leaves
				// SelectedItem unchanged.
				if (SelectedItem == step && step.IsSelected is false)
					SelectedItem = default;
				else if (SelectedItem != step && step.IsSelected)
					SelectedItem = step;
			}
		}

		#endregion

		#region properties

		public IReadOnlyObservableCollection<TItem> Items
		{
			get
			{
				if (!_IsInitItems)
				{
					_IsInitItems = true;
					_Items = InitItems();
				}

				return _Items!;
			}
		}

		public TItem? SelectedItem
		{
			get => _SelectedItem;
			set
			{
				// MainAreaContent is raised only when SetProperty reports an actual change of
				// value.
				if (SetProperty(ref _SelectedItem, value))
					OnPropertyChanged(nameof(MainAreaContent));
			}
		}

		#endregion

		#region ICompositeStep implementation

		[ExcludeFromCodeCoverage]
		IReadOnlyObservableCollection<IStep> ICompositeStep.Items => Items;

		[ExcludeFromCodeCoverage]
		IReadOnlyList<IHeadered> IHeaderedItems.Items => Items;
		
		/// <inheritdoc />
		[ExcludeFromCodeCoverage]
		IStep? ICompositeStep.SelectedItem { get => SelectedItem; set => SelectedItem = value as TItem; }

		#endregion

		private void OnStepsChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			_ItemListeners.UnregisterAll();
			// Each change drops every registration and registers the sending collection again, so
			// added items gain listeners and removed ones lose them. The cast expects the
			// collection type created in InitItems.
			_ItemListeners.Register((ThreadSafeObservableCollection<TItem>)sender!, [string.Empty]);
		}
	}
}
