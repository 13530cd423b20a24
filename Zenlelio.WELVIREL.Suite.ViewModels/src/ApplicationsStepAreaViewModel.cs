/*
 * Base for a selectable step area that owns a list of item view models and links them into a tree
 * of named regions. OnInitialization builds this area's region under a given ancestor, and that
 * region initializes each item's own region the first time its descendants are asked for.
 * Selecting the area, through the setter or by activating its region, stores the region path in
 * settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
	internal abstract class ApplicationsStepAreaViewModel<TItemViewModel> : HeaderedItemsViewModel<TItemViewModel>, IApplicationsStepArea where TItemViewModel : class, ISoftwareBundleItemUiContract
	{
		#region fields

		private readonly ISettingsServiceContract _SettingsService;
		private readonly ILogger<ApplicationsStepAreaViewModel<TItemViewModel>> _Logger;

		private bool _IsSelected;
		/// <summary>
		/// Set once the items have been given their regions; InitItems clears it, so a new item
		/// list is initialized again on the next request.
		/// </summary>
		private bool _AreDescendantRegionsInitialized;

		#endregion

		#region constructor

		/// <summary>
		/// A blank or whitespace region name is rejected; the settings subscription keeps Header
		/// following culture changes.
		/// </summary>
		protected ApplicationsStepAreaViewModel(LocalizationKey headerLocalizationKey, string regionName, ISettingsServiceContract settingsService, ILoggerFactory loggerFactory)
			: base(headerLocalizationKey, default)
		{
			if (string.IsNullOrWhiteSpace(regionName))
				throw new ArgumentNullException(nameof(regionName));
			RegionName = regionName;

			_SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
			_SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;

			_Logger = new Logger<ApplicationsStepAreaViewModel<TItemViewModel>>(
				loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
		}

		#endregion

		#region methods

		public virtual void Update()
		{
			ResetItems();
		}

		public virtual bool OnInitialization(IRegion ancestorRegion, Action<string>? progressObserver = null)
		{
			ArgumentNullException.ThrowIfNull(ancestorRegion);

			// Detaching the previous region on re-initialization stops it from still raising badge
			// notifications here.
			if (Region is not null)
			{
				Region.PropertyChanged -= OnRegionPropertyChanged;
			}

			// The providers run on demand, so IsSelected and Items are read at call time;
			// ancestorRegion must really be a Region, because the ancestor provider casts it.
			Region = new Region(RegionName,
				ancestorProvider: () => (Region)ancestorRegion,
				descendantsProvider: () =>
				{
					// With three items, the first call initializes all three with this Region as
					// ancestor, and later calls only collect their regions.
					if (!_AreDescendantRegionsInitialized)
					{
						foreach (var item in Items)
						{
							item.OnInitialization(Region, progressObserver);
						}
						_AreDescendantRegionsInitialized = true;
					}
					return Items.Select(item => (Region)item.Region).ToList();
				},
				isActiveProvider: () => IsSelected,
				activateHandlerAsync: () =>
				{
					_Logger.LogDebug("Activated region {region}. Setting IsSelected to true", RegionName);
					IsSelected = true; // Will trigger the OnIsSelectedChanged

                    return Task.CompletedTask;
				});

			Region.PropertyChanged += OnRegionPropertyChanged;

			// The setter will not fire again for an unchanged value, so the path for the new
			// region is saved here.
			if (IsSelected)
			{
				OnIsSelectedChanged();
			}

			return true;
		}

		[ExcludeFromCodeCoverage]
		public virtual Task<bool> OnClosingAsync()
		{
			return Task.FromResult(true);
		}

		public virtual void OnIsSelectedChanged()
		{
			_Logger.LogDebug("Step change for region {region}: {selected}", RegionName, IsSelected);
			if (IsSelected && Region is not null)
			{
				var path = Region.GetPath();

				_Logger.LogDebug("Saving last visited step {step}", path);
				_SettingsService.LastVisitedRegionPath = path;
			}
		}

		protected override IReadOnlyList<TItemViewModel> InitItems()
		{
			_AreDescendantRegionsInitialized = false;
			return Array.Empty<TItemViewModel>();
		}

		protected override object LocalizeHeader(object header)
		{
			return ResourcesLocalization.Localize((LocalizationKey)header, _SettingsService.CultureInfo);
		}

		protected virtual void OnRegionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Region.BadgeCount))
			{
				OnPropertyChanged(nameof(BadgeVisibility));
				OnPropertyChanged(nameof(BadgeText));
			}
		}

		private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ISettingsServiceContract.Culture))
			{
				OnPropertyChanged(nameof(Header));
			}
		}

		#endregion

		#region properties

		public IRegion Region { get; private set; }
		public string RegionName { get; }

		/// <summary>
		/// Both badge properties read Region, so OnInitialization must have run first; a count of 0
		/// or less collapses the badge, while 4 shows it as "4".
		/// </summary>
		public string BadgeText => Region.BadgeCount.ToString(System.Globalization.CultureInfo.InvariantCulture);
		public Visibility BadgeVisibility
		{
			get
			{
				if (Region.BadgeCount <= 0)
					return Visibility.Collapsed;
				else
					return Visibility.Visible;
			}
		}

		public bool IsSelected
		{
			get => _IsSelected;
			set
			{
				// The path is saved only when SetProperty reports a real change, so setting true
				// twice saves it once.
				if (SetProperty(ref _IsSelected, value))
				{
					OnIsSelectedChanged();
				}
			}
		}

		IReadOnlyList<ISoftwareBundleItemUiContract> IApplicationsStepArea.Items => Items;

		#endregion
	}
}
