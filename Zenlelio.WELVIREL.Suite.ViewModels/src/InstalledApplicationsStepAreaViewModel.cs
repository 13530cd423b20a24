/*
 * Shows installed products as bundle items grouped by name, and refreshes the list whenever the
 * software data service's list raises CollectionChanged. The handler calls ResetItems, which
 * snapshots the current items into _OldItems before deferring to the base class. InitItems
 * consumes that snapshot: a bundle whose name matches an old item updates and reuses that
 * instance, and any other bundle gets a new view model from the component model service. Scrolling
 * is delegated to an action that the view supplies through the inverse contract.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof (IInstalledApplicationsStepAreaUiContract))]
    internal class InstalledApplicationsStepAreaViewModel : ApplicationsStepAreaViewModel<IInstalledSoftwareBundleItemUiContract>, IInstalledApplicationsStepAreaUiContractInverse
    {
        private readonly ISoftwareDataServiceContract _SoftwareDataService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly ILogger<InstalledApplicationsStepAreaViewModel> _Logger;

        private Action _ScrollToTopFunc;

        private IInstalledSoftwareBundleItemUiContract _SelectedItem;
        /// <summary>
        /// Items saved by ResetItems for reuse. It starts empty, so the first InitItems creates
        /// every item fresh.
        /// </summary>
        private IInstalledSoftwareBundleItemUiContract[] _OldItems = Array.Empty<IInstalledSoftwareBundleItemUiContract>();

        [ImportingConstructor]
        public InstalledApplicationsStepAreaViewModel(
            [Import]ISoftwareDataServiceContract softwareDataService,
            [Import] ISettingsServiceContract settingsService,
            [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
            [Import] ILoggerFactory loggerFactory)
            : base(LocalizationKey.MyApplications_TileGroupName, "MyApplications", settingsService, loggerFactory)
        {
            _SoftwareDataService = softwareDataService;
            _SettingsService = settingsService;
            _SimpleComponentModelService = simpleComponentModelService;

            // Every change to the service's list, of any kind, leads to a full ResetItems.
            _SoftwareDataService.SoftwareList.CollectionChanged += OnSoftwareListCollectionChanged;

            _Logger = new Logger<InstalledApplicationsStepAreaViewModel>(loggerFactory);
            _Logger.LogTrace("ViewModel is created");
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void ScrollToTop()
        {
            // Does nothing until the view has assigned ScrollToTopFunc.
            _ScrollToTopFunc?.Invoke();
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected override IReadOnlyList<IInstalledSoftwareBundleItemUiContract> InitItems()
        {
            base.InitItems();

            // Only installed products count, and they are grouped by Name. For example, installed
            // versions 1 and 2 of a product named A form one bundle, sorted by version 2's display
            // name in the current culture.
            var bundles = _SoftwareDataService.SoftwareList.ToArray()
                .Where(s => s.IsInstalled && s.Type == SoftwareType.Product)
                .GroupBy(s => s.Name)
                .OrderBy(bundle => bundle.MaxBy(s => s.Version)!.OneLineDisplayName[_SettingsService.Culture]);

            // The field is cleared before the query runs, so each snapshot serves at most one
            // rebuild and later rebuilds don't match against stale items.
            var oldItems = _OldItems;
            _OldItems = Array.Empty<IInstalledSoftwareBundleItemUiContract>();

            return bundles.Select(bundle => {
                // Reusing the instance with the same name, compared with InvariantCulture, keeps
                // its state, such as being the SelectedItem, across refreshes.
                var item = oldItems.FirstOrDefault(old => old.Name.Equals(bundle.Key, StringComparison.InvariantCulture));

                if (item != null)
                {
                    ((InstalledSoftwareBundleItemViewModel)item).Update(bundle);
                    return item;
                }
                else
                {
                    return CreateItemViewModel(bundle);
                }
            })
                .ToArray();
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected override void ResetItems()
        {
            // If Items is null, the snapshot is empty and the next InitItems builds all items new.
            _OldItems = Items?.ToArray() ?? Array.Empty<IInstalledSoftwareBundleItemUiContract>();

            // Badges are invalidated before the base reset, and only when a Region is set.
            Region?.InvalidateBadges();

            base.ResetItems();
        }

        private void OnSoftwareListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _Logger.LogDebug("Refreshing installed software list");
            ResetItems();
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private IInstalledSoftwareBundleItemUiContract CreateItemViewModel(IEnumerable<ISoftware> softwareBundle)
        {
            // The bundle and this area are passed as lazy constructor parameters to the new item
            // view model.
            return _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IInstalledSoftwareBundleItemUiContract>()
                .AddLazyParameter(softwareBundle)
                .AddLazyParameter(this)
                .LazyInitialize();
        }

        public IInstalledSoftwareBundleItemUiContract SelectedItem {
            get => _SelectedItem;
            set => SetProperty(ref _SelectedItem, value);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        Action IInstalledApplicationsStepAreaUiContractInverse.ScrollToTopFunc { set => SetProperty(ref _ScrollToTopFunc, value); }
    }
}
