/*
 * Wraps a SoftwareAppData record as an observable app model. OnDataChanged receives lists of
 * changed property chains and, for each chain it recognises, rebuilds the matching projection:
 * culture dictionaries, the parsed version, the document models, the filtered installed software,
 * or the required licenses. The constructor registers the chains for which the base class forwards
 * notifications. It also hooks two weak listeners. One re-evaluates licenses when the license
 * service's active licenses change; the other refilters software when the parent root's software
 * collection changes. The activity checks for solutions and configurations combine the minimal
 * major version, the required-license list and the ActiveForProductsAndConfigurations ids.
 */
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data;

#region Model

/// <summary>
/// Read-only projection of one app's data; its properties are replaced wholesale and announced
/// through OnPropertyChanged rather than mutated in place.
/// </summary>
internal sealed class SoftwareAppModel : BaseModel<SoftwareAppData>, ISoftwareApp
{
    #region construction

    /// <summary>
    /// Every dependency except weakEventListenerService is checked for null up front. Listeners are
    /// registered here before any data exists, which is why UpdateSoftwareList guards against a
    /// null Data.
    /// </summary>
    public SoftwareAppModel(IRootInternal parentRoot, IUIWeakEventListenerServiceExt weakEventListenerService,
        ILicenseServiceContract licenseService, IDefaultApplicationLauncherServiceContract
            defaultApplicationLauncherService, IFileServiceContract fileService,
        IDirectoryServiceContract directoryService, IEnvironmentServiceContract environmentService,
        ILoggerFactory loggerFactory)
    {
        _ParentRoot = parentRoot ?? throw new ArgumentNullException(nameof(parentRoot));
        _LicenseService = licenseService ?? throw new ArgumentNullException(nameof(licenseService));
        _DefaultApplicationLauncherService = defaultApplicationLauncherService ??
                                             throw new ArgumentNullException(nameof(defaultApplicationLauncherService));
        _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        _DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
        _EnvironmentService = environmentService ?? throw new ArgumentNullException(nameof(environmentService));
        _LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        _Logger = new Logger<SoftwareAppModel>(_LoggerFactory);

        // register change notifications for property changes users are interested in
        RegisterNotification(_MinimalSoftwareMajorVersionChain, nameof(MinimalSoftwareMajorVersion));
        RegisterNotification(_IdChain, nameof(Id));
        RegisterNotification(_VersionChain, nameof(Version));
        RegisterNotification(_AuthorChain, nameof(Author));
        // The id-list chain is mapped to the InvalidateSolutionsAndConfigurations notification, so
        // consumers re-run GetIsActiveForSolution and GetIsActiveForConfiguration whenever the ids
        // change.
        RegisterNotification(_ActiveForProductsAndConfigurationsChain, nameof(InvalidateSolutionsAndConfigurations));

        // license watcher
        _LicensesEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _LicensesEventListener.Register(_LicenseService, nameof(_LicenseService.ActiveLicenses));
        // Recomputation is chained onto the parent root's SetDataTask, so it runs only after the
        // pending data assignment completes and reads the Data that assignment produced.
        _LicensesEventListener.PropertyChanged += (_, _) =>
            _ParentRoot.SetDataTask.ContinueWith(_ => { UpdateRequiredAppLicenses(); });

        // software watcher
        _SoftwareListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        _SoftwareListener.Register(parentRoot.SoftwareList);
        _SoftwareListener.CollectionChanged += (_, _) => { UpdateSoftwareList(); };

        _Logger.LogTrace("Model is created");
    }

    #endregion

    #region methods

