/*
 * Wraps one solution entry of a software data set as a bindable model. Most properties read
 * straight from the data, and the rest are rebuilt in OnDataChanged when their data property
 * chains change, each raising its own change notification. The same license variant and license
 * combination rebuild runs on two paths: when the license data changes, and when the license
 * service's active licenses change, once the parent root's SetDataTask completes. The model also
 * finds the executable and builds a start process for it, and keeps the favorite flag and index in
 * step with the settings service.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data;

internal sealed class SolutionModel : BaseModel<SolutionDataSet>, ISolutionExt
{
    /// <summary>
    /// These keys do two jobs: GetLicenseType maps the variant keys found in the data to
    /// SolutionLicenseType, and GetLicenseParameter maps a type back to a key for the
    /// {licenseVariant} news URL placeholder.
    /// </summary>
    private const string _PRO_LICENSE_VARIANT_KEY = "pro";
    private const string _TRIAL_LICENSE_VARIANT_KEY = "trial";
    private const string _FREE_LICENSE_VARIANT_KEY = "free";
    private const string _NO_LICENSE_VARIANT_KEY = "no";

    /// <summary>
    /// Data property paths are computed once per type. RegisterNotification links them to model
    /// properties, and OnDataChanged checks them against incoming change lists.
    /// </summary>
    private static readonly string _NameChain = GetPropertyChain(x => x.Solution.Name);
    private static readonly string _OneLineDisplayNameChain = GetPropertyChain(x => x.Solution.DisplayName.OneLine);
    private static readonly string _TwoLineDisplayNameChain = GetPropertyChain(x => x.Solution.DisplayName.TwoLine);
    private static readonly string _IdChain = GetPropertyChain(x => x.Solution.Id);
    private static readonly string _AddToFavoritesChain = GetPropertyChain(x => x.Solution.AddToShortCutMenu);
    private static readonly string _ShowInAvailableApplicationsChain = GetPropertyChain(x => x.Solution.ShowInAvailableApplications);
    private static readonly string _TypeChain = GetPropertyChain(x => x.Solution.Type);
    private static readonly string _LicenseTypesChain = GetPropertyChain(x => x.Solution.LicenseVariants);
    private static readonly string _NewsUrlChain = GetPropertyChain(x => x.Solution.News.Url);
    private static readonly string _ConfigurationTemplateChain = GetPropertyChain(x => x.Solution.ConfigurationTemplate);
    private static readonly string _HideProductIfExecutableIsNotFoundChain = GetPropertyChain(x => x.Solution.HideProductIfExecutableIsNotFound);
    private static readonly string _ProjectExtensionsChain = GetPropertyChain(x => x.Solution.ProjectExtensions);

    /// <summary>
    /// Holds the live variant models. UpdateModelList updates the list in place, and
    /// LicenseVariants exposes this same list.
    /// </summary>
    private readonly List<ISolutionLicenseVariant> _LicenseVariants = [];
    private readonly IUIWeakEventListenerServiceExt _WeakEventListenerService;
    private readonly ILoggerFactory _LoggerFactory;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly IFileServiceContract _FileService;
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IProcessServiceContract _ProcessService;
    private readonly IUIWeakPropertyEventListener _LicensesEventListener;
    private readonly ILogger<SolutionModel> _Logger;
    private readonly ITelemetryLogger<SolutionModel> _TelemetryLogger;

    /// <summary>
    /// Cached result of the parent root icon lookup. It is reset to null on every data change, so
    /// the icon is looked up again on the next read.
    /// </summary>
    private Enum? _Icon;
    /// <summary>
    /// Null means the favorite state has not yet been resolved from settings; the IsFavorite getter
    /// reports that as false.
    /// </summary>
    private bool? _IsFavorite;
    /// <summary>
    /// 200 is the index used when settings have no entry for this solution or the software is not
    /// installed.
    /// </summary>
    private int _FavoriteIndex = 200;

    /// <summary>
    /// Each entry pairs one set of software licenses with the license type of the variant that
    /// accepts that set.
    /// </summary>
    public IReadOnlyCollection<(IReadOnlyCollection<ISoftwareLicense> licenses, SolutionLicenseType solutionLicenseType)> LicenseCombinations { get; private set; } = [];

    public SolutionModel(ISoftwareExt parentSoftware, IMainThreadServiceContract mainThreadService, ILicenseServiceContract licenseService, IFileServiceContract fileService, ISettingsServiceContract settingsService, IProcessServiceContract processService, IUIWeakEventListenerServiceExt weakEventListenerService, ITelemetryLoggerFactory telemetryLoggerFactory, ILoggerFactory loggerFactory)
    {
        // The license service is only used below to subscribe to ActiveLicenses; it is not kept in
        // a field.
        ArgumentNullException.ThrowIfNull(licenseService);
        ParentSoftware = parentSoftware ?? throw new ArgumentNullException(nameof(parentSoftware));

        _MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof(mainThreadService));
        _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        _ProcessService = processService ?? throw new ArgumentNullException(nameof(processService));
        _WeakEventListenerService = weakEventListenerService ?? throw new ArgumentNullException(nameof(weakEventListenerService));
        _LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        _Logger = new Logger<SolutionModel>(loggerFactory);
        _TelemetryLogger = new TelemetryLogger<SolutionModel>(telemetryLoggerFactory ?? throw new ArgumentNullException(nameof(telemetryLoggerFactory)));

        // Only properties that mirror a data value one to one are registered here. Derived
        // properties such as DisplayName, Type and ConfigurationTemplate are recomputed and
        // notified by hand in OnDataChanged.
        RegisterNotification(_NameChain, nameof(Name));
        RegisterNotification(_IdChain, nameof(Id));
        RegisterNotification(_AddToFavoritesChain, nameof(AddToFavoritesAutomatically));
        RegisterNotification(_ShowInAvailableApplicationsChain, nameof(ShowInAvailableApplications));

        RegisterNotification(_NewsUrlChain, nameof(NewsUrl));
        RegisterNotification(_HideProductIfExecutableIsNotFoundChain, nameof(HideProductIfExecutableIsNotFound));
        RegisterNotification(_ProjectExtensionsChain, nameof(ProjectExtensions));

        _LicensesEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _LicensesEventListener.Register(licenseService, nameof(licenseService.ActiveLicenses));
        // The continuation runs whenever SetDataTask completes, faulted or not, so that the
        // rebuild reads the data set that task produced and not a half-applied one.
        _LicensesEventListener.PropertyChanged += (_, _) => ParentSoftware.ParentRoot.SetDataTask.ContinueWith(_ =>
        {
            UpdateLicenseVariants();
            UpdateLicenseCombinations();
        });

        _Logger.LogTrace("Model is created");
    }

    /// <summary>
    /// Example: Id "abc" with major version 5 gives "abc_5". This key is the favorite id and is
    /// also matched against saved favorite settings.
    /// </summary>
    public string GenerateUniqueId() => $"{Id}_{ParentSoftware.MajorVersion}";

    public string Name => Data.Solution.Name;

    public IReadOnlyDictionary<SuiteCulture, string> DisplayName { get; private set; } = null!;

    public IReadOnlyDictionary<SuiteCulture, string> OneLineDisplayName { get; private set; } = null!;

    public SolutionType Type { get; private set; }

    public string Id => Data.Solution.Id;

    public Enum? Icon => _Icon ??= ParentSoftware.ParentRoot.GetIcon(ParentSoftware.Name, ParentSoftware.MajorVersion, ParentSoftware.Version.ToString(), Data.Solution.Icon);

    public bool AddToFavoritesAutomatically => Data.Solution.AddToShortCutMenu;

    public bool ShowInAvailableApplications => Data.Solution.ShowInAvailableApplications;

    public string? NewsUrl => GetNewsUrl();

    public ISolutionConfigurationTemplate? ConfigurationTemplate { get; private set; }

    public ISoftwareExt ParentSoftware { get; }

    /// <summary>
    /// The result has the quoted project path first, then the project options, a space, and the
    /// general options. Example: path C:\p\a.prj, project options "-x", options "-y" gives
    /// "C:\p\a.prj" in quotes followed by " -x -y". With no project path, only the general options
    /// are passed.
    /// </summary>
    public ISuiteProcess CreateStartProcess(string? projectPath = null)
    {
        var arguments = string.Empty;
        if (!string.IsNullOrEmpty(projectPath))
        {
            _Logger.LogInformation("Creating command line arguments with project path: {projectPath}", projectPath);
            // A path that already starts with a single or double quote is taken as already quoted
            // and is not wrapped again.
            var projectPathArgument = projectPath.StartsWith('\"') || projectPath.StartsWith('\'') ? projectPath : $"\"{projectPath}\"";
            arguments += projectPathArgument;

            if (!string.IsNullOrEmpty(Data.Solution.ProjectCommandLineOptions))
            {
                arguments += $" {Data.Solution.ProjectCommandLineOptions}";
            }
        }

        if (arguments.Length > 0)
        {
            arguments += " ";
        }

        arguments += Data.Solution.CommandLineOptions;

        // PathToExecutable uses null-forgiving operators on the install location and the
        // executable, so callers should check GetCanCreateStartProcess first.
        var startInfo = new ProcessStartInfo(PathToExecutable) { Arguments = arguments };
        return _ProcessService.Create(startInfo);
    }

    public bool GetCanCreateStartProcess()
    {
        // These checks come before the file check because PathToExecutable cannot be built while
        // either path part is null.
        if (!ParentSoftware.IsInstalled || ParentSoftware.InstallationLocation == null || Data.Solution.Executable == null)
        {
            return false;
        }

        return _FileService.Exists(PathToExecutable);
    }

    public string GetStoreId(SolutionLicenseType licenseType)
    {
        // Returns the store id of the first variant of the requested type. It gives an empty
        // string when there is no such variant or the variant has no store id.
        var variant = _LicenseVariants.FirstOrDefault(variant => variant.SolutionLicenseType == licenseType);
        return variant?.StoreProductId ?? string.Empty;
    }

    ISoftware ISolution.Software => ParentSoftware;

    string IFavorite.FavoriteId => GenerateUniqueId();

    Enum IFavorite.FavoriteIcon => Icon!;

    FavoriteType IFavorite.FavoriteType => FavoriteType.App;

    public bool IsFavorite
    {
        get => _IsFavorite ?? false;
        set => SetProperty(ref _IsFavorite, value);
    }

    public int FavoriteIndex
    {
        get => _FavoriteIndex;
        private set => SetProperty(ref _FavoriteIndex, value);
    }

    /// <summary>
    /// The setting carries the current index. Whatever index the settings service leaves in that
    /// same object afterwards becomes FavoriteIndex. IsFavorite is set last, after the save and the
    /// logging.
    /// </summary>
    public void ChangeFavorite(bool isFavorite)
    {
        var favoriteSetting = new FavoriteSetting
        {
            Type = ((IFavorite)this).FavoriteType,
            Id = ((IFavorite)this).FavoriteId,
            IsFavorite = isFavorite,
            SoftwareName = ParentSoftware.Name,
            Index = FavoriteIndex
        };
        _SettingsService.SetFavoriteSettings(favoriteSetting);
        FavoriteIndex = favoriteSetting.Index;

        if (isFavorite)
        {
            _TelemetryLogger.LogInformation(TelemetryEventIds.FavoritesChangedId, "Added favorite: {favoriteType}, {favoriteId}, {softwareName}, {majorVersion}, {productId}, {productName}", ((IFavorite)this).FavoriteType, ((IFavorite)this).FavoriteId, ParentSoftware.Name, ParentSoftware.MajorVersion, Id, Name);
            _Logger.LogInformation(TelemetryEventIds.FavoritesChangedId, "Added favorite: {favoriteType}, {favoriteId}, {softwareName}, {majorVersion}, {productId}, {productName}", ((IFavorite)this).FavoriteType, ((IFavorite)this).FavoriteId, ParentSoftware.Name, ParentSoftware.MajorVersion, Id, Name);
        }
        else
        {
            _TelemetryLogger.LogInformation(TelemetryEventIds.FavoritesChangedId, "Removed favorite: {favoriteType}, {favoriteId}, {softwareName}, {majorVersion}, {productId}, {productName}", ((IFavorite)this).FavoriteType, ((IFavorite)this).FavoriteId, ParentSoftware.Name, ParentSoftware.MajorVersion, Id, Name);
            _Logger.LogInformation(TelemetryEventIds.FavoritesChangedId, "Removed favorite: {favoriteType}, {favoriteId}, {softwareName}, {majorVersion}, {productId}, {productName}", ((IFavorite)this).FavoriteType, ((IFavorite)this).FavoriteId, ParentSoftware.Name, ParentSoftware.MajorVersion, Id, Name);
        }

        IsFavorite = isFavorite;
    }

    /// <summary>
    /// Locking goes from the base to the children, and unlocking runs in the reverse order, so
    /// child notifications are released before the model's own.
    /// </summary>
    public override void LockUpdatePropertyChanged()
    {
        base.LockUpdatePropertyChanged();
        ((IModel?)ConfigurationTemplate)?.LockUpdatePropertyChanged();
        LockUpdatePropertyChanged(LicenseVariants.Cast<IModel>());
    }

    public override void UnlockUpdatePropertyChanged()
    {
        ((IModel?)ConfigurationTemplate)?.UnlockUpdatePropertyChanged();
        UnlockUpdatePropertyChanged(LicenseVariants.Cast<IModel>());
        base.UnlockUpdatePropertyChanged();
    }

    protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
    {
        base.OnDataChanged(changes);

        // FavoriteId is derived from Id, so it has no registered chain and is notified here.
        if (CheckChain(changes, _IdChain))
        {
            OnPropertyChanged(nameof(IFavorite.FavoriteId));
        }

        // A name change also rebuilds both display name dictionaries, since GetCultureDictionary
        // is given the name as well as the per-culture texts.
        if (CheckChain(changes, _NameChain) || CheckChain(changes, _TwoLineDisplayNameChain, true))
        {
            DisplayName = GetCultureDictionary(Data.Solution.DisplayName.TwoLine, Data.Solution.Name, _Logger);
            OnPropertyChanged(nameof(DisplayName));
        }

        if (CheckChain(changes, _NameChain) || CheckChain(changes, _OneLineDisplayNameChain, true))
        {
            OneLineDisplayName = GetCultureDictionary(Data.Solution.DisplayName.OneLine, Data.Solution.Name, _Logger);
            OnPropertyChanged(nameof(OneLineDisplayName));
        }

        if (CheckChain(changes, _TypeChain))
        {
            // The parse ignores case. A missing or unrecognised type string becomes
            // SolutionType.Unknown.
            Type = Enum.TryParse(Data.Solution.Type, true, out SolutionType type) ? type : SolutionType.Unknown;
            OnPropertyChanged(nameof(Type));
        }

        if (CheckChain(changes, _ConfigurationTemplateChain, true))
        {
            if (Data.Solution.ConfigurationTemplate != null)
            {
                // A new template model is created for each change to this chain, replacing the
                // previous one rather than updating it.
                ConfigurationTemplate = new SolutionConfigurationTemplateModel(this, _MainThreadService, _WeakEventListenerService, _LoggerFactory);
                ((IModel)ConfigurationTemplate).SetData(Data.Solution.ConfigurationTemplate, ((IModel)this).DataComparerFactory);
            }
            else
            {
                ConfigurationTemplate = null;
            }

            OnPropertyChanged(nameof(ConfigurationTemplate));
        }

        if (CheckChain(changes, _LicenseTypesChain, true))
        {
            UpdateLicenseVariants();
            UpdateLicenseCombinations();
        }

        // Runs on every data change, because installation state can change without any solution
        // chain changing.
        UpdateIsFavorite();

        _Icon = null;
        OnPropertyChanged(nameof(Icon));
        OnPropertyChanged(nameof(IFavorite.FavoriteIcon));
    }

    /// <summary>
    /// Settings are read only once per installed period: when the state is unresolved and the
    /// software is installed. Uninstalling clears the state, so a later reinstall reads the
    /// settings again. In the other two cases nothing changes.
    /// </summary>
    private void UpdateIsFavorite()
    {
        if (!_IsFavorite.HasValue && ParentSoftware.IsInstalled)
        {
            var favoriteId = GenerateUniqueId();
            // Saved ids are compared without regard to case. If there is no saved entry, the
            // data's AddToShortCutMenu flag and index 200 are used.
            var favoriteSetting = _SettingsService.GetFavoritesSettings().FirstOrDefault(f => f.Id.Equals(favoriteId, StringComparison.InvariantCultureIgnoreCase));
            IsFavorite = favoriteSetting?.IsFavorite ?? Data.Solution.AddToShortCutMenu;
            FavoriteIndex = favoriteSetting?.Index ?? 200;
        }
        else if (_IsFavorite.HasValue && !ParentSoftware.IsInstalled)
        {
            // The field is cleared directly instead of through the setter, which leaves the state
            // unresolved for the next installed pass.
            _IsFavorite = null;
            FavoriteIndex = 200;
        }
    }

    private void UpdateLicenseVariants()
    {
        // Handlers are removed before the list update and added again after it. Variants kept by
        // UpdateModelList therefore end with exactly one subscription, and removed ones end with
        // none.
        foreach (var licenseVariant in _LicenseVariants)
        {
            licenseVariant.PropertyChanged -= OnLicenseVariantPropertyChanged;
        }

        // Each data entry is wrapped with the software data set, its variant key and its value, so
        // a variant model can reach both.
        UpdateModelList(_LicenseVariants, Data.Solution.LicenseVariants?.Select(pair => new SolutionLicenseVariantDataSet(Data.Software, pair.Key, pair.Value)).ToList(), () => new SolutionLicenseVariantModel(this, _WeakEventListenerService, _LoggerFactory), dataItem => dataItem, ((IModel)this).DataComparerFactory, (_, _) => false);

        foreach (var licenseVariant in _LicenseVariants)
        {
            licenseVariant.PropertyChanged += OnLicenseVariantPropertyChanged;
        }

        // Every property here depends on the variant list or on the variants' license states.
        OnPropertyChanged(nameof(IsProFunctionality));
        OnPropertyChanged(nameof(IsTrialOrProFunctionality));
        OnPropertyChanged(nameof(NewsUrl));
        OnPropertyChanged(nameof(LicenseVariants));
        OnPropertyChanged(nameof(HighestAvailableLicenseVariant));
    }

    private void UpdateLicenseCombinations()
    {
        // Data can still be null when the license listener fires before any data has been set; the
        // rebuild is then skipped.
        if (Data != null)
        {
            LicenseCombinations = Data.Solution.LicenseVariants?
                                      .Where(pair => pair.Value.Licenses?.Count > 0)
                                      .SelectMany(pair => GetLicenseCombinations(pair.Value.Licenses).Distinct(CombinationsEqualityComparer.Instance).Select(combination => (Combination: combination, SolutionLicenseType: GetLicenseType(pair.Key))))
                                      .Select(pair =>
                                      {
                                          // Names are matched to the parent software's licenses
                                          // without regard to case. A name with no match leaves a
                                          // null entry in the combination.
                                          var softwareLicenses = pair.Combination.Select(name => ParentSoftware.AllLicenses.FirstOrDefault(softwareLicense => string.Equals(softwareLicense.Name, name, StringComparison.InvariantCultureIgnoreCase))).ToArray();
                                          return ((IReadOnlyCollection<ISoftwareLicense>)softwareLicenses, pair.SolutionLicenseType);
                                      })
                                      .ToArray()
                             ?? [];

            OnPropertyChanged(nameof(LicenseCombinations));
        }
    }

    /// <summary>
    /// Builds the Cartesian product of the license entries. An entry "A||B" offers either A or B,
    /// and a plain entry offers only itself. The table keeps, for each entry, the current choice
    /// and the list of alternatives. It is stepped like an odometer: the rightmost index counts up
    /// first and carries to the left. Example: ["A||B", "C"] gives [A,C] and then [B,C]. Empty or
    /// whitespace entries, and entries such as "||" that split to nothing, are dropped. An empty
    /// list gives no combinations.
    /// </summary>
    private static IReadOnlyCollection<IReadOnlyCollection<string>> GetLicenseCombinations(IReadOnlyList<string> licenses)
    {
        var licenseTable = licenses
            .Where(license => !string.IsNullOrWhiteSpace(license))
            .Select(license => license.Contains("||", StringComparison.InvariantCulture) ? license.Split("||", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) : [license])
            .Select(softwareLicenses => softwareLicenses.Where(softwareLicense => softwareLicense != null).ToList())
            .Where(softwareLicenses => softwareLicenses.Count > 0)
            .Select(list => Pair.Create(0, list)) // 0 > current license, 1 > all licenses (list instead of array to make it modifiable)
            .ToList();

        var result = new List<IReadOnlyList<string>>();

        while (licenseTable.Count > 0 && licenseTable.All(licenseInfo => licenseInfo.First < licenseInfo.Second.Count))
        {
            // Each combination is sorted, so the same licenses chosen in a different order yield
            // equal sequences for the Distinct step. Example: ["A||B", "A||B"] yields AA, AB, AB,
            // BB, and Distinct then leaves AA, AB, BB.
            result.Add(licenseTable.Select(licenseInfo => licenseInfo.Second[licenseInfo.First]).OrderBy(license => license).ToArray());

            for (var currentLicenseIndex = licenseTable.Count - 1; currentLicenseIndex >= 0; currentLicenseIndex--)
            {
                ++licenseTable[currentLicenseIndex].First;
                if (licenseTable[currentLicenseIndex].First < licenseTable[currentLicenseIndex].Second.Count)
                {
                    break;
                }

                // The leftmost index is never reset. When it passes its last alternative, the
                // while condition fails and the enumeration ends.
                if (currentLicenseIndex > 0)
                {
                    licenseTable[currentLicenseIndex].First = 0;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// A change inside a variant, such as its license state, only changes the values derived from
    /// the variants. The list itself is not rebuilt.
    /// </summary>
    private void OnLicenseVariantPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(IsProFunctionality));
        OnPropertyChanged(nameof(IsTrialOrProFunctionality));
        OnPropertyChanged(nameof(NewsUrl));
        OnPropertyChanged(nameof(HighestAvailableLicenseVariant));
    }

    public bool IsProFunctionality => _LicenseVariants.Any(variant => variant.SolutionLicenseType == SolutionLicenseType.Pro && variant.SolutionLicenseState == SolutionLicenseState.Available);

    public bool IsTrialOrProFunctionality => IsProFunctionality || _LicenseVariants.Any(variant => variant.SolutionLicenseType == SolutionLicenseType.Trial && variant.SolutionLicenseState == SolutionLicenseState.Available);

    public IReadOnlyList<ISolutionLicenseVariant> LicenseVariants => _LicenseVariants;

    /// <summary>
    /// Variants are ordered by descending SolutionLicenseType value, and the first one whose
    /// license is available is returned. The result therefore depends on the numeric order of the
    /// enum.
    /// </summary>
    public ISolutionLicenseVariant? HighestAvailableLicenseVariant => _LicenseVariants.OrderByDescending(variant => variant.SolutionLicenseType).FirstOrDefault(variant => variant.SolutionLicenseState == SolutionLicenseState.Available);

    private string? GetNewsUrl()
    {
        var url = Data.Solution.News?.Url;

        // A null or empty URL is returned as it is, with no placeholder handling.
        if (string.IsNullOrEmpty(url))
        {
            return url;
        }

        var licenseVariant = HighestAvailableLicenseVariant;
        var licenseParameter = licenseVariant != null ? GetLicenseParameter(licenseVariant.SolutionLicenseType) : GetLicenseParameter(SolutionLicenseType.Invalid);
        // {lang} is matched with case and replaced with the culture setting. {licenseVariant} is
        // matched without case and replaced with the key of the highest available variant, or "no"
        // when there is none. Example: "news/{lang}?v={LicenseVariant}" with culture X and Pro
        // available gives "news/X?v=pro".
        url = url
              .Replace("{lang}", _SettingsService.Culture.ToString(), StringComparison.InvariantCulture)
              .Replace("{licenseVariant}", licenseParameter, StringComparison.InvariantCultureIgnoreCase);
        return url;
    }

    private static string GetLicenseParameter(SolutionLicenseType licenseType)
    {
        return licenseType switch
        {
            SolutionLicenseType.Pro => _PRO_LICENSE_VARIANT_KEY,
            SolutionLicenseType.Trial => _TRIAL_LICENSE_VARIANT_KEY,
            SolutionLicenseType.Free => _FREE_LICENSE_VARIANT_KEY,
            _ => _NO_LICENSE_VARIANT_KEY
        };
    }

    private static SolutionLicenseType GetLicenseType(string licenseTypeStr)
    {
        // The string switch compares with case, so a key that differs only in case falls through
        // to Invalid.
        return licenseTypeStr switch
        {
            _PRO_LICENSE_VARIANT_KEY => SolutionLicenseType.Pro,
            _TRIAL_LICENSE_VARIANT_KEY => SolutionLicenseType.Trial,
            _FREE_LICENSE_VARIANT_KEY => SolutionLicenseType.Free,
            _ => SolutionLicenseType.Invalid,
        };
    }

    public bool HideProductIfExecutableIsNotFound
    {
        get => Data.Solution.HideProductIfExecutableIsNotFound;
    }

    /// <summary>
    /// Combines the install location with the data's executable path and normalises the result.
    /// This is computed again on every read.
    /// </summary>
    public string PathToExecutable => PathHelpers.NormalizePathOrUrl(System.IO.Path.Combine(ParentSoftware.InstallationLocation!, Data.Solution.Executable!));
    public IReadOnlyList<string> ProjectExtensions => ProjectExtensionsHelpers.GetProjectExtensions(Data.Solution.ProjectExtensions, Id, ParentSoftware.Name, ParentSoftware.GetMajorVersionAsVersion());

    /// <summary>
    /// GetHashCode returns a constant, so every pair of combinations is compared through Equals.
    /// Equality then rests on SequenceEqual, which depends on order; GetLicenseCombinations makes
    /// this work by sorting each combination.
    /// </summary>
    private sealed class CombinationsEqualityComparer : IEqualityComparer<IReadOnlyCollection<string>>
    {
        /// <summary>
        /// The single instance is created on first use and reused afterwards.
        /// </summary>
        public static IEqualityComparer<IReadOnlyCollection<string>> Instance => _Instance ??= new CombinationsEqualityComparer();
        private static IEqualityComparer<IReadOnlyCollection<string>>? _Instance;

        private CombinationsEqualityComparer()
        {
        }

        public bool Equals(IReadOnlyCollection<string>? x, IReadOnlyCollection<string>? y)
        {
            return ReferenceEquals(x, y) || (x != null && y != null && x.SequenceEqual(y));
        }

        public int GetHashCode([DisallowNull] IReadOnlyCollection<string> obj)
        {
            return 0;
        }
    }
}
