/*
 * Presents one software app as bindable content: header, author, version, localized texts,
 * documents, solution names and required licenses, plus close and license-refresh commands. The
 * constructor creates five weak listeners with their handlers attached, and LazyInitializeInt
 * later registers them on the license service, the settings service, the app model and two of its
 * collections. After that, each handler turns a source change into PropertyChanged for the
 * affected view-model property, and bindings then re-read getters that rebuild their collections
 * from _App. The app model and the settings service come from AppItemViewModelBase.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.UiContracts.Services;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
   [ViewModelExport(typeof(IContentAppItemUiContract))]
   [PartCreationPolicy(CreationPolicy.NonShared)]
   internal sealed class ContentAppItemViewModel : AppItemViewModelBase, IContentAppItemUiContract
   {
      private readonly IContentSelectionService _ContentSelectionService;
      private readonly ILicenseServiceContract _LicenseService;
      private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
      /// <summary>
      /// Each listener has its handler attached in the constructor but receives nothing until
      /// LazyInitializeInt registers a source on it.
      /// </summary>
      private readonly IUIWeakPropertyEventListener _LicenseServiceListener;
      private readonly IUIWeakPropertyEventListener _SettingsServiceListener;
      private readonly IUIWeakPropertyEventListener _SoftwareAppModelListener;
      private readonly IUIWeakEnumerableEventListener _SoftwareAppDocumentModelListener;
      private readonly IUIWeakEnumerableEventListener _SoftwareBaseLicenseModelListener;

      [ImportingConstructor]
      public ContentAppItemViewModel(
         [Import] ISettingsServiceContract settingsService,
         [Import] IContentSelectionService contentSelectionService,
         [Import] ILicenseServiceContract licenseService,
         [Import] IUIWeakEventListenerServiceExt weakEventListenerService,
         [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
         [Import] ILoggerFactory loggerFactory)
         : base(weakEventListenerService, settingsService, loggerFactory)
      {
         _ContentSelectionService = contentSelectionService;
         _LicenseService = licenseService;
         _SimpleComponentModelService = simpleComponentModelService;
         _LicenseServiceListener = weakEventListenerService.CreateWeakPropertyEventListener();
         _LicenseServiceListener.PropertyChanged += OnLicenseServicePropertyChanged;
         _SettingsServiceListener = weakEventListenerService.CreateWeakPropertyEventListener();
         _SettingsServiceListener.PropertyChanged += OnSettingsServicePropertyChanged;
         _SoftwareAppModelListener = weakEventListenerService.CreateWeakPropertyEventListener();
         _SoftwareAppModelListener.PropertyChanged += OnSoftwareAppModelPropertyChanged;
         _SoftwareAppDocumentModelListener = weakEventListenerService.CreateWeakEnumerableEventListener();
         _SoftwareAppDocumentModelListener.CollectionChanged += OnSoftwareAppDocumentsModelCollectionChanged;
         _SoftwareBaseLicenseModelListener = weakEventListenerService.CreateWeakEnumerableEventListener();
         _SoftwareBaseLicenseModelListener.CollectionChanged += OnSoftwareBaseLicenseModelCollectionChanged;
      }

      protected override void LazyInitializeInt()
      {
         // The base call comes first. The registrations below dereference _App and _App.Documents,
         // so _App must already be non-null here or this method throws.
         base.LazyInitializeInt();
         _LicenseServiceListener.Register(_LicenseService, nameof(ILicenseServiceContract.IsRefreshing));
         _SettingsServiceListener.Register(_SettingsService, nameof(ISettingsServiceContract.Culture));
         _SoftwareAppModelListener.Register(_App, string.Empty);
         _SoftwareAppDocumentModelListener.Register(_App.Documents);
         _SoftwareBaseLicenseModelListener.Register(_App.RequiredAppLicenses);
         // Header is set once here, then kept current by the app-model and culture handlers.
         Header = GetDisplayName();
      }

      private string GetDisplayName()
      {
         // Looks up the app's display name for the current culture; gives null when no app is set.
         return _App?.DisplayName[_SettingsService.Culture];
      }

      private ThreadSafeObservableCollection<IContentAppDocumentsUiContract> GetDocuments()
      {
         // Current-culture documents come first, then the English ones. For example, a non-English
         // culture with two matching documents and three English documents yields five entries,
         // those two first. With English selected, only the three English documents appear, so
         // they are not listed twice.
         var documents = _App.Documents;
         var currentCulture = _SettingsService.Culture;
         var sharedDocuments = documents.Where(d => d.Culture == SuiteCulture.en);
         if (currentCulture != SuiteCulture.en)
         {
            sharedDocuments = documents.Where(d => d.Culture == currentCulture).Concat(sharedDocuments);
         }
         // Each document is wrapped in its own lazily initialized document view model. A new
         // collection is built on every read of Documents.
         return new ThreadSafeObservableCollection<IContentAppDocumentsUiContract>(
            sharedDocuments.Select(d => _SimpleComponentModelService.
                                       GetContractedViewModelLazyInitialize<IContentAppDocumentsUiContract>().
                                       AddLazyParameter(d).
                                       LazyInitialize()));
      }

      private ThreadSafeObservableCollection<string> GetSolutionNamesAsCollection()
      {
         var names = GetSolutionNames();

         // A null result from the base GetSolutionNames becomes an empty collection, so bindings
         // never receive null.
         return new ThreadSafeObservableCollection<string>(names ?? Array.Empty<string>());
      }

      private ThreadSafeObservableCollection<IContentAppRequiredLicenseUiContract> GetRequiredAppLicenses()
      {
         // Each license becomes a ContentAppRequiredLicenseViewModel-style item, initialized with
         // the name for the current culture and then its availability. That order must match the
         // (name, isAvailable) tuple that LazyInitialize expects. That method throws on a null or
         // empty name.
         return new ThreadSafeObservableCollection<IContentAppRequiredLicenseUiContract>(
            _App.RequiredAppLicenses.Select(l => _SimpleComponentModelService.
                                                GetContractedViewModelLazyInitialize<IContentAppRequiredLicenseUiContract>().
                                                AddLazyParameter(l.DisplayName[_SettingsService.Culture]).
                                                AddLazyParameter(l.IsAvailable).
                                                LazyInitialize()));
      }

      private void OnSoftwareAppModelPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Translates app-model property names into the view-model properties that depend on them.
         // Names not listed here are ignored.
         switch (e.PropertyName)
         {
            case nameof(ISolution.DisplayName):
               Header = GetDisplayName();
               break;
            case nameof(ISoftwareApp.Author):
               OnPropertyChanged(nameof(Author));
               break;
            case nameof(ISoftwareApp.Version):
               OnPropertyChanged(nameof(Version));
               break;
            case nameof(ISoftwareApp.Description):
               OnPropertyChanged(nameof(Description));
               break;
            case nameof(ISoftwareApp.Message):
               OnPropertyChanged(nameof(AdditionalInformation));
               break;
            case nameof(ISoftwareApp.Documents):
               OnPropertyChanged(nameof(Documents));
               break;
            case nameof(ISoftwareApp.InvalidateSolutionsAndConfigurations):
               // The inherited _Solutions field is cleared before SolutionNames is raised, so the
               // reset happens before anything re-reads the names in response.
               _Solutions = null;
               OnPropertyChanged(nameof(SolutionNames));
               break;
            case nameof(ISoftwareApp.MinimalSoftwareMajorVersion):
               OnPropertyChanged(nameof(SolutionNames));
               break;
            case nameof(ISoftwareApp.RequiredAppLicenses):
               OnPropertyChanged(nameof(RequiredAppLicenses));
               break;
         }
      }

      private void OnSoftwareAppDocumentsModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // Any add, remove or reset in the document collection re-raises the whole Documents
         // property, because the getter rebuilds the list instead of patching it.
         OnPropertyChanged(nameof(Documents));
      }

      private void OnSoftwareBaseLicenseModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         OnPropertyChanged(nameof(RequiredAppLicenses));
      }

      /// <summary>
      /// Only IsRefreshing is forwarded; it also backs CanRefreshLicenses.
      /// </summary>
      private void OnLicenseServicePropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == nameof(ILicenseServiceContract.IsRefreshing))
         {
            OnPropertyChanged(nameof(IsRefreshing));
         }
      }

      private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == nameof(ISettingsServiceContract.Culture))
         {
            // Every getter that indexes by culture is re-raised here. Author and Version are left
            // out because they do not depend on culture.
            Header = _App?.DisplayName[_SettingsService.Culture];
            OnPropertyChanged(nameof(Description));
            OnPropertyChanged(nameof(AdditionalInformation));
            OnPropertyChanged(nameof(Documents));
            OnPropertyChanged(nameof(RequiredAppLicenses));
         }
      }

      private void OnRefreshLicenses()
      {
         // Runs the refresh on a separate task and returns at once. The second trace is written
         // only after RefreshAsync completes.
         _Logger.LogTrace("Start refreshing licenses (user action)");
         // Fire and forget
         _ = System.Threading.Tasks.Task.Factory.StartNew(async () =>
         {
            await _LicenseService.RefreshAsync(true).ConfigureAwait(false);
            _Logger.LogTrace("License refresh ended");
         });
      }

      private bool CanRefreshLicenses()
      {
         // Refresh is offered only while no refresh is in progress. IsRefreshing reports false
         // when there is no license service.
         return !IsRefreshing;
      }

      private void OnClose()
      {
         _Logger.LogTrace("Close content view of app '{appName}'", Header);
         // Clearing the selection is how this view is closed; the view model itself is not
         // disposed here.
         _ContentSelectionService.SelectedContent = null;
      }

      public string Author => _App?.Author;

      /// <summary>
      /// Null when no app is set; otherwise the app's Version converted with ToString.
      /// </summary>
      public string Version => _App?.Version.ToString();

      public string Description => _App?.Description[_SettingsService.Culture];

      public string AdditionalInformation => _App?.Message[_SettingsService.Culture];

      public IReadOnlyObservableCollection<IContentAppDocumentsUiContract> Documents => GetDocuments();

      public IReadOnlyObservableCollection<string> SolutionNames => GetSolutionNamesAsCollection();

      public IReadOnlyObservableCollection<IContentAppRequiredLicenseUiContract> RequiredAppLicenses => GetRequiredAppLicenses();

      /// <summary>
      /// Each read creates a new command instance.
      /// </summary>
      public ICommand CloseCommand => new DelegateCommand(OnClose);

      public ICommand RefreshLicensesCommand => new DelegateCommand(OnRefreshLicenses, CanRefreshLicenses);

      public bool IsRefreshing => _LicenseService?.IsRefreshing ?? false;
      
      /// <summary>
      /// Unlike the other getters, this one has no null check, so it needs _App to be set.
      /// </summary>
      public string Id => _App.Id;
	}
}
