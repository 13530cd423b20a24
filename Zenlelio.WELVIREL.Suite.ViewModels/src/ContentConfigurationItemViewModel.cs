/*
 * Presents one solution configuration as a content item, with its apps, license sections, a news
 * panel and a start button. The constructor creates four property listeners and attaches their
 * handlers, but they watch nothing until LazyInitializeInt registers them on the configuration,
 * the settings culture and the refresh flags of the license and software data services.
 * Initialization then builds the child view models and starts a load of apps and license sections
 * that is not awaited. Later the same load runs again when the configuration's solution, apps or
 * licenses change, or when neither service is refreshing any longer. A culture change only
 * re-raises the text properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.UiContracts.Services;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
  [ViewModelExport( typeof( IContentConfigurationItemUiContract ) )]
  [PartCreationPolicy( CreationPolicy.NonShared )]
  internal sealed class ContentConfigurationItemViewModel : ConfigurationItemViewModelBase, IContentConfigurationItemUiContract
  {
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly ILicenseServiceContract _LicenseService;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly IContentSelectionService _ContentSelectionService;
    private readonly IUIWeakEventListenerService _WeakEventListenerService;
    private IContentNewsUiContract _NewsContent;

    private readonly ILogger<ContentConfigurationItemViewModel> _Logger;

    private IReadOnlyCollection<IContentConfigurationAppUiContract> _Apps = Array.Empty<IContentConfigurationAppUiContract>();
    private bool _IsConfigurationDetailsLoaded;
    private IReadOnlyCollection<IContentConfigurationLicenseSectionUiContract> _LicenseSections;

    private readonly IUIWeakPropertyEventListener _SettingsServiceListener;
    private readonly IUIWeakPropertyEventListener _ConfigurationListener;
    private readonly IUIWeakPropertyEventListener _LicenseServiceListener;
    private readonly IUIWeakPropertyEventListener _SoftwareDataServiceListener;

    [ImportingConstructor]
    public ContentConfigurationItemViewModel(
      [Import] ISettingsServiceContract settingsService,
      [Import] ILoggerFactory loggerFactory,
      [Import] IUIWeakEventListenerService weakEventListenerService,
      [Import] ISoftwareDataServiceContract softwareDataService,
      [Import] ILicenseServiceContract licenseService,
      [Import] IMainThreadServiceContract mainThreadService,
      [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
      [Import] ISuiteDialogServiceContract suiteDialogService,
      [Import] IContentSelectionService contentSelectionService )
      : base( loggerFactory, softwareDataService, suiteDialogService, licenseService, mainThreadService, weakEventListenerService, settingsService )
    {
      _SettingsService = settingsService;
      _SoftwareDataService = softwareDataService;
      _LicenseService = licenseService;
      _SimpleComponentModelService = simpleComponentModelService;
      _ContentSelectionService = contentSelectionService;
      _WeakEventListenerService = weakEventListenerService;

      // The listeners are created and wired here once; registration on their sources happens later
      // in LazyInitializeInt.
      _SettingsServiceListener = _WeakEventListenerService.CreateWeakPropertyEventListener();
      _SettingsServiceListener.PropertyChanged += OnSettingsServiceListenerPropertyChanged;

      _ConfigurationListener = _WeakEventListenerService.CreateWeakPropertyEventListener();
      _ConfigurationListener.PropertyChanged += ConfigurationListenerOnPropertyChanged;

      _LicenseServiceListener = _WeakEventListenerService.CreateWeakPropertyEventListener();
      // The license listener and the software data listener share one handler, which checks both
      // refresh flags together.
      _LicenseServiceListener.PropertyChanged += OnIsRefreshingPropertyChanged;

      _SoftwareDataServiceListener = _WeakEventListenerService.CreateWeakPropertyEventListener();
      _SoftwareDataServiceListener.PropertyChanged += OnIsRefreshingPropertyChanged;

      _Logger = new Logger<ContentConfigurationItemViewModel>( loggerFactory );

      _Logger.LogTrace( "ViewModel is created" );
    }

    protected override void LazyInitializeInt( ISolutionConfiguration configuration, bool isFavoriteStep )
    {
      // The base call comes first, and the steps below read the Configuration property rather than
      // the parameter.
      base.LazyInitializeInt( configuration, isFavoriteStep );

      // An empty property name is passed here, and ConfigurationListenerOnPropertyChanged filters
      // the incoming names itself.
      _ConfigurationListener.Register( Configuration, string.Empty );

      _SettingsServiceListener.Register( _SettingsService, nameof( _SettingsService.Culture ) );

      _LicenseServiceListener.Register( _LicenseService, nameof( _LicenseService.IsRefreshing ) );
      _SoftwareDataServiceListener.Register( _SoftwareDataService, nameof( _SoftwareDataService.IsRefreshing ) );

      // The news view model is built from the configuration's solution. ResetView forwards to it,
      // so ResetView relies on this step having run.
      NewsContent = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IContentNewsUiContract>()
                                                .AddLazyParameter( configuration.GetSolution() )
                                                .LazyInitialize();

      StartButton = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IStartConfigurationButtonUiContract>()
                                                .AddLazyParameter( Configuration )
                                                .AddLazyParameter( true )
                                                .LazyInitialize();

      // Only a non-favorite step gets a close command; closing clears the shared selected content.
      // For a favorite step CloseCommand stays null.
      if ( !isFavoriteStep )
      {
        CloseCommand = new DelegateCommand( () => { _ContentSelectionService.SelectedContent = null; } );
      }

      // The task is not awaited, so initialization returns while IsConfigurationDetailsLoaded is
      // still false.
      LoadConfigurationDetailsAsync();
    }

    public void ResetView()
    {
      NewsContent.ResetView();
    }

    public IContentNewsUiContract NewsContent
    {
      get => _NewsContent;
      private set => SetProperty( ref _NewsContent, value );
    }

    public ICommand CloseCommand { get; private set; }

    /// <summary>
    /// The header argument is ignored; the configuration's DisplayName is shown in all cases.
    /// </summary>
    protected override object LocalizeHeader( object header )
    {
      return Configuration.DisplayName;
    }

    public string ProductName
    {
      get { return Configuration.GetSolution().Name; }
    }

    public bool IsConfigurationDetailsLoaded
    {
      get => _IsConfigurationDetailsLoaded;
      set => SetProperty( ref _IsConfigurationDetailsLoaded, value );
    }

    public IReadOnlyCollection<IContentConfigurationAppUiContract> Apps
    {
      get => _Apps;
      private set => SetProperty( ref _Apps, value );
    }

    public IReadOnlyCollection<IContentConfigurationLicenseSectionUiContract> LicenseSections
    {
      get => _LicenseSections;
      private set => SetProperty( ref _LicenseSections, value );
    }

    public bool HasMissingApps => Configuration.HasMissingApps;

    public bool HasApps => Configuration.HasApps;

    public bool HasLicenses => Configuration.Licenses.Any();

    /// <summary>
    /// Joins the software's one-line name in the current settings culture with its major version,
    /// separated by a space. It is re-raised on culture and solution changes.
    /// </summary>
    public string SubHeader => $"{Configuration.Software.OneLineDisplayName[_SettingsService.Culture]} {Configuration.Software.DisplayMajorVersion}";

    /// <summary>
    /// A reload starts only when neither service is refreshing. For example, if licenses finish
    /// while software data is still refreshing, nothing happens; the reload starts when the
    /// software data refresh ends.
    /// </summary>
    private void OnIsRefreshingPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
    {
      bool isRefreshing = _LicenseService.IsRefreshing || _SoftwareDataService.IsRefreshing;
      if ( !isRefreshing )
      {
        LoadConfigurationDetailsAsync().ConfigureAwait( false );
      }
    }

    private void ConfigurationListenerOnPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
    {
      switch ( e.PropertyName )
      {
        // A new solution changes the apps, the licenses and every text derived from the solution,
        // so the details are reloaded and each dependent text property is re-raised.
        case nameof( Configuration.SolutionId ):
          {
            LoadConfigurationDetailsAsync().ConfigureAwait( false );
            OnPropertyChanged( nameof( ConfigurationName ) );
            OnPropertyChanged( nameof( ProductName ) );
            OnPropertyChanged( nameof( Header ) );
            OnPropertyChanged( nameof( ToolTip ) );
            OnPropertyChanged( nameof( SubHeader ) );
            break;
          }

        // These changes affect only the loaded details, so a reload is enough. Property names not
        // listed here are ignored.
        case nameof( Configuration.HasApps ):
        case nameof( Configuration.HasMissingApps ):
        case nameof( Configuration.Licenses ):
          {
            LoadConfigurationDetailsAsync().ConfigureAwait( false );
            break;
          }
      }
    }

    private void OnSettingsServiceListenerPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
    {
      switch( e.PropertyName )
      {
        // Only text is re-raised here; the apps and license sections are not rebuilt on a culture
        // change.
        case nameof( _SettingsService.Culture ):
          {
            OnPropertyChanged( nameof( Header ) );
            OnPropertyChanged( nameof( ToolTip ) );
            OnPropertyChanged( nameof( SubHeader ) );
            break;
          }
      }
    }

    private async Task LoadConfigurationDetailsAsync()
    {
      // The flag stays false for the whole reload and turns true only after both collections and
      // the Has flags are updated.
      IsConfigurationDetailsLoaded = false;

      // Because of ConfigureAwait(false), the setters and notifications after this await are not
      // guaranteed to run on the thread that started the load.
      var apps = await CreateAppViewModelsAsync().ConfigureAwait( false );
      Apps = apps;

      var licenseSections = CreateLicenseSectionViewModels();
      LicenseSections = licenseSections;
      
      // These flags read straight from Configuration and have no backing fields, so they are
      // re-raised explicitly after each load.
      OnPropertyChanged( nameof( HasMissingApps ) );
      OnPropertyChanged( nameof( HasLicenses ) );
      OnPropertyChanged( nameof( HasApps ) );

      IsConfigurationDetailsLoaded = true;
    }

    private async Task<IReadOnlyCollection<IContentConfigurationAppUiContract>> CreateAppViewModelsAsync()
    {
      // When GetAppsAsync returns null, the null-conditional select makes Apps null as well,
      // instead of an empty collection.
      IReadOnlyList<ISoftwareApp> softwareApps = await Configuration.GetAppsAsync();
      return softwareApps?.Select( sa => new ContentConfigurationAppViewModel( sa, _SettingsService, _WeakEventListenerService ) ).ToList();
    }

    /// <summary>
    /// Builds the license sections in two lookups. First, each configuration license is matched by
    /// name, ignoring case under the invariant culture, against all licenses of the software, and
    /// names with no match are dropped. Second, the matches are grouped by section, and each group
    /// is matched by name against the software's sections. For example, configuration licenses
    /// "basic" and "PRO" that match software licenses "Basic" and "Pro" in the same section give
    /// one section view model holding both. A group whose section name is not found is dropped.
    /// </summary>
    private IReadOnlyCollection<IContentConfigurationLicenseSectionUiContract> CreateLicenseSectionViewModels()
    {
      List<IContentConfigurationLicenseSectionUiContract> licenseSectionViewModels = new List<IContentConfigurationLicenseSectionUiContract>();
      List<ISoftwareLicense> foundSoftwareLicenses = new List<ISoftwareLicense>();

      foreach ( ISoftwareLicense configurationLicense in Configuration.Licenses )
      {
        ISoftwareLicense softwareLicense = Configuration.Software.AllLicenses.FirstOrDefault( lic => lic.Name.Equals( configurationLicense.Name, StringComparison.InvariantCultureIgnoreCase ) );
        if ( softwareLicense != null )
        {
          foundSoftwareLicenses.Add( softwareLicense );
        }
      }

      // Grouping uses the section objects themselves as keys, and the name lookup below then finds
      // the software's matching section.
      IEnumerable<IGrouping<ILicenseSection, ISoftwareLicense>> groupedLicenses = foundSoftwareLicenses.GroupBy( lic => lic.Section );
      foreach ( var softwareLicenses in groupedLicenses )
      {
        ILicenseSection licenseSection = Configuration.Software.LicenseSections.FirstOrDefault( licenseSection => licenseSection.Name.Equals( softwareLicenses.Key.Name, StringComparison.InvariantCultureIgnoreCase ) );
        if ( licenseSection != null )
        {
          licenseSectionViewModels.Add( new ContentConfigurationLicenseSectionViewModel( licenseSection, softwareLicenses.ToList(), Configuration.Software, _SettingsService ) );
        }
      }

      return licenseSectionViewModels;
    }
  }
}