    public bool GetIsActiveForSolution(ISolution solution)
    {
        // A bare major number becomes major.0: "24" gives 24.0, while "24.1" is parsed as written.
        // A non-numeric value throws a FormatException.
        var appVersion = MinimalSoftwareMajorVersion.Contains('.')
            ? Version.Parse(MinimalSoftwareMajorVersion)
            : new Version(int.Parse(MinimalSoftwareMajorVersion, CultureInfo.InvariantCulture), 0);
        // With a minimum of "25", a solution whose GetMajorVersionAsVersion returns 24.x compares
        // below 25.0, so the app is inactive for it.
        if (solution.Software.GetMajorVersionAsVersion() < appVersion)
            return false;

        // If the license list is empty, the app is active for all solutions
        if (Data.RequiredAppLicenses.Count == 0)
            return true;

        // Ids are matched against the solution's generated unique id, ignoring case; an empty id
        // list yields false.
        return Data.ActiveForProductsAndConfigurations.Any(id =>
            string.Equals(solution.GenerateUniqueId(), id, StringComparison.InvariantCultureIgnoreCase));
    }


    /// <summary>
    /// Unlike the solution check, no minimal software version is applied here.
    /// </summary>
    public bool GetIsActiveForConfiguration(ISolutionConfiguration configuration)
    {
        // If the license list is empty, the app is active for all solutions
        if (Data.RequiredAppLicenses.Count == 0)
            return true;

        return Data.ActiveForProductsAndConfigurations.Any(id =>
            string.Equals(configuration.Id, id, StringComparison.InvariantCultureIgnoreCase));
    }

    protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
    {
        // The base runs first, so registered notifications and Data are current before the derived
        // projections are rebuilt.
        base.OnDataChanged(changes);

        // display name, description and message
        if (BaseModel<SoftwareAppData>.CheckChain(changes, _DisplayNameChain, true))
        {
            // A missing display name falls back to the app id, whereas description and message
            // fall back to an empty string.
            DisplayName = BaseModel<SoftwareAppData>.GetCultureDictionary(Data.DisplayName, Data.Id, _Logger);
            OnPropertyChanged(nameof(DisplayName));
        }

        if (BaseModel<SoftwareAppData>.CheckChain(changes, _DescriptionChain, true))
        {
            Description = BaseModel<SoftwareAppData>.GetCultureDictionary(Data.Description, string.Empty, _Logger);
            OnPropertyChanged(nameof(Description));
        }

        if (BaseModel<SoftwareAppData>.CheckChain(changes, _MessageChain, true))
        {
            Message = BaseModel<SoftwareAppData>.GetCultureDictionary(Data.Message, string.Empty, _Logger);
            OnPropertyChanged(nameof(Message));
        }

        if (BaseModel<SoftwareAppData>.CheckChain(changes, _VersionChain))
        {
            // An unparsable or missing version string becomes new Version(), which is 0.0, instead
            // of throwing.
            Version = Version.TryParse(Data.Version, out var version) ? version : new Version();
            OnPropertyChanged(nameof(Version));
        }

        // MinimalSoftwareMajorVersion reads straight from Data, so only the dependent software
        // filter needs rebuilding.
        if (BaseModel<SoftwareAppData>.CheckChain(changes, _MinimalSoftwareMajorVersionChain))
        {
            UpdateSoftwareList();
        }

        if (BaseModel<SoftwareAppData>.CheckChain(changes, _DocumentsChain, true))
            UpdateDocuments();

        if (BaseModel<SoftwareAppData>.CheckChain(changes, _RequiredAppLicensesChain))
            UpdateRequiredAppLicenses();
    }

    private void UpdateSoftwareList()
    {
        // Skips the rebuild when no data has been assigned yet, for example when the collection
        // listener fires before the first data change.
        if (Data != null)
        {
            var majorSoftwareVersion =
                MinimalSoftwareMajorVersion.Contains('.')
                    ? Version.Parse(MinimalSoftwareMajorVersion)
                    : new Version(int.Parse(MinimalSoftwareMajorVersion, CultureInfo.InvariantCulture), 0);
            // Keeps software whose name matches exactly and case-sensitively, which is installed,
            // and whose major version is at least the minimum. With minimum "24", installed
            // versions 23.x are dropped and 24.x or 25.x are kept.
            SoftwareList = _ParentRoot.SoftwareList.Where(software =>
                software.Name.Equals(Data.SoftwareName, StringComparison.InvariantCulture) && software.IsInstalled &&
                software.GetMajorVersionAsVersion() >= majorSoftwareVersion)
                .ToList();

            OnPropertyChanged(nameof(SoftwareList));
        }
    }

