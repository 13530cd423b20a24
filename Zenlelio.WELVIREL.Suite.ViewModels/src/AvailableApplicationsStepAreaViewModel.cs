/*
 * Builds the list of available software bundle items from the software data service and rebuilds
 * it whenever the service's software collection changes. Before each reset, the current items are
 * saved in a snapshot, and InitItems uses that snapshot once: an item whose name matches a new
 * bundle group is updated in place instead of being recreated. IsRefreshing changes on the service
 * are raised again as this view model's own property change. The view supplies a scroll-to-top
 * delegate through the inverse contract, and ScrollToTop calls it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(IAvailableApplicationsStepAreaUiContract))]
    internal class AvailableApplicationsStepAreaViewModel : ApplicationsStepAreaViewModel<IAvailableSoftwareBundleItemUiContract>, IAvailableApplicationsStepAreaUiContractInverse
    {
        #region backing fields

        private readonly ISoftwareDataServiceContract _SoftwareDataService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly ILogger<AvailableApplicationsStepAreaViewModel> _Logger;

        #endregion backing fields

        #region Fields

        private Action? _ScrollToTopFunc;
        /// <summary>
        /// Holds the items saved by ResetItems. InitItems reads this and then empties it, so old
        /// items can be reused only in the next rebuild.
        /// </summary>
        private IAvailableSoftwareBundleItemUiContract[] _OldItems = [];

        #endregion Fields

        #region Properties

        /// <summary>
        /// Reads the value straight from the service; OnSoftwareDataServicePropertyChanged raises
        /// the change notification for bindings.
        /// </summary>
        public bool IsRefreshing => _SoftwareDataService.IsRefreshing;

        public IAvailableSoftwareBundleItemUiContract? SelectedItem
        {
            get;
            set => SetProperty(ref field, value);
        }

        IReadOnlyList<IAvailableSoftwareBundleItemUiContract> IAvailableApplicationsStepAreaUiContract.Items => Items;

#pragma warning disable S6444 // we need to set this property, because pref bindings with functional components do not work.
        [ExcludeFromCodeCoverage]
        Action? IAvailableApplicationsStepAreaUiContractInverse.ScrollToTopFunc
        {
            // ScrollToTop does nothing until the view sets this delegate.
            set => SetProperty(ref _ScrollToTopFunc, value);
        }
#pragma warning restore S6444 // we need to set this property, because pref bindings with functional components do not work.

        #endregion Properties

        #region Constructor

        [ImportingConstructor]
        public AvailableApplicationsStepAreaViewModel([Import] ISoftwareDataServiceContract softwareDataService, [Import] ISettingsServiceContract settingsService, [Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] ILoggerFactory loggerFactory) : base(LocalizationKey.AVAILABLE_APPLICATIONS, "AvailableApplications", settingsService, loggerFactory)
        {
            _SoftwareDataService = softwareDataService;
            _SettingsService = settingsService;
            _SimpleComponentModelService = simpleComponentModelService;

            // Both handlers are attached here: any change to the software list resets the items,
            // and a refresh state change is passed on.
            _SoftwareDataService.PropertyChanged += OnSoftwareDataServicePropertyChanged;
            _SoftwareDataService.SoftwareList.CollectionChanged += OnSoftwareListCollectionChanged;
            _Logger = new Logger<AvailableApplicationsStepAreaViewModel>(loggerFactory);

            _Logger.LogTrace("ViewModel is created");
        }

        #endregion Constructor

        #region public Methods

        [ExcludeFromCodeCoverage]
        public void ScrollToTop() => _ScrollToTopFunc?.Invoke();

        #endregion public Methods

        #region protected Methods

        [ExcludeFromCodeCoverage]
        protected override void ResetItems()
        {
            // The snapshot must be taken before the base reset so InitItems can match new groups
            // against the old items; if Items is null, an empty array is used.
            _OldItems = Items?.ToArray() ?? [];
            base.ResetItems();
            Region?.InvalidateBadges();
        }

        protected override IReadOnlyList<IAvailableSoftwareBundleItemUiContract> InitItems()
        {
            base.InitItems();

            // The list is copied with ToArray first, so the query runs on a fixed copy. Only
            // installed or available bundles are kept, grouped by name plus major version, and a
            // group is dropped if none of its entries is available. The rest are regrouped by name
            // and sorted by the display name of each group's highest version in the current
            // culture. Example: bundle X with 1.x only installed and 2.x available gives one group
            // "X" holding only the 2.x entries.
            IOrderedEnumerable<IGrouping<string, ISoftware>> softwareBundles = _SoftwareDataService.SoftwareList.ToArray().Where(s => (s.IsAvailableInUpdateSource || s.IsInstalled) && s.Type == SoftwareType.Bundle).GroupBy(s => s.Name + s.MajorVersion).Where(bundles => bundles.Any(s => s.IsAvailableInUpdateSource))
                                                                                                                                                                                                                                                                   .SelectMany(bundle => bundle)
                                                                                                                                                                                                                                                                   .GroupBy(s => s.Name)
                                                                                                                                                                                                                                                                   .OrderBy(bundle => bundle.MaxBy(s => s.Version)!.OneLineDisplayName[_SettingsService.Culture]);

            // The field is copied to a local and cleared so that a later InitItems without a new
            // ResetItems finds nothing to reuse.
            IAvailableSoftwareBundleItemUiContract[] oldItems = _OldItems;
            _OldItems = [];

            // ToArray at the end runs the matching and creation once, rather than again each time
            // the result is enumerated.
            return softwareBundles.Select(bundle =>
            {
                // The old item's Name is compared with the group key, which is the bundle name,
                // using an invariant-culture comparison; the matched item is then given the new
                // group's entries.
                IAvailableSoftwareBundleItemUiContract? existingViewModel = oldItems.FirstOrDefault(old => old.Name.Equals(bundle.Key, StringComparison.InvariantCulture));
                if (existingViewModel is not null)
                {
                    ((AvailableSoftwareBundleItemViewModel)existingViewModel).Update(bundle);
                    return existingViewModel;
                }

                // With no match, a new item is created through the component model service with
                // the bundle entries and this view model as its lazy parameters.
                return CreateItemViewModel(bundle);
            }).ToArray();
        }

        #endregion protected Methods

        #region private Methods

        private void OnSoftwareListCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            _Logger.LogDebug("Refreshing available software list");

            ResetItems();
        }

        private IAvailableSoftwareBundleItemUiContract CreateItemViewModel(IEnumerable<ISoftware> softwareBundle) => _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IAvailableSoftwareBundleItemUiContract>().AddLazyParameter(softwareBundle).AddLazyParameter(this).LazyInitialize();

        private void OnSoftwareDataServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {

            // Only IsRefreshing is passed on; all other property changes on the service are
            // ignored.
            if (e.PropertyName == nameof(_SoftwareDataService.IsRefreshing))
            {
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        #endregion private Methods
    }
}
