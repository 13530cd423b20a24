/*
 * Backs the settings step that lists project file associations. Items are built lazily on first
 * read from the software data service's observable list. Each association is wrapped in a lazily
 * initialized row view model, and the rows are sorted newest first. After each build the step
 * subscribes to the list's CollectionChanged. Any change unsubscribes, drops the items and
 * re-raises Items, so the next read rebuilds the whole list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(IProjectFilesAssociationStepUiContract))]
    internal class ProjectFilesAssociationStepViewModel : StepViewModel<IProjectFilesAssociationStepUiContract>,
                                                          IProjectFilesAssociationStepUiContract
    {
        private IReadOnlyList<IProjectFileAssociationItemUiContract> _Items;
        /// <summary>
        /// Set once a build has started, whether it succeeded or not; ResetItems clears it so the
        /// next read of Items rebuilds.
        /// </summary>
        private bool _IsInitItems;
        private bool _IsRefreshing;
        private readonly ISoftwareDataServiceContract _SoftwareDataService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly ILogger<ProjectFilesAssociationStepViewModel> _Logger;

        [ImportingConstructor]
        public ProjectFilesAssociationStepViewModel([Import] ISettingsServiceContract settingsService,
                                                    [Import] IUIWeakEventListenerService weakEventListenerService,
                                                    [Import] Microsoft.Extensions.Logging.ILoggerFactory loggerFactory,
                                                    [Import] ITelemetryLoggerFactory telemetryLoggerFactory,
                                                    [Import] ISoftwareDataServiceContract softwareDataService,
                                                    [Import] IMainThreadServiceContract mainThreadService,
                                                    [Import] ISimpleComponentModelServiceContract simpleComponentModelService)
            : base(LocalizationKey.ProjectFilesAssociations, "ProjectFilesAssociations",
                   EUIZuiIcons.Menu_SoftwareStore, StepGroup.Settings,
                   settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
        {
            Index = 325;
            _SoftwareDataService = softwareDataService;
            _MainThreadService = mainThreadService;
            _SimpleComponentModelService = simpleComponentModelService;

            _Logger = loggerFactory.CreateLogger<ProjectFilesAssociationStepViewModel>();

            _Logger.LogTrace("ViewModel is created");
        }

        public bool IsRefreshing
        {
            get => _IsRefreshing;
            private set => SetProperty(ref _IsRefreshing, value);
        }

        public IEnumerable<IProjectFileAssociationItemUiContract> Items
        {
            get
            {
                // The flag is set before InitItems runs, so a read of Items during the build
                // returns the current _Items instead of starting a second build. That read can be
                // prompted by the Items notification the build raises.
                if (!_IsInitItems)
                {
                    _IsInitItems = true;
                    _Items = InitItems();
                }

                return _Items;
            }
        }

        [ExcludeFromCodeCoverage]
        private void ResetItems()
        {
            // Unsubscribing here pairs with the subscription in InitItems, so repeated rebuilds do
            // not attach the handler more than once.
            _SoftwareDataService.ProjectFileAssociationList.CollectionChanged -= OnProjectFileAssociationListCollectionChanged;
            _Items = null;
            _IsInitItems = false;
            OnPropertyChanged(nameof(Items));
        }

        /// <summary>
        /// IsRefreshing is true for the duration of the build. If building the rows throws, the
        /// error is logged and _Items keeps its previous value, which is null after a reset. The
        /// subscription in finally is made even on failure, so a later list change still triggers a
        /// rebuild.
        /// </summary>
        private IReadOnlyList<IProjectFileAssociationItemUiContract> InitItems()
        {
            _Logger.LogDebug("Initializing project file association items");
            IsRefreshing = true;

            try
            {
                IReadOnlyObservableCollection<IProjectFileAssociation> projectFileAssociations = _SoftwareDataService.ProjectFileAssociationList;
                // Sort order is creation date descending, then file name, then Id, both ignoring
                // case. For example, two associations with the same date, b.prj and A.prj, list
                // A.prj first.
                IProjectFileAssociationItemUiContract[] newItems = projectFileAssociations.OrderByDescending(association => association.CreationDate)
                                                                                          .ThenBy(association => Path.GetFileName(association.ProjectFile),
                                                                                                  StringComparer.OrdinalIgnoreCase)
                                                                                          .ThenBy(association => association.Id, StringComparer.OrdinalIgnoreCase)
                                                                                          .Select(association => _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IProjectFileAssociationItemUiContract>()
                                                                                                                                              .AddLazyParameter(association)
                                                                                                                                              .LazyInitialize())
                                                                                          .ToArray();

                // The new array is assigned and announced through the main thread service, so
                // bindings receive the notification on the UI thread.
                _MainThreadService.CheckAccessAndInvoke(delegate
                                                        {
                                                            _Items = newItems;
                                                            OnPropertyChanged(nameof(Items));
                                                        });
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Failed to load project file associations");
            }
            finally
            {
                _SoftwareDataService.ProjectFileAssociationList.CollectionChanged += OnProjectFileAssociationListCollectionChanged;
                IsRefreshing = false;
            }

            return _Items;
        }

        /// <summary>
        /// Any kind of collection change, including a single add or remove, triggers a full reset
        /// rather than an incremental update.
        /// </summary>
        private void OnProjectFileAssociationListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ResetItems();
        }
    }
}