    private void UpdateDocuments()
    {
        // Reconciles the owned _Documents collection with the data list, treating a null list as
        // empty. The final predicate decides when an existing model already represents a data
        // item: culture, name and type compare ignoring case, while content must match exactly.
        UpdateModelList(
            _Documents, Data.Documents ?? new ListData<SoftwareAppDataDocument>(),
            () => new SoftwareAppDocumentModel(this, _DefaultApplicationLauncherService, _FileService,
                _DirectoryService, _EnvironmentService, _LoggerFactory), dataItem => dataItem, DataComparerFactory,
            (document, dataDocument) =>
                document.Culture.ToString()
                    .Equals(dataDocument.Language, StringComparison.InvariantCultureIgnoreCase) &&
                document.Name.Equals(dataDocument.Name!, StringComparison.InvariantCultureIgnoreCase) &&
                document.Type.Equals(dataDocument.Type!, StringComparison.InvariantCultureIgnoreCase) &&
                document.Content.Equals(dataDocument.Content!, StringComparison.InvariantCulture));
    }

    /// <summary>
    /// Takes one snapshot of the active licenses. For each required license it looks for the first
    /// active license with the same name, ignoring case, whose version range lies inside the
    /// required range. A match sets the license as available and copies its expiry date; with no
    /// match, the expiry is null and the license is unavailable.
    /// </summary>
    private void UpdateRequiredAppLicenses()
    {
        var licenses = _LicenseService.ActiveLicenses;
        RequiredAppLicenses = Data.RequiredAppLicenses.Select<SoftwareAppDataRequiredAppLicense, BaseLicense>(
                dataLicense =>
                {
                    var licenseRange = new VersionRange(dataLicense.VersionRange, _LoggerFactory);
                    var foundLicense = licenses.FirstOrDefault(l =>
                        string.Equals(l.Name, dataLicense.Name, StringComparison.InvariantCultureIgnoreCase) &&
                        licenseRange.IsInRange(l.VersionRange));
                    return new BaseLicense(
                        dataLicense.Name,
                        BaseModel<SoftwareAppData>.GetCultureDictionary(dataLicense.DisplayName, dataLicense.Name, _Logger),
                        int.TryParse(dataLicense.Name, CultureInfo.InvariantCulture, out _)
                            ? LicenseTechnology.DongleLicense
                            : LicenseTechnology.EnvelopeLicense,
                        LicenseType.Undefined, foundLicense?.ExpiryDate, foundLicense is not null);
                }
            )
            .ToList();

        OnPropertyChanged(nameof(RequiredAppLicenses));
        // AllRequiredLicensesAvailable is computed from RequiredAppLicenses, so it must be
        // announced whenever the list is replaced.
        OnPropertyChanged(nameof(AllRequiredLicensesAvailable));
    }

    private bool CheckRequiredLicenses()
    {
        // No required licenses counts as fully licensed.
        if (RequiredAppLicenses.Count == 0)
            return true;
        return RequiredAppLicenses.All(l => l.IsAvailable);
    }

    #endregion

    #region properties and indexers

    public string MinimalSoftwareMajorVersion => Data.MinimalSoftwareMajorVersion;
    public string Id => Data.Id;
    /// <summary>
    /// Stays null until the first change to the version chain is processed.
    /// </summary>
    public Version Version { get; private set; }
    public string Author => Data.Author;
    public IReadOnlyDictionary<SuiteCulture, string> DisplayName { get; private set; }
    public IReadOnlyDictionary<SuiteCulture, string> Description { get; private set; }
    /// <summary>
    /// Every app reports the same fixed icon.
    /// </summary>
    public Enum Icon => SuiteIcons.Mscz;

