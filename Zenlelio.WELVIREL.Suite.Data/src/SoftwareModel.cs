/*
 * Wraps one software entry's data set as an observable model. When the base class reports data
 * changes, OnDataChanged checks the changed property chains against the static chain strings and
 * rebuilds only the affected values and child collections. UpdateModelList reconciles those
 * collections so existing child models are reused by key. Weak listeners on the license service,
 * the root configuration and software lists, and this model's own solutions and configurations
 * trigger refreshes of licenses, configurations, security-update state and favorites. Installs,
 * uninstalls and configuration edits go to the installation service or the parent root, and a
 * local refresh follows.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Data.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data
{
  internal sealed class SoftwareModel : BaseModel<SoftwareDataSet>, ISoftwareExt
  {
    /// <summary>
    /// Major version numbers, as parsed by GetMajorVersionAsVersion, for which
    /// IsLegacyDalnetroSoftware makes the raw-content getters rebuild JSON instead of returning the
    /// stored text.
    /// </summary>
    private const int _LEGACY_VERSION_2021 = 2021;
    private const int _LEGACY_VERSION_2022 = 2022;
    private readonly ILogger<SoftwareModel> _Logger;
    private readonly ILoggerFactory _LoggerFactory;
    private readonly IUIWeakEventListenerServiceExt _WeakEventListenerService;
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncherService;
    private readonly IFileServiceContract _FileService;
    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ISuiteMessageBoxDialogServiceContract _MessageBoxDialogService;
    private readonly IProcessServiceContract _ProcessService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ILoginServiceContract _LoginService;
    private readonly ISoftwareInstallationServiceContractExt _SoftwareInstallationService;
    private readonly ITelemetryLoggerFactory _TelemetryLoggerFactory;

    /// <summary>
    /// Fallback returned by GetLicenseCategoryOrDefault when the software defines no categories. It
    /// is built on the first OnDataChanged call and kept afterwards, so it is null before any data
    /// has been set.
    /// </summary>
    private ILicenseCategory _DefaultLicenseCategory;
    /// <summary>
    /// Raises PropertyChanged when the license service's ActiveLicenses changes. The handler
    /// attached in the constructor does the refresh.
    /// </summary>
    private readonly IUIWeakPropertyEventListener _LicensesEventListener;
    private readonly IUIWeakEnumerableEventListener _RootModelEventListener;
    /// <summary>
    /// Handlers for collection changes and per-item property changes. Each is created once by an
    /// Initialize method called from the constructor.
    /// </summary>
    private IUIWeakCollectionAndPropertiesEventsHandler<IEnumerable<ISolution>> _SolutionsEventListener;
    private IUIWeakCollectionAndPropertiesEventsHandler<IEnumerable<ISolutionConfiguration>> _ConfigurationsEventListener;
    private IUIWeakCollectionAndPropertiesEventsHandler<IEnumerable<ISoftware>> _SoftwareEventListener;

    private readonly ThreadSafeObservableCollection<SoftwareLicenseModel> _AllLicenses;
    private readonly ThreadSafeObservableCollection<SoftwareLicenseModel> _AvailableLicenses;
    private readonly ThreadSafeObservableCollection<SolutionModel> _Solutions;
    private readonly ThreadSafeObservableCollection<SoftwareDependencyModel> _Dependencies;
    private readonly ThreadSafeObservableCollection<SoftwareConflictModel> _Conflicts;
    private readonly ILicenseServiceContract _LicenseService;
    private readonly ThreadSafeObservableCollection<SolutionConfigurationModel> _Configurations;
    private readonly ThreadSafeObservableCollection<IFavorite> _Favorites;
    private readonly ThreadSafeObservableCollection<ILicenseSection> _LicenseSections;
    private readonly ThreadSafeObservableCollection<ILicenseCategory> _LicenseCategories;

    /// <summary>
    /// Property paths built once from lambdas over the data set. OnDataChanged compares them with
    /// the reported change chains, and RegisterNotification maps some of them straight to public
    /// property names.
    /// </summary>
    private static readonly string _NameChain = GetPropertyChain((x => x.Software.Software.Name));
    private static readonly string _DisplayNameChain = GetPropertyChain((x => x.Software.Software.DisplayName));
    private static readonly string _TypeChain = GetPropertyChain((x => x.Software.Software.Type));
    private static readonly string _MajorVersionChain = GetPropertyChain((x => x.Software.Software.MajorVersion));
    private static readonly string _DisplayMajorVersionChain = GetPropertyChain((x => x.Software.Software.DisplayMajorVersion));
    private static readonly string _VersionChain = GetPropertyChain((x => x.VersionIndex.Version));
    private static readonly string _IsInstalledChain = GetPropertyChain((x => x.IsInstalled));
    private static readonly string _InstallationLocationChain = GetPropertyChain((x => x.InstallationLocation));
    private static readonly string _IsAvailableInUpdateSourceChain = GetPropertyChain((x => x.IsAvailableInUpdateSource));
    private static readonly string _LicensesChain = GetPropertyChain((x => x.Software.Software.Licenses));
    private static readonly string _LicenseTechnologyChain = GetPropertyChain((x => x.Software.Software.LicenseTechnology));
    private static readonly string _LicenseVersionsChain = GetPropertyChain((x => x.Software.Software.LicenseVersions));
    private static readonly string _LicenseVersionBitChain = GetPropertyChain((x => x.Software.Software.LicenseVersionBit));
    private static readonly string _ReleaseStateChain = GetPropertyChain((x => x.Dependencies.Dependencies.ReleaseState));
    private static readonly string _DisplayVersionChain = GetPropertyChain((x => x.Dependencies.Dependencies.DisplayVersion));
    private static readonly string _ReleaseNotesChain = GetPropertyChain((x => x.Dependencies.Dependencies.ReleaseNotes));
    private static readonly string _LicenseRolesChain = GetPropertyChain((x => x.Software.Software.LicenseRoles));
    private static readonly string _SolutionsChain = GetPropertyChain((x => x.Software.Software.Solutions));
    private static readonly string _DependenciesChain = GetPropertyChain((x => x.Dependencies));
    private static readonly string _ConflictsChain = GetPropertyChain((x => x.Dependencies.Dependencies.Conflicts));
    private static readonly string _ParallelInstallationAllowedChain = GetPropertyChain((x => x.Software.Software.ParallelInstallationAllowed));
    private static readonly string _MinimalRequiredSuiteVersionChain = GetPropertyChain((x => x.Dependencies.Dependencies.MinimalRequiredSuiteVersion));
    private static readonly string _MinimalValidatingSuiteVersionChain = GetPropertyChain((x => x.Dependencies.MinimalValidatingSuiteVersion));
    private static readonly string _IsSecurityUpdateForChain = GetPropertyChain((x => x.Dependencies.Dependencies.IsSecurityUpdateFor));
    private static readonly string _InstallAsAdminChain = GetPropertyChain((x => x.InstallationFiles.InstallationFiles.InstallAsAdmin));
    private static readonly string _LegacySoftwareAdapterChain = GetPropertyChain((x => x.Software.Software.LegacySoftwareAdapter));
    private static readonly string _IsConnectedQualityAvailableChain = GetPropertyChain((x => x.Software.Software.SupportsConnectedQuality));
    private static readonly string _LicenseSectionsChain = GetPropertyChain((x => x.Software.Software.LicenseSections));
    private static readonly string _LicenseCategoriesChain = GetPropertyChain((x => x.Software.Software.LicenseCategories));
    private static readonly string _InstallerDisplayNameChain = GetPropertyChain((x => x.Software.Software.InstallerDisplayName));
    private static readonly string _VersionInformationInRegistryChain = GetPropertyChain((x => x.Software.Software.VersionInformationInRegistry));
    private static readonly string _InstallationFilesChain = GetPropertyChain((x => x.InstallationFiles));

    /// <summary>
    /// Parsed from the version index whenever that chain changes. It stays 0.0 until the first
    /// change and falls back to an empty Version when the text does not parse.
    /// </summary>
    public Version Version { get; private set; } = new Version(0, 0);

    /// <summary>
    /// Names of license roles whose required licenses are all present in AvailableLicenses.
    /// Recomputed by UpdateLicenseRoles.
    /// </summary>
    public IReadOnlyList<string> LicenseRoles { get; private set; } = [];

    public SoftwareModel(IRootInternal parentRoot, IUIWeakEventListenerServiceExt weakEventListenerService, ILicenseServiceContract licenseService, IDefaultApplicationLauncherServiceContract defaultApplicationLauncherService, IFileServiceContract fileService, IDirectoryServiceContract directoryService, IEnvironmentServiceContract environmentService, ISettingsServiceContract settingsService, ISuiteMessageBoxDialogServiceContract messageBoxDialogService, IProcessServiceContract processService, IMainThreadServiceContract mainThreadService, ILoginServiceContract loginService, ISoftwareInstallationServiceContractExt softwareInstallationService, ITelemetryLoggerFactory telemetryLoggerFactory, ILoggerFactory loggerFactory)
    {
      // Every dependency is required. A null argument throws before any collection or listener is
      // created.
      ParentRoot = parentRoot ?? throw new ArgumentNullException(nameof(parentRoot));
      _WeakEventListenerService = weakEventListenerService ?? throw new ArgumentNullException(nameof(weakEventListenerService));
      _LicenseService = licenseService ?? throw new ArgumentNullException(nameof(licenseService));
      _DefaultApplicationLauncherService = defaultApplicationLauncherService ?? throw new ArgumentNullException(nameof(defaultApplicationLauncherService));
      _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
      _DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
      _EnvironmentService = environmentService ?? throw new ArgumentNullException(nameof(environmentService));
      _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
      _MessageBoxDialogService = messageBoxDialogService ?? throw new ArgumentNullException(nameof(messageBoxDialogService));
      _ProcessService = processService ?? throw new ArgumentNullException(nameof(processService));
      _MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof(mainThreadService));
      _LoginService = loginService ?? throw new ArgumentNullException(nameof(loginService));
      _SoftwareInstallationService = softwareInstallationService ?? throw new ArgumentNullException(nameof(softwareInstallationService));
      _TelemetryLoggerFactory = telemetryLoggerFactory ?? throw new ArgumentNullException(nameof(telemetryLoggerFactory));
      _LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
      _Logger = new Logger<SoftwareModel>(loggerFactory);

      // Every child collection is given the main thread's synchronization context.
      var synchronizationContext = _MainThreadService.SynchronizationContext;
      _AllLicenses = new ThreadSafeObservableCollection<SoftwareLicenseModel>(synchronizationContext);
      _AvailableLicenses = new ThreadSafeObservableCollection<SoftwareLicenseModel>(synchronizationContext);
      _Solutions = new ThreadSafeObservableCollection<SolutionModel>(synchronizationContext);
      _Dependencies = new ThreadSafeObservableCollection<SoftwareDependencyModel>(synchronizationContext);
      _Conflicts = new ThreadSafeObservableCollection<SoftwareConflictModel>(synchronizationContext);
      _Configurations = new ThreadSafeObservableCollection<SolutionConfigurationModel>(synchronizationContext);
      _Favorites = new ThreadSafeObservableCollection<IFavorite>(synchronizationContext);
      _LicenseSections = new ThreadSafeObservableCollection<ILicenseSection>(synchronizationContext);
      _LicenseCategories = new ThreadSafeObservableCollection<ILicenseCategory>(synchronizationContext);

      // These public properties read their values straight from Data, so announcing the property
      // name when its chain changes is enough.
      RegisterNotification(_NameChain, nameof(Name));
      RegisterNotification(_MajorVersionChain, nameof(MajorVersion));
      RegisterNotification(_DisplayMajorVersionChain, nameof(DisplayMajorVersion));
      RegisterNotification(_DisplayVersionChain, nameof(DisplayVersion));
      RegisterNotification(_InstallationLocationChain, nameof(InstallationLocation));
      RegisterNotification(_IsAvailableInUpdateSourceChain, nameof(IsAvailableInUpdateSource));
      RegisterNotification(_ParallelInstallationAllowedChain, nameof(ParallelInstallationAllowed));
      RegisterNotification(_IsConnectedQualityAvailableChain, nameof(IsConnectedQualityAvailable));
      RegisterNotification(_MinimalRequiredSuiteVersionChain, nameof(MinimalRequiredSuiteVersion));
      RegisterNotification(_MinimalValidatingSuiteVersionChain, nameof(MinimalValidatingSuiteVersion));
      RegisterNotification(_InstallAsAdminChain, nameof(InstallationRequiresAdministrativeRights));
      RegisterNotification(_InstallerDisplayNameChain, nameof(InstallerDisplayName));
      RegisterNotification(_VersionInformationInRegistryChain, nameof(VersionInformationInRegistry));
      RegisterNotification(_IsInstalledChain, nameof(IsInstalled));

      // Watching ActiveLicenses lets license models be recomputed when the licenses change, even
      // without a data update.
      _LicensesEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
      _LicensesEventListener.Register(_LicenseService, nameof(_LicenseService.ActiveLicenses));

      _RootModelEventListener = weakEventListenerService.CreateWeakEnumerableEventListener();
      _RootModelEventListener.CollectionChanged += OnConfigurationListCollectionChanged;
      _RootModelEventListener.Register(ParentRoot.ConfigurationList);

      // The refresh is chained onto the parent root's SetDataTask, so licenses and roles are
      // rebuilt only after the root's pending data assignment has finished.
      _LicensesEventListener.PropertyChanged += (_, _) =>
      {
        ParentRoot.SetDataTask.ContinueWith(_ =>
        {
          UpdateLicenses();
          UpdateLicenseRoles();
        });
      };

      // Handlers are set up after every collection field exists, because each one targets one of
      // those collections or the root software list.
      InitializeSolutionsEventsHandler();
      InitializeConfigurationsEventsHandler();
      InitializeSoftwareEventsHandler();

      _Logger.LogTrace("Model is created");
    }

    /// <summary>
    /// Locks the base first and then each child model, so nested models stop raising updates
    /// together with this one. InstallationFiles is null when the data has no installation files,
    /// hence the conditional cast.
    /// </summary>
    public override void LockUpdatePropertyChanged()
    {
      base.LockUpdatePropertyChanged();

      (InstallationFiles as IModel)?.LockUpdatePropertyChanged();
      LockUpdatePropertyChanged(ReleaseNotes?.Values.Cast<IModel>());
      LockUpdatePropertyChanged(_AllLicenses.Cast<IModel>());
      LockUpdatePropertyChanged(_AvailableLicenses.Cast<IModel>());
      LockUpdatePropertyChanged(LicenseSections.Cast<IModel>());
      LockUpdatePropertyChanged(LicenseCategories.Cast<IModel>());
      LockUpdatePropertyChanged(_Solutions.Cast<IModel>());
      LockUpdatePropertyChanged(_Dependencies.Cast<IModel>());
      LockUpdatePropertyChanged(_Conflicts.Cast<IModel>());
      LockUpdatePropertyChanged(_Configurations.Cast<IModel>());
      LockUpdatePropertyChanged(_Favorites.Cast<IModel>());

    }
    /// <summary>
    /// Reverse of the lock: children are released first in the same order, and the base is released
    /// last.
    /// </summary>
    public override void UnlockUpdatePropertyChanged()
    {
      (InstallationFiles as IModel)?.UnlockUpdatePropertyChanged();
      UnlockUpdatePropertyChanged(ReleaseNotes?.Values.Cast<IModel>());
      UnlockUpdatePropertyChanged(_AllLicenses.Cast<IModel>());
      UnlockUpdatePropertyChanged(_AvailableLicenses.Cast<IModel>());
      UnlockUpdatePropertyChanged(LicenseSections.Cast<IModel>());
      UnlockUpdatePropertyChanged(LicenseCategories.Cast<IModel>());
      UnlockUpdatePropertyChanged(_Solutions.Cast<IModel>());
      UnlockUpdatePropertyChanged(_Dependencies.Cast<IModel>());
      UnlockUpdatePropertyChanged(_Conflicts.Cast<IModel>());
      UnlockUpdatePropertyChanged(_Configurations.Cast<IModel>());
      UnlockUpdatePropertyChanged(_Favorites.Cast<IModel>());
      base.UnlockUpdatePropertyChanged();
    }

    /// <summary>
    /// Lookup order is an exact, invariant-culture name match, then the first defined category,
    /// then the shared default. A null name skips the match. Example: categories [A, B] with name
    /// "C" give A; with no categories the "Common" default is returned.
    /// </summary>
    public ILicenseCategory GetLicenseCategoryOrDefault(string categoryName)
    {
      var categories = _LicenseCategories.ToArray();
      if (categoryName is null)
      {
        return categories?.FirstOrDefault() ?? _DefaultLicenseCategory;
      }
      return categories?.FirstOrDefault(category => string.Equals(category.Name, categoryName, StringComparison.InvariantCulture))
        ?? categories?.FirstOrDefault() ?? _DefaultLicenseCategory;
    }

    /// <summary>
    /// Without an adapter this returns an already completed task holding an empty list.
    /// </summary>
    public Task<IReadOnlyList<ISoftwareApp>> GetAppsAsync()
    {
      return SoftwareAdapter?.GetAppsAsync() ?? Task.FromResult<IReadOnlyList<ISoftwareApp>>([]);
    }

    /// <summary>
    /// Prevalidates the required suite version and uses the software installation prevalidation if existing.
    /// </summary>
    /// <param name="isUninstallation">if set to <c>true</c> the prevalidation is for uninstallation.</param>
    /// <returns>
    /// (ValidationResult, requiredSuiteVersion, newerSuiteorAdapterVersion, updateLockOnPostProceed)
    /// </returns>
    public async Task<(PrevalidationResult, Version, Version, bool)> PrevalidateInstallationConditionsAsync(bool isUninstallation = false)
    {
      bool updateLockOnPostProceed = false;
      var result = PrevalidationResult.Valid;

      var softwareList = ParentRoot.SoftwareList.ToArray();
      var allSuiteVersions = softwareList.Where(s => s.Type == SoftwareType.Suite).ToList();

      // Requires exactly one installed suite in the root software list; Single throws when there
      // are none or several. For uninstallation the installed suite version is the requirement, so
      // only the signature check below can raise it.
      Version installedSuiteVersion = allSuiteVersions.Single(s => s.IsInstalled).Version;
      Version requiredSuiteVersion = isUninstallation ? installedSuiteVersion : MinimalRequiredSuiteVersion;

      // The requirement is lifted to at least the installed suite version. Only a requirement
      // above the installed version sets the lock flag.
      if (requiredSuiteVersion < installedSuiteVersion)
      {
        requiredSuiteVersion = installedSuiteVersion;
      }
      else if (requiredSuiteVersion > installedSuiteVersion)
      {
        updateLockOnPostProceed = true; // Is already downloaded but not installed, then it should be added to the postProceed list that the Lock-File is written post download.
      }

      // The installation service check runs only when the dependency data is signed and the
      // requirement is still below the minimal validating version. A failed check lifts the
      // requirement to that validating version.
      if (requiredSuiteVersion < MinimalValidatingSuiteVersion && !string.IsNullOrWhiteSpace(Data.Dependencies.Signature))
      {
        bool versionValidation = await _SoftwareInstallationService.PrevalidateAsync(this, isUninstallation).ConfigureAwait(false);
        if (!versionValidation)
        {
          requiredSuiteVersion = MinimalValidatingSuiteVersion;
        }
      }

      if (requiredSuiteVersion > installedSuiteVersion)
      {
        // Example: installed 3.0, requirement 3.5, and available suites 3.6 (validating 2.0) and
        // 3.5 (validating 3.1). After the descending sort, 3.6 is the first whose validating
        // version is at or below 3.0, so the result is Incompatible with 3.6. If no entry
        // qualified, the result would be Invalid with the highest available suite, or null when
        // none is available.
        var suiteVersions = allSuiteVersions
          .Where(s => s.IsAvailableInUpdateSource && s.Version >= requiredSuiteVersion)
          .OrderByDescending(s => s.Version).ToList();

        Version preValidVersion = suiteVersions.FirstOrDefault(s => s.MinimalValidatingSuiteVersion <= installedSuiteVersion)?.Version;

        result = preValidVersion != null ? PrevalidationResult.Incompatible : PrevalidationResult.Invalid;
        preValidVersion ??= suiteVersions.FirstOrDefault()?.Version;

        return (result, requiredSuiteVersion, preValidVersion, updateLockOnPostProceed);
      }

      // Reached only when the requirement does not exceed the installed suite, so no suggested
      // version and no lock flag are returned.
      return (PrevalidationResult.Valid, requiredSuiteVersion, null, false);
    }

    /// <summary>
    /// Returns (both signatures present, prevalidation result). When either signature is missing
    /// the service is not called and (false, false) is returned. The service check runs in
    /// uninstallation mode (true).
    /// </summary>
    public async Task<(bool, bool)> ValidateMetadataAsync()
    {
      if (!string.IsNullOrEmpty(Data.Software.Signature) && !string.IsNullOrEmpty(Data.Dependencies.Signature))
      {
        var validationResult = await _SoftwareInstallationService.PrevalidateAsync(this, true).ConfigureAwait(false);
        return (true, validationResult);
      }

      return (false, false);
    }

    /// <summary>
    /// Determines whether both software and dependency data are signed.
    /// </summary>
    /// <returns>
    /// <c>true</c> if both software and dependencies signatures are present; otherwise, <c>false</c>.
    /// </returns>
    public bool IsDataSigned()
    {
      return !string.IsNullOrEmpty(Data.Software.Signature) && !string.IsNullOrEmpty(Data.Dependencies.Signature);
    }

    /// <summary>
    /// Determines whether the installation files are signed.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the installation files signature is present; otherwise, <c>false</c>.
    /// </returns>
    public bool IsInstallationFilesSigned()
    {
      return !string.IsNullOrEmpty(Data.InstallationFiles?.Signature);
    }

    /// <summary>
    /// Performs the same refresh as a data change to the dependencies: it asks the adapter first
    /// and then reconciles _Dependencies.
    /// </summary>
    public Task RunSoftwareAdapterAsync()
    {
      return UpdateDependenciesAsync();
    }

    /// <summary>
    /// A null return tells UpdateDependenciesAsync to keep the data's own dependencies. That
    /// happens when the adapter is not an extended one, when it returns null, or when it throws
    /// (the error is logged). A non-null result is copied into a new ListData.
    /// </summary>
    private async Task<IReadOnlyList<DependenciesDataDependency>> UpdateDependenciesFromAdapterAsync(IReadOnlyList<DependenciesDataDependency> dataDependencies)
    {
      try
      {
        if (SoftwareAdapter is not ILegacySoftwareAdapterExt extendedSoftwareAdapter)
        {
          return null;
        }

        var dependencies = await extendedSoftwareAdapter.UpdateDependenciesAsync(dataDependencies).ConfigureAwait(false);

        return dependencies == null ? null : new ListData<DependenciesDataDependency>(dependencies);
      }
      catch (Exception ex)
      {
        _Logger.LogError(ex, "Error updating dependencies from adapter");
      }

      return null;
    }

    /// <summary>
    /// Suites go through EnqueueSuiteUpdate, whose synchronous result is wrapped in a completed
    /// task. All other types are queued asynchronously.
    /// </summary>
    public Task<ISoftwareInstallation> InstallAsync()
    {
      if (Type != SoftwareType.Suite)
      {
        return _SoftwareInstallationService.EnqueueAsync(this);
      }
      else
      {
        return Task.FromResult(_SoftwareInstallationService.EnqueueSuiteUpdate(this));
      }
    }

    /// <summary>
    /// Cancels only when the active installation belongs to this software, meaning the same name
    /// and the same major version string under invariant-culture comparison. Nothing happens when
    /// no installation is active.
    /// </summary>
    public void CancelInstallation()
    {
      if (_SoftwareInstallationService.ActiveInstallation is not null)
      {
        if (_SoftwareInstallationService.ActiveInstallation.SoftwareName.Equals(Name, StringComparison.InvariantCulture)
          && _SoftwareInstallationService.ActiveInstallation.InstalledMajorVersion.Equals(MajorVersion, StringComparison.InvariantCulture))
        {
          _SoftwareInstallationService.Cancel(this);
        }
      }
    }

    /// <summary>
    /// Ignored without feedback unless the software is installed and the data carries an uninstall
    /// string (CanUninstall).
    /// </summary>
    public void Uninstall()
    {
      if (IsInstalled && CanUninstall)
      {
        _SoftwareInstallationService.EnqueueUninstall(this, Data);
      }
    }

    public string GetInstallationFilesRawContent()
    {
      // For the two legacy ZENLELIO-INSPECT majors, the content is rebuilt from the parsed data as
      // camel-cased, indented JSON without nulls. All other software returns the stored raw text
      // unchanged.
      if (IsLegacyDalnetroSoftware())
      {
        // For DALNETRO software without signatures, serialize the InstallationFiles data as the legacy API did
        if (Data.InstallationFiles == null)
        {
          return null;
        }

        return JsonConvert.SerializeObject(Data.InstallationFiles, GetSerializerSettings());
      }

      // For software with signatures, return the original raw content
      return Data.InstallationFiles?.RawContent;
    }

    /// <summary>
    /// Follows the same rule as GetInstallationFilesRawContent, applied to the dependency data. It
    /// returns null when that data is absent.
    /// </summary>
    public string GetDependenciesRawContent()
    {
      if (IsLegacyDalnetroSoftware())
      {
        // For DALNETRO software without signatures, serialize the Dependencies data as the legacy API did
        if (Data.Dependencies == null)
        {
          return null;
        }

        return JsonConvert.SerializeObject(Data.Dependencies, GetSerializerSettings());
      }

      // For software with signatures, return the original raw content
      return Data.Dependencies?.RawContent;
    }

    public string GetSoftwareRawContent()
    {
      // Always return the original raw content this is the index file
      return Data.Software?.RawContent;
    }

    /// <summary>
    /// Both conditions must hold: an exact ordinal name match, and a parsed major of 2021 or 2022.
    /// Only Major is compared, so "2022.1" also qualifies.
    /// </summary>
    private bool IsLegacyDalnetroSoftware()
    {
      return Name == "ZENLELIO-INSPECT" && GetMajorVersionAsVersion().Major is _LEGACY_VERSION_2021 or _LEGACY_VERSION_2022;
    }

    /// <summary>
    /// A new settings instance is created on each call, so callers share no mutable settings
    /// object.
    /// </summary>
    private static JsonSerializerSettings GetSerializerSettings()
    {
      return new JsonSerializerSettings
      {
        NullValueHandling = NullValueHandling.Ignore,
        Formatting = Newtonsoft.Json.Formatting.Indented,
        ContractResolver = new CamelCasePropertyNamesContractResolver()
      };
    }

    /// <summary>
    /// One tuple (name, id, license names) per solution that has a configuration template and whose
    /// type is not "Tool" in any casing. The license array is null when the template has no license
    /// list.
    /// </summary>
    public IReadOnlyCollection<(string, string, IReadOnlyCollection<string>)> GetProductsConfigurations()
    {
      return Data.Software.Software.Solutions
        .Where(solution => solution.ConfigurationTemplate is not null
        && !string.Equals(solution.Type, "Tool", StringComparison.OrdinalIgnoreCase))
        .Select(solution => (solution.Name, solution.Id, (IReadOnlyCollection<string>)solution.ConfigurationTemplate.Licenses?.Select(license => license.Name).ToArray()))
        .ToArray();
    }

    public Version GetMajorVersionAsVersion()
    {
      return GetStringVersionAsVersion(nameof(MajorVersion), MajorVersion);
    }

    public Version GetSortingMajorVersionAsVersion()
    {
      return GetStringVersionAsVersion(nameof(SortingMajorVersion), SortingMajorVersion);
    }

    /// <summary>
    /// Without a dot the text must be an integer, used as the major with minor 0: "2022" gives
    /// 2022.0. With a dot Version.Parse is used: "3.1" gives 3.1. Null or empty text yields 0.0
    /// after a debug log. Non-numeric text throws from int.Parse or Version.Parse.
    /// </summary>
    private Version GetStringVersionAsVersion(string propertyName, string strVersion)
    {
      ArgumentException.ThrowIfNullOrEmpty(propertyName);

      if (string.IsNullOrEmpty(strVersion))
      {
        _Logger.LogDebug("No '{property}' version found for '{software}'", propertyName, Data.Software.Software.Name);
        return new Version(0, 0);
      }

      return strVersion.Contains('.') ? Version.Parse(strVersion) : new Version(int.Parse(strVersion, CultureInfo.InvariantCulture), 0);
    }

    /// <summary>
    /// When solutionId names no current solution, the method only logs and returns. Otherwise the
    /// new entry gets a fresh GUID plus this software's name and major version, and local
    /// configurations are rebuilt from the root afterwards.
    /// </summary>
    public async Task CreateConfigurationAsync(string solutionId, string displayName, IEnumerable<string> licenses, IEnumerable<string> appIds)
    {
      var solutions = await _Solutions.ToListAsync().ConfigureAwait(false);
      if (solutions.All(solution => solution.Id != solutionId))
      {
        _Logger.LogError("Could not create configuration. Solution {solutionId} not found", solutionId);
        return;
      }

      var dataConfiguration = new ConfigurationDataConfiguration
      {
        DisplayName = displayName,
        ConfigurationID = Guid.NewGuid().ToString(),
        MajorVersion = MajorVersion,
        SoftwareName = Name,
        ProductID = solutionId,
        LegacyInspectAddOns = new ListData<string>(appIds),
        Licenses = new ListData<string>(licenses)
      };

      await ParentRoot.CreateConfigurationAsync(dataConfiguration);
      UpdateConfigurations();
    }

    /// <summary>
    /// Identity fields (id, major version, software name) are copied from the stored entry. Display
    /// name, product, add-ons and licenses are replaced wholesale. A null configuration gives a
    /// null id that matches no entry, so the call logs and returns.
    /// </summary>
    public async Task UpdateConfigurationAsync(string solutionId, ISolutionConfiguration configuration, string displayName, IEnumerable<string> licenses, IEnumerable<string> appIds)
    {
      var solutions = await _Solutions.ToListAsync().ConfigureAwait(false);
      if (solutions.All(solution => solution.Id != solutionId))
      {
        _Logger.LogError("Could not update configuration. Solution {solutionId} not found", solutionId);
        return;
      }

      var configurationId = configuration?.Id;
      var dataConfiguration = GetSoftwareConfigurations().FirstOrDefault(c => c.ConfigurationID.Equals(configurationId, StringComparison.InvariantCulture));
      if (dataConfiguration is null)
      {
        _Logger.LogError("Configuration {id} not found", configurationId);
        return;
      }

      var updateConfiguration = new ConfigurationDataConfiguration
      {
        ConfigurationID = dataConfiguration.ConfigurationID,
        MajorVersion = dataConfiguration.MajorVersion,
        SoftwareName = dataConfiguration.SoftwareName,
        DisplayName = displayName,
        ProductID = solutionId,
        LegacyInspectAddOns = new ListData<string>(appIds),
        Licenses = new ListData<string>(licenses)
      };

      await ParentRoot.UpdateConfigurationAsync(updateConfiguration).ConfigureAwait(false);
      UpdateConfigurations();
    }

    /// <summary>
    /// The root deletes by software name, major version and configuration id. Local configurations
    /// are rebuilt only when the deletion succeeded.
    /// </summary>
    public async Task<bool> DeleteConfigurationAsync(ISolutionConfiguration configuration)
    {
      var isDeleted = await ParentRoot.DeleteConfigurationAsync(Name, MajorVersion, configuration.Id).ConfigureAwait(false);
      if (isDeleted)
      {
        UpdateConfigurations();
      }

      return isDeleted;
    }

    protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
    {
      // The base handling runs before any chain is checked below.
      base.OnDataChanged(changes);

      // Initialize on first call before any other property is updated
      if (_DefaultLicenseCategory is null)
      {
        _DefaultLicenseCategory = new LicenseCategoryModel(_LoggerFactory);
        ((IModel)_DefaultLicenseCategory).SetData(new SoftwareDataLicenseCategory
        {
          DisplayName = new DictionaryData<string>(Enum.GetValues<SuiteCulture>().ToDictionary(culture => culture.ToString(), culture => ResourcesLocalization.Localize(ResourcesLocalizationKeyConstants.APPLICATION_LICENSE_CATEGORY_COMMON, CultureInfo.GetCultureInfo(culture.ToString())))),
          Name = "Common"
        }, DataComparerFactory);
      }

      // Display names are rebuilt when either the name or the localized display-name map changes,
      // with Name passed as the fallback. OneLineDisplayName is notified too because it returns
      // the same dictionary.
      if (CheckChain(changes, _NameChain) || CheckChain(changes, _DisplayNameChain, true))
      {
        DisplayName = GetCultureDictionary(Data.Software.Software.DisplayName, Data.Software.Software.Name, _Logger);
        OnPropertyChanged(nameof(DisplayName));
        OnPropertyChanged(nameof(OneLineDisplayName));
      }

      if (CheckChain(changes, _VersionChain))
      {
        Version = Version.TryParse(Data.VersionIndex.Version, out Version version) ? version : new Version();
        OnPropertyChanged(nameof(Version));
      }

      // The type is parsed ignoring case. A missing or unknown value becomes ThirdParty.
      if (CheckChain(changes, _TypeChain))
      {
        Type = Enum.TryParse(Data.Software.Software.Type, true, out SoftwareType typeResult) ? typeResult : SoftwareType.ThirdParty;
        OnPropertyChanged(nameof(Type));
      }

      // A blank or unparsable release state maps to Unknown.
      if (CheckChain(changes, _ReleaseStateChain))
      {
        ReleaseState = !string.IsNullOrWhiteSpace(Data.Dependencies?.Dependencies?.ReleaseState) && Enum.TryParse(Data.Dependencies.Dependencies.ReleaseState, true, out SoftwareReleaseState releaseStateResult)
          ? releaseStateResult
          : SoftwareReleaseState.Unknown;
        OnPropertyChanged(nameof(ReleaseState));
      }

      if (CheckChain(changes, _ReleaseNotesChain, true))
      {
        UpdateReleaseNotes();
      }

      // A change to the license definitions, technology, license versions or version bit rebuilds
      // the license models. Roles depend on AvailableLicenses, so they are recomputed right after.
      if (CheckChain(changes, _LicensesChain, true) || CheckChain(changes, _LicenseTechnologyChain) || CheckChain(changes, _LicenseVersionsChain) || CheckChain(changes, _LicenseVersionBitChain))
      {
        UpdateLicenses();
        UpdateLicenseRoles();
      }

      if (CheckChain(changes, _LicenseRolesChain, true))
      {
        UpdateLicenseRoles();
      }

      // Solutions are also rebuilt when the installation state changes, which re-runs the
      // executable-existence filter in UpdateSolutions.
      if (CheckChain(changes, _IsInstalledChain) || CheckChain(changes, _SolutionsChain, true))
      {
        UpdateSolutions();
      }

      // Configurations look up their template by solution id, so a solution change rebuilds them.
      if (CheckChain(changes, _SolutionsChain, true))
      {
        UpdateConfigurations();
      }

      if (CheckChain(changes, _LicenseCategoriesChain, true))
      {
        UpdateLicenseCategories();
      }

      if (CheckChain(changes, _LicenseSectionsChain, true))
      {
        UpdateLicenseSections();
      }

      if (CheckChain(changes, _DependenciesChain, true))
      {
        UpdateDependenciesAsync();
      }

      if (CheckChain(changes, _ConflictsChain, true))
      {
        UpdateConflicts();
      }

      if (CheckChain(changes, _LegacySoftwareAdapterChain))
      {
        // An adapter is created only for ZENLELIO-INSPECT with a non-blank adapter value.
        // Dependencies are reloaded afterwards because the adapter may replace them.
        SoftwareAdapter = (!string.IsNullOrWhiteSpace(Data.Software.Software.LegacySoftwareAdapter) && string.Equals(Data.Software.Software.Name, "ZENLELIO-INSPECT", StringComparison.InvariantCulture))
          ? new LegacySoftwareAdapterModel(Data.Software.Software.LegacySoftwareAdapter, this, _EnvironmentService, _FileService, _SettingsService, _MessageBoxDialogService, _ProcessService, _WeakEventListenerService, _LicenseService, _DefaultApplicationLauncherService, _DirectoryService, _MainThreadService, _LoggerFactory)
          : null;

        UpdateDependenciesAsync();
      }

      // Runs after the version chain has been handled, so the new Version text is used when the
      // installation files model is built.
      if (CheckChain(changes, _InstallationFilesChain, true))
      {
        UpdateInstallationFiles();
      }

      // Here the security state reacts to this entry's own ranges and version. Changes in the root
      // software list arrive through _SoftwareEventListener instead.
      if (CheckChain(changes, _IsSecurityUpdateForChain, true) || CheckChain(changes, _VersionChain))
      {
        UpdateIsSecurityUpdate();
      }
    }

    /// <summary>
    /// Returns an empty string when no data has been set.
    /// </summary>
    public string Name => Data?.Software.Software.Name ?? string.Empty;
    public IReadOnlyDictionary<SuiteCulture, string> DisplayName { get; private set; }
    public IReadOnlyDictionary<SuiteCulture, string> OneLineDisplayName => DisplayName;
    public SoftwareType Type { get; private set; }
    public string DisplayVersion => Data?.Dependencies?.Dependencies?.DisplayVersion;
    public string MajorVersion => Data.Software.Software.MajorVersion;
    /// <summary>
    /// The display and sorting majors fall back to MajorVersion when they are absent.
    /// </summary>
    public string DisplayMajorVersion => Data.Software.Software.DisplayMajorVersion ?? MajorVersion;
    public string SortingMajorVersion => Data.Software.Software.SortingMajorVersion ?? MajorVersion;
    public SoftwareReleaseState ReleaseState { get; private set; }
    public IReadOnlyDictionary<SuiteCulture, ISoftwareReleaseNotes> ReleaseNotes { get; private set; }
    public IReadOnlyObservableCollection<ISoftwareLicense> AllLicenses => _AllLicenses;
    public IReadOnlyObservableCollection<ISoftwareLicense> AvailableLicenses => _AvailableLicenses;
    public IReadOnlyList<ILicenseSection> LicenseSections => _LicenseSections;
    public IReadOnlyList<ILicenseCategory> LicenseCategories => _LicenseCategories;
    public IReadOnlyObservableCollection<ISolution> Solutions => _Solutions;
    public IReadOnlyObservableCollection<ISolutionConfiguration> Configurations => _Configurations;
    public IReadOnlyObservableCollection<ISoftwareDependency> Dependencies => _Dependencies;
    public IReadOnlyObservableCollection<IFavorite> Favorites => _Favorites;
    public IReadOnlyObservableCollection<ISoftwareConflict> Conflicts => _Conflicts;
    /// <summary>
    /// True when the root list holds an entry with the same name and major and a higher Version.
    /// MinorUpdate picks the highest such entry: with 2.1.0 here and 2.1.3 and 2.1.5 listed, it
    /// returns 2.1.5. Otherwise it returns null.
    /// </summary>
    public bool IsMinorUpdateAvailable => ParentRoot.SoftwareList.Any(s => s.Name == Name && s.MajorVersion == MajorVersion && s.Version > Version);
    public ISoftware MinorUpdate => IsMinorUpdateAvailable ? ParentRoot.SoftwareList.Where(s => s.Name == Name && s.MajorVersion == MajorVersion).MaxBy(s => s.Version) : null;
    public bool ParallelInstallationAllowed => Data.Software.Software.ParallelInstallationAllowed;

    /// <summary>
    /// The software runs while a process of one of its solutions' executables runs.
    /// </summary>
    public bool GetIsRunning() => _Solutions.ToArray().Any(solution => solution.GetCanCreateStartProcess() && _ProcessService.GetProcessesByExecutable(solution.PathToExecutable).Any());
    /// <summary>
    /// Absent values read as 0.0. Present values must parse as a Version, otherwise Version.Parse
    /// throws.
    /// </summary>
    public Version MinimalRequiredSuiteVersion => Data?.Dependencies?.Dependencies?.MinimalRequiredSuiteVersion != null ? Version.Parse(Data.Dependencies.Dependencies.MinimalRequiredSuiteVersion) : new(0, 0);
    public Version MinimalValidatingSuiteVersion => Data?.Dependencies?.MinimalValidatingSuiteVersion != null ? Version.Parse(Data.Dependencies.MinimalValidatingSuiteVersion) : new(0, 0);
    public bool IsInstalled => Data?.IsInstalled ?? false;
    public string InstallationLocation => Data.InstallationLocation;
    public bool IsAvailableInUpdateSource => Data.IsAvailableInUpdateSource;
    /// <summary>
    /// Missing installation files or a missing flag means administrative rights are assumed to be
    /// required.
    /// </summary>
    public bool InstallationRequiresAdministrativeRights => Data.InstallationFiles?.InstallationFiles?.InstallAsAdmin ?? true;
    public ISoftwareAdapter SoftwareAdapter { get; private set; }
    public bool IsConnectedQualityAvailable => Data.Software.Software.SupportsConnectedQuality;

    public IRootInternal ParentRoot { get; }
    public IInstallationFilesExt InstallationFiles { get; private set; }

    public string InstallerDisplayName => Data.Software.Software.InstallerDisplayName;
    public string VersionInformationInRegistry => Data.Software.Software.VersionInformationInRegistry;
    public string LegacyInspectAddOnInstallationFolder => Data.Software.Software.AddOnInstallationFolder;

    public bool CanUninstall => !string.IsNullOrEmpty(Data.UninstallString);

    public bool IsSecurityUpdate { get; private set; }

    IReadOnlyObservableCollection<ISolutionExt> ISoftwareExt.Solutions => _Solutions;

    /// <summary>
    /// Uses DependentFrom from the data, or an empty list. A non-null adapter result replaces it
    /// entirely. Models are matched by name, and each receives a data set that combines the
    /// dependency item with the software data.
    /// </summary>
    private async Task UpdateDependenciesAsync()
    {
      var dataDependencies = Data.Dependencies?.Dependencies?.DependentFrom ?? new ListData<DependenciesDataDependency>();
      var dependenciesFromAdapter = await UpdateDependenciesFromAdapterAsync(dataDependencies);
      UpdateModelList(_Dependencies, dependenciesFromAdapter ?? dataDependencies, () => new SoftwareDependencyModel(this, _LoginService, _WeakEventListenerService, _LoggerFactory), dataItem => new DependenciesDataSet(dataItem, Data.Software.Software), DataComparerFactory, (dependency, dataDependency) => dependency.Name.Equals(dataDependency.Name, StringComparison.InvariantCulture));
    }

    /// <summary>
    /// Conflicts are matched by name, and the data item itself becomes each model's data.
    /// </summary>
    private void UpdateConflicts()
    {
      UpdateModelList(_Conflicts, Data.Dependencies?.Dependencies?.Conflicts ?? new ListData<DependenciesDataConflict>(), () => new SoftwareConflictModel(this, _WeakEventListenerService, _LoggerFactory), dataItem => dataItem, DataComparerFactory, (conflict, dataConflict) => conflict.Name.Equals(dataConflict.Name, StringComparison.InvariantCulture));
    }

    /// <summary>
    /// True only when this entry is not installed, lists IsSecurityUpdateFor ranges, and has an
    /// installed counterpart with a lower version that falls in one of them. Example: this is
    /// 5.2.1, the installed counterpart is 5.2.0, and a range covers 5.2.0, so the result is true.
    /// The property is notified only when the value flips.
    /// </summary>
    private void UpdateIsSecurityUpdate()
    {
      var oldIsSecurityUpdate = IsSecurityUpdate;

      if ((Data?.Dependencies?.Dependencies is null) || (Data.Dependencies.Dependencies.IsSecurityUpdateFor.Count == 0) || IsInstalled)
      {
        IsSecurityUpdate = false;
      }
      else
      {
        // The counterpart has the same name ignoring case. For suites, and for tools that disallow
        // parallel installation, any major version matches; otherwise the majors must be equal.
        var installedSoftware = ParentRoot.SoftwareList.FirstOrDefault(s => s.IsInstalled
          && s.Name.Equals(Name, StringComparison.InvariantCultureIgnoreCase)
          && ((Type == SoftwareType.Tool && !ParallelInstallationAllowed) || Type == SoftwareType.Suite || s.MajorVersion.Equals(MajorVersion, StringComparison.InvariantCultureIgnoreCase)));
        IsSecurityUpdate = (installedSoftware is not null)
          && (installedSoftware.Version < Version)
          && Data.Dependencies.Dependencies.IsSecurityUpdateFor.Select(s => new VersionRange(s, _LoggerFactory)).Any(range => range.IsInRange(installedSoftware.Version));
      }

      if (oldIsSecurityUpdate != IsSecurityUpdate)
      {
        OnPropertyChanged(nameof(IsSecurityUpdate));
      }
    }

    /// <summary>
    /// Recomputes on any change to the root software list, and on IsInstalled changes of entries
    /// with the same name and a matching type or major version.
    /// </summary>
    private void InitializeSoftwareEventsHandler()
    {
      _SoftwareEventListener = _WeakEventListenerService.CreateWeakCollectionAndPropertiesEventsHandler<IEnumerable<ISoftware>, ISoftware>
        (null, (_, _) => UpdateIsSecurityUpdate(), (_, item, _) =>
      {
        if (item.Name.Equals(Name, StringComparison.InvariantCultureIgnoreCase) && 
          ((item.Type == SoftwareType.Tool && !ParallelInstallationAllowed) || item.Type == SoftwareType.Suite || item.MajorVersion.Equals(MajorVersion, StringComparison.InvariantCultureIgnoreCase)))
        {
          UpdateIsSecurityUpdate();
        }
      }, (IEnumerable<ISoftware> target, out IEnumerable<ISoftware> items, out IEnumerable<string> names) =>
      {
        items = target;
        names = [nameof(ISoftware.IsInstalled)];
      });

      _SoftwareEventListener.Target = ParentRoot.SoftwareList;
    }

    /// <summary>
    /// Favorites follow both collection changes and IsFavorite changes of each solution.
    /// </summary>
    private void InitializeSolutionsEventsHandler()
    {
      _SolutionsEventListener = _WeakEventListenerService.CreateWeakCollectionAndPropertiesEventsHandler<IEnumerable<ISolution>, ISolution>(null, (_, _) => UpdateFavorites(),
         (_, _, _) => UpdateFavorites(), (IEnumerable<ISolution> target, out IEnumerable<ISolution> items, out IEnumerable<string> names) =>
         {
           items = target;
           names = [nameof(ISolution.IsFavorite)];
         });

      _SolutionsEventListener.Target = _Solutions;
    }

    /// <summary>
    /// Same wiring as for solutions, applied to the configuration collection.
    /// </summary>
    private void InitializeConfigurationsEventsHandler()
    {
      _ConfigurationsEventListener = _WeakEventListenerService.CreateWeakCollectionAndPropertiesEventsHandler<IEnumerable<ISolutionConfiguration>, ISolutionConfiguration>(null, (_, _) => UpdateFavorites(),
         (_, _, _) => UpdateFavorites(),
         (IEnumerable<ISolutionConfiguration> target, out IEnumerable<ISolutionConfiguration> items, out IEnumerable<string> names) =>
         {
           items = target;
           names = [nameof(ISolutionConfiguration.IsFavorite)];
         });

      _ConfigurationsEventListener.Target = _Configurations;
    }

    /// <summary>
    /// The desired order is favorite solutions first, then favorite configurations. _Favorites is
    /// edited in place by position inside one LockUpdate/UnlockUpdate pair.
    /// </summary>
    private void UpdateFavorites()
    {
      var dataFavorites = Solutions.Where(solution => solution.IsFavorite)
      .Cast<IFavorite>().Concat(Configurations.Where(configuration => configuration.IsFavorite))
      .ToList();

      _Favorites.LockUpdate();
      int iFavorite = 0;

      // Walks both lists by index. Equal items are kept, surplus items are removed, missing ones
      // are appended, and differing ones are replaced. Example: current [A, B, C] and desired [A,
      // C]: index 1 becomes C, then index 2 is removed because the desired list has no third item,
      // leaving [A, C].
      while (iFavorite < _Favorites.Count || iFavorite < dataFavorites.Count)
      {
        var favorite = iFavorite < _Favorites.Count ? _Favorites[iFavorite] : null;
        var datafavorite = iFavorite < dataFavorites.Count ? dataFavorites[iFavorite] : null;

        if (favorite == datafavorite)
        {
          iFavorite++;
        }
        else if (datafavorite == null)
        {
          _Favorites.RemoveAt(iFavorite);
        }
        else if (favorite == null)
        {
          _Favorites.Add(datafavorite);
          iFavorite++;
        }
        else
        {
          _Favorites[iFavorite] = datafavorite;
          iFavorite++;
        }
      }

      _Favorites.UnlockUpdate();
    }

    /// <summary>
    /// Reconciles a copy with the root's entries for this name and major version, matching by id
    /// ignoring case, then swaps the collection's contents inside one LockUpdate/UnlockUpdate pair.
    /// The template comes from the solution whose id matches ProductID, and is null when there is
    /// none.
    /// </summary>
    private void UpdateConfigurations()
    {
      var dataConfigurations = GetSoftwareConfigurations();
      var configurations = _Configurations.ToList();

      UpdateModelList(configurations, dataConfigurations,
        () => new SolutionConfigurationModel(this, _WeakEventListenerService, _ProcessService, _FileService, _SettingsService, _TelemetryLoggerFactory, _LoggerFactory),
        dataItem =>
        {
          var solutionTemplate = Data.Software.Software.Solutions.FirstOrDefault(solution => string.Equals(solution.Id, dataItem.ProductID,
            StringComparison.InvariantCultureIgnoreCase))?.ConfigurationTemplate;

          return new SolutionConfigurationDataSet(dataItem, solutionTemplate);
        }
        , DataComparerFactory,
        (solutionConfiguration, dataSolutionConfiguration) => solutionConfiguration.Id.Equals(dataSolutionConfiguration.ConfigurationID, StringComparison.InvariantCultureIgnoreCase));

      _Configurations.LockUpdate();

      _Configurations.Clear();
      _Configurations.AddRange(configurations);

      _Configurations.UnlockUpdate();
    }

    private void OnConfigurationListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // The rebuild is posted to the main thread rather than run inside the event handler.
      _MainThreadService.InvokeAsync(UpdateConfigurations);
    }

    /// <summary>
    /// Each change replaces the previous InstallationFilesModel with a new one built from the
    /// files, the software data and the current Version text. It is null when the data has no
    /// installation files.
    /// </summary>
    private void UpdateInstallationFiles()
    {
      if (Data.InstallationFiles != null)
      {
        InstallationFiles = new InstallationFilesModel(_MainThreadService, _SettingsService, _WeakEventListenerService, _LoggerFactory);
        ((IModel)InstallationFiles).SetData(new InstallationFilesDataSet(Data.InstallationFiles.InstallationFiles, Data.Software, Version.ToString()), DataComparerFactory);
      }
      else
      {
        InstallationFiles = null;
      }

      OnPropertyChanged(nameof(InstallationFiles));
    }

    /// <summary>
    /// Builds one entry per culture from the URL map, with a null value where the URL is blank.
    /// Cultures sharing a URL share one model, because modelDict is keyed by URL. A model whose
    /// culture matches is taken from the previous ReleaseNotes; otherwise a new one is created. The
    /// culture comes from the first map key whose URL matches, ignoring case.
    /// </summary>
    private void UpdateReleaseNotes()
    {
      var urls = GetCultureDictionary(Data.Dependencies?.Dependencies?.ReleaseNotes?.Url, string.Empty, _Logger);
      var modelDict = new Dictionary<string, ISoftwareReleaseNotes>();

      ReleaseNotes = urls.ToDictionary(pair => pair.Key, pair =>
      {
        if (string.IsNullOrWhiteSpace(pair.Value))
        {
          return null;
        }

        if (!modelDict.TryGetValue(pair.Value, out var model))
        {
          Enum.TryParse(Data.Dependencies.Dependencies.ReleaseNotes.Url.First(p => string.Equals(p.Value, pair.Value,
            StringComparison.InvariantCultureIgnoreCase)).Key, true, out SuiteCulture culture);
          model = ReleaseNotes?.Values.OfType<ISoftwareReleaseNotesExt>().FirstOrDefault(value => value.Culture == culture)
            ?? new SoftwareReleaseNotesModel(this, culture, _DefaultApplicationLauncherService, _FileService, _DirectoryService, _EnvironmentService, _LoggerFactory);
          ((IModel)model).SetData(Data.Dependencies.Dependencies.ReleaseNotes, DataComparerFactory);

          modelDict[pair.Value] = model;
        }

        return model;
      });

      OnPropertyChanged(nameof(ReleaseNotes));
    }

    /// <summary>
    /// Matches the root's entries on software name and major version, both ignoring case.
    /// </summary>
    private List<ConfigurationDataConfiguration> GetSoftwareConfigurations()
    {
      return [.. ParentRoot.ConfigurationList
        .Where(configuration => string.Equals(configuration.SoftwareName, Name, StringComparison.InvariantCultureIgnoreCase)
        && string.Equals(configuration.MajorVersion, MajorVersion, StringComparison.InvariantCultureIgnoreCase))];
    }

    /// <summary>
    /// With no license versions a single range "[&lt;major&gt;]" is used, so major "2022" gives
    /// "[2022.0]". Otherwise there is one range per listed string.
    /// </summary>
    private IReadOnlyList<IVersionRange> GetLicenseVersionRanges()
    {
      if (Data.Software.Software.LicenseVersions?.Any() != true)
      {
        _Logger.LogDebug("No license versions found for {software}", Data.Software.Software.Name);
        var currentVersion = GetMajorVersionAsVersion();
        return [new VersionRange($"[{currentVersion}]", _LoggerFactory)];
      }

      return [.. Data.Software.Software.LicenseVersions.Select(version => new VersionRange(version, _LoggerFactory))];
    }

    /// <summary>
    /// Each defined license is paired with the first active license that has the name from
    /// GetLicenseName and a version range inside a valid configured range, or with null when none
    /// matches.
    /// </summary>
    private void UpdateLicenses()
    {
      _Logger.LogDebug("Updating licenses for software {software}", Data.Software.Software.Name);
      var activeLicenses = _LicenseService.ActiveLicenses.ToList();
      var licenseVersionRanges = GetLicenseVersionRanges();

      var definedLicenses = Data.Software.Software.Licenses?
        .Select(dataLicense => (
          license: activeLicenses
            .FirstOrDefault(license => license.Name.Equals(GetLicenseName(dataLicense), StringComparison.InvariantCulture) && licenseVersionRanges.Any(versionRange => versionRange.IsValid && versionRange.IsInRange(license.VersionRange))),
          dataLicense)).ToList() ?? [];

      _Logger.LogDebug("All defined licenses: {count}", definedLicenses.Count);

      _AvailableLicenses.LockUpdate();
      _AllLicenses.LockUpdate();

      var availableLicenseModels = _AvailableLicenses.ToList();
      _AvailableLicenses.Clear();
      var allLicenseModels = _AllLicenses.ToList();
      _AllLicenses.Clear();

      var licenses = definedLicenses.Select(pair =>
      {
        // Licensed entries reuse the previous available model holding an equal license. Unlicensed
        // ones reuse a previous model that has no license and the same data name. Anything else
        // gets a new model.
        var licenseModel = pair.license is not null ? availableLicenseModels.FirstOrDefault(licenseModel => licenseModel.License.Equals(pair.license))
          : allLicenseModels.FirstOrDefault(licenseModel => Equals(licenseModel.License, pair.license) && string.Equals(licenseModel.Name, pair.dataLicense.Name, StringComparison.InvariantCulture));
        licenseModel ??= new SoftwareLicenseModel(this, pair.license, _LoggerFactory);

        return (licenseModel, pair.dataLicense);
      }).ToList();

      // Every model gets fresh data. AllLicenses keeps the definition order, and AvailableLicenses
      // keeps only the models that hold a license.
      foreach (var (licenseModel, dataLicense) in licenses)
      {
        ((IModel)licenseModel).SetData(new SoftwareLicenseDataSet(Data.Software.Software, dataLicense), DataComparerFactory);
      }

      _AvailableLicenses.AddRange(licenses.Where(tuple => tuple.licenseModel.License is not null).Select(tuple => tuple.licenseModel));
      _AllLicenses.AddRange(licenses.Select(tuple => tuple.licenseModel));

      _AllLicenses.UnlockUpdate();
      _AvailableLicenses.UnlockUpdate();
    }

    private string GetLicenseName(SoftwareDataLicense license)
    {
      // The technology is parsed ignoring case, and a missing or unknown value uses the first
      // case, which returns the product code as text. Any other parsed value yields an empty
      // string.
      return (Enum.TryParse(Data.Software.Software.LicenseTechnology, true, out LicenseTechnology licenseTechnology) ? licenseTechnology : LicenseTechnology.Marx)
        switch
      {
        LicenseTechnology.Marx => license.ProductCode.ToString(CultureInfo.InvariantCulture),
        LicenseTechnology.Thales => license.ThalesLicenseName,
        _ => string.Empty,
      };
    }

    /// <summary>
    /// A role is kept when its license list is null or empty, or when every listed name appears in
    /// AvailableLicenses ignoring case. It therefore has to run after UpdateLicenses.
    /// </summary>
    private void UpdateLicenseRoles()
    {
      LicenseRoles = Data.Software.Software.LicenseRoles?
        .Where(role => role.Licenses?.All(licenseName => AvailableLicenses.Any(license => string.Equals(license.Name, licenseName, StringComparison.InvariantCultureIgnoreCase))) != false)
        .Select(role => role.Name)
        .ToList() ?? [];

      OnPropertyChanged(nameof(LicenseRoles));
    }

    private void UpdateSolutions()
    {
      // Solutions flagged to hide when their executable is missing are dropped unless the file
      // exists. The rest are matched to models by id.
      var dataSolutions = Data.Software.Software.Solutions?.Where(s => !s.HideProductIfExecutableIsNotFound || _FileService.Exists(s.Executable)).ToArray();
      UpdateModelList(_Solutions, dataSolutions ?? [], () => new SolutionModel(this, _MainThreadService, _LicenseService, _FileService, _SettingsService, _ProcessService, _WeakEventListenerService, _TelemetryLoggerFactory, _LoggerFactory), dataItem => new SolutionDataSet(dataItem, Data.Software.Software), DataComparerFactory, (solution, dataSolution) => solution.Id.Equals(dataSolution.Id, StringComparison.InvariantCulture));
    }

    /// <summary>
    /// Sections are matched by name, and the data item is each model's data.
    /// </summary>
    private void UpdateLicenseSections()
    {
      UpdateModelList(_LicenseSections, Data.Software.Software.LicenseSections ?? new ListData<SoftwareDataLicenseSections>(), () => new LicenseSectionModel(_LoggerFactory), dataItem => dataItem, DataComparerFactory, (section, dataSection) => section.Name.Equals(dataSection.Name, StringComparison.InvariantCulture));
    }

    /// <summary>
    /// Categories are matched by name. GetLicenseCategoryOrDefault reads the result.
    /// </summary>
    private void UpdateLicenseCategories()
    {
      UpdateModelList(_LicenseCategories, Data.Software.Software.LicenseCategories ?? new ListData<SoftwareDataLicenseCategory>(), () => new LicenseCategoryModel(_LoggerFactory), dataItem => dataItem, DataComparerFactory, (category, dataCategory) => category.Name.Equals(dataCategory.Name, StringComparison.InvariantCulture));
    }
  }
}