    public IReadOnlyObservableCollection<ISoftwareAppDocument> Documents => _Documents;

    public IReadOnlyDictionary<SuiteCulture, string> Message { get; private set; }
    public bool AllRequiredLicensesAvailable => CheckRequiredLicenses();
    public IReadOnlyList<ISoftware> SoftwareList { get; private set; } = [];
    public IReadOnlyList<IBaseLicense> RequiredAppLicenses { get; private set; } = [];
    /// <summary>
    /// Always true; it exists as a notification target that tells listeners to re-check activity.
    /// </summary>
    public bool InvalidateSolutionsAndConfigurations { get; private set; } = true;

    #endregion

    #region subclass

    /// <summary>
    /// Immutable snapshot of one required license as evaluated at the last
    /// UpdateRequiredAppLicenses call; availability does not update itself later.
    /// </summary>
    private record BaseLicense(string Name,
        IReadOnlyDictionary<SuiteCulture, string> DisplayName, LicenseTechnology Technology,
        LicenseType? Type, DateTime? ExpiryDate, bool IsAvailable)
        : IBaseLicense
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The one-line name reuses the full display-name dictionary.
        /// </summary>
        public IReadOnlyDictionary<SuiteCulture, string> OneLineDisplayName => DisplayName;
    }

    #endregion

    #region fields

    /// <summary>
    /// Each chain string is computed once per type and compared against the chains reported to
    /// OnDataChanged.
    /// </summary>
    private static readonly string _IdChain = BaseModel<SoftwareAppData>.GetPropertyChain(x => x.Id);
    private static readonly string _DisplayNameChain = BaseModel<SoftwareAppData>.GetPropertyChain(x => x.DisplayName);
    private static readonly string _DescriptionChain = BaseModel<SoftwareAppData>.GetPropertyChain(x => x.Description);
    private static readonly string _MessageChain = BaseModel<SoftwareAppData>.GetPropertyChain(x => x.Message);
    private static readonly string _VersionChain = BaseModel<SoftwareAppData>.GetPropertyChain(x => x.Version);
    private static readonly string _AuthorChain = BaseModel<SoftwareAppData>.GetPropertyChain(x => x.Author);

    private static readonly string _MinimalSoftwareMajorVersionChain =
        BaseModel<SoftwareAppData>.GetPropertyChain(x => x.MinimalSoftwareMajorVersion);

    private static readonly string _DocumentsChain = BaseModel<SoftwareAppData>.GetPropertyChain(x => x.Documents);

    private static readonly string _RequiredAppLicensesChain =
        BaseModel<SoftwareAppData>.GetPropertyChain(x => x.RequiredAppLicenses);

    private static readonly string _ActiveForProductsAndConfigurationsChain =
        BaseModel<SoftwareAppData>.GetPropertyChain(x => x.ActiveForProductsAndConfigurations);

    private readonly IRootInternal _ParentRoot;
    private readonly ILicenseServiceContract _LicenseService;
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncherService;
    private readonly IFileServiceContract _FileService;
    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly IEnvironmentServiceContract _EnvironmentService;
    private readonly ILoggerFactory _LoggerFactory;
    private readonly ILogger<SoftwareAppModel> _Logger;

    private readonly IUIWeakPropertyEventListener _LicensesEventListener;
    private readonly IUIWeakEnumerableEventListenerExt _SoftwareListener;
    /// <summary>
    /// Owned and updated only through UpdateDocuments; callers see it through the read-only
    /// Documents property.
    /// </summary>
    private readonly ThreadSafeObservableCollection<SoftwareAppDocumentModel> _Documents = new();

    #endregion
}

#endregion
