/*
 * Models one solution configuration of a software entry. It exposes the configuration's id,
 * display name, licenses and selected add-ons. It builds the process that starts the solution's
 * executable with project, license and add-on arguments, and it keeps favorite state in the
 * settings service. Data changes arrive through OnDataChanged, which, per changed property chain,
 * refreshes licenses, drops cached apps or the cached solution, raises notifications and
 * re-evaluates favorite state. Licenses are also refreshed whenever the software's available
 * licenses change, through a weak listener set up in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI;


namespace Zenlelio.WELVIREL.Suite.Data;

internal sealed class SolutionConfigurationModel : BaseModel<SolutionConfigurationDataSet>,
                                                   ISolutionConfiguration
{
    #region Constants

    /// <summary>
    /// Property chains of configuration fields; OnDataChanged matches changes against them to pick
    /// which cache or notification to refresh.
    /// </summary>
    private static readonly string _LegacyInspectAddOnsChain =
        GetPropertyChain(x => x.Configuration.LegacyInspectAddOns);

    private static readonly string _ConfigurationIdChain = GetPropertyChain(x => x.Configuration.ConfigurationID);
    private static readonly string _DisplayNameChain = GetPropertyChain(x => x.Configuration.DisplayName);
    private static readonly string _LicensesChain = GetPropertyChain(x => x.Configuration.Licenses);
    private static readonly string _ProductIDChain = GetPropertyChain(x => x.Configuration.ProductID);

    #endregion Constants

    #region Fields

    private readonly ISettingsServiceContract _SettingsService;
    private readonly ILogger<SolutionConfigurationModel> _Logger;
    private readonly IProcessServiceContract _ProcessService;
    private readonly IFileServiceContract _FileService;
    private readonly ITelemetryLogger<SolutionConfigurationModel> _TelemetryLogger;

    private readonly IUIWeakEnumerableEventListenerExt _LicensesListener;
    /// <summary>
    /// 200 is the index used when no favorite setting exists or the software is not installed.
    /// </summary>
    private int _FavoriteIndex = 200;

    /// <summary>
    /// Null means favorite state has not been read from settings yet; UpdateIsFavorite loads it
    /// once the software is installed and clears it on uninstall.
    /// </summary>
    private bool? _IsFavorite;
    /// <summary>
    /// Cached result of GetSolution, cleared when ProductID changes.
    /// </summary>
    private ISolution? _Solution;
    /// <summary>
    /// Apps loaded for HasMissingApps; null until loaded or after LegacyInspectAddOns changes.
    /// </summary>
    private IReadOnlyList<ISoftwareApp>? _AppItems;

    #endregion Fields

    public SolutionConfigurationModel(ISoftware parentSoftware,
                                      IUIWeakEventListenerServiceExt weakEventListenerService,
                                      IProcessServiceContract processService,
                                      IFileServiceContract fileService,
                                      ISettingsServiceContract settingsService,
                                      ITelemetryLoggerFactory telemetryLoggerFactory,
                                      ILoggerFactory loggerFactory)
    {
        Software = parentSoftware ?? throw new ArgumentNullException(nameof(parentSoftware));
        _ProcessService = processService ?? throw new ArgumentNullException(nameof(processService));
        _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
        _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        _Logger = new Logger<SolutionConfigurationModel>(loggerFactory ??
                                                         throw new ArgumentNullException(nameof(loggerFactory)));

        _TelemetryLogger = new TelemetryLogger<SolutionConfigurationModel>(telemetryLoggerFactory ??
                                                                           throw
                                                                           new
                                                                               ArgumentNullException(nameof(telemetryLoggerFactory)));

        // Changes on these chains raise notifications for Id and DisplayName.
        RegisterNotification(_ConfigurationIdChain, nameof(Id), false);
        RegisterNotification(_DisplayNameChain, nameof(DisplayName), true);

        // On each change of the software's AvailableLicenses collection, UpdateLicenses resolves
        // the configured names again.
        _LicensesListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        _LicensesListener.Register(Software.AvailableLicenses);
        _LicensesListener.CollectionChanged += (_, _) => UpdateLicenses();
        _Logger.LogTrace("Model is created");
    }

    private void UpdateIsFavorite()
    {
        // Settings are read once per installed period: assigning IsFavorite stores a value in
        // _IsFavorite, so later calls skip this branch until an uninstall resets it.
        if (!_IsFavorite.HasValue && Software.IsInstalled)
        {
            // Settings are matched by configuration Id ignoring case; without a match the
            // configuration is not a favorite and gets index 200.
            var setting = _SettingsService.GetFavoritesSettings()
                                          .FirstOrDefault(f => f.Id.Equals(Id, StringComparison.InvariantCultureIgnoreCase));

            IsFavorite = setting is { IsFavorite: true };
            FavoriteIndex = setting?.Index ?? 200;

            return;
        }

        if (_IsFavorite.HasValue && !Software.IsInstalled)
        {
            // The field is written directly, so no IsFavorite notification is raised here; only
            // FavoriteIndex notifies.
            _IsFavorite = default(bool?);
            FavoriteIndex = 200;
        }
    }

    protected override void OnDataChanged(IReadOnlyList<IDataDifferenceChainList> changes)
    {
        // Base handling runs first; each check below reacts only to its own chain, and
        // UpdateIsFavorite runs after every change.
        base.OnDataChanged(changes);

        if (CheckChain(changes, _ConfigurationIdChain, false))
        {
            OnPropertyChanged(nameof(IFavorite.FavoriteId));
        }

        if (CheckChain(changes, _LicensesChain, true))
        {
            UpdateLicenses();
        }

        if (CheckChain(changes, _LegacyInspectAddOnsChain, true))
        {
            // Clearing the cache makes the next HasMissingApps read load apps for the new add-on
            // list.
            _AppItems = null;
            OnPropertyChanged(nameof(HasApps));
            OnPropertyChanged(nameof(HasMissingApps));
        }

        if (CheckChain(changes, _ProductIDChain, false))
        {
            // SolutionId is recomputed with a case-sensitive match on ProductID and stays null
            // when nothing matches; clearing _Solution makes GetSolution search again with the new
            // id.
            _Solution = null;
            SolutionId = Software.Solutions
                                 .FirstOrDefault(s =>
                                                     string.Equals(s.Id,
                                                                   Data.Configuration.ProductID,
                                                                   StringComparison.InvariantCulture))
                                 ?.Id;
            OnPropertyChanged(nameof(SolutionId));
        }

        UpdateIsFavorite();
    }

    /// <summary>
    /// Joins up to three parts with single spaces: the quoted project path with its template
    /// options, the license option with joined names, and the add-on option with joined ids.
    /// Example: path C:\p\a.prj, project options -x, license option -lic, delimiter "," and
    /// licenses A and B give "C:\p\a.prj" -x -lic A,B. With nothing to add the result is an empty
    /// string.
    /// </summary>
    private string? CreateCommandlineArguments(string? projectPath)
    {
        var commandline = string.Empty;

        if (!string.IsNullOrEmpty(projectPath))
        {
            _Logger.LogInformation("Creating command line arguments with project path: {projectPath}",
                                   projectPath);

            // A path already starting with a double or single quote is used as is; any other is
            // wrapped in double quotes so spaces stay inside one argument.
            var projectArgument = projectPath.StartsWith('"') || projectPath.StartsWith('\'')
                                      ? projectPath
                                      : $"\"{projectPath}\"";

            commandline += projectArgument;

            if (!string.IsNullOrEmpty(Data.ConfigurationTemplate!.ProjectCommandLineOptions))
            {
                commandline += $" {Data.ConfigurationTemplate!.ProjectCommandLineOptions}";
            }
        }

        if (Data.Configuration.Licenses?.Any() is true)
        {
            // Licenses are written only when the template defines a license option; otherwise they
            // are left off the command line.
            if (!string.IsNullOrEmpty(Data.ConfigurationTemplate!.CommandLineOptions?.Licenses))
            {
                if (commandline.Length > 0)
                {
                    commandline += " ";
                }

                var licenses = string.Join(Data.ConfigurationTemplate!.LicensesDelimiter, Data.Configuration.Licenses);

                commandline += $"{Data.ConfigurationTemplate!.CommandLineOptions.Licenses} {licenses}";
            }
        }

        if (Data.Configuration.LegacyInspectAddOns?.Any() is true)
        {
            if (!string.IsNullOrEmpty(Data.ConfigurationTemplate!.CommandLineOptions?.LegacyInspectAddOns))
            {
                if (commandline.Length > 0)
                {
                    commandline += " ";
                }

                var licenses = string.Join(Data.ConfigurationTemplate!.LegacyInspectAddOnsDelimiter, Data.Configuration.LegacyInspectAddOns);

                commandline += $"{Data.ConfigurationTemplate!.CommandLineOptions.LegacyInspectAddOns} {licenses}";
            }
        }

        return commandline;
    }

    private void UpdateLicenses()
    {
        // Data can still be null when the license listener fires.
        if (Data is null)
        {
            return;
        }

        // Each configured name is resolved against Software.AllLicenses ignoring case; unknown
        // names are logged and dropped, and a missing name list yields an empty list.
        Licenses = Data.Configuration.Licenses?
                       .Select(dataLicense =>
                               {
                                   var license = Software.AllLicenses.FirstOrDefault(softwareLicense =>
                                                              string.Equals(softwareLicense.Name, dataLicense, StringComparison.InvariantCultureIgnoreCase));

                                   if (license is null)
                                   {
                                       _Logger.LogError("{licenseName} is unknown", dataLicense);
                                   }

                                   return license;
                               })
                       .Where(license => license != null)
                       .ToList() ?? [];

        OnPropertyChanged(nameof(Licenses));
    }

    public async Task<IReadOnlyList<ISoftwareApp>> GetAppsAsync()
    {
        // Keeps only the software's apps whose Id appears in LegacyInspectAddOns, using the list's
        // default string comparison.
        return (await Software.GetAppsAsync().ConfigureAwait(false)).Where(addon => Data.Configuration.LegacyInspectAddOns.Contains(addon.Id))
                                                                    .ToList();
    }

    #region ISolutionConfiguration

    /// <inheritdoc />
    public ISuiteProcess CreateStartProcess(string? projectPath = null)
    {
        // The executable path comes from the resolved solution, while GetCanCreateStartProcess
        // checks the template executable under the installation location.
        var startInfo = new ProcessStartInfo(GetSolution().PathToExecutable)
        {
            Arguments = CreateCommandlineArguments(projectPath)
        };

        return _ProcessService.Create(startInfo);
    }

    /// <inheritdoc />
    public bool GetCanCreateStartProcess()
    {
        // Starting is possible only when installed, a template exists, the installation location
        // is non-blank and the template executable exists there.
        if (!Software.IsInstalled
            || Data.ConfigurationTemplate == null
            || string.IsNullOrWhiteSpace(Software.InstallationLocation))
        {
            return false;
        }

        var executable = Path.Combine(Software.InstallationLocation, Data.ConfigurationTemplate.Executable);

        return _FileService.Exists(executable);
    }

    /// <inheritdoc />
    public ISolution GetSolution()
    {
        // The first case-insensitive match on SolutionId is cached; when nothing matches, null is
        // stored and the search runs again on the next call.
        return _Solution ??= Software.Solutions.FirstOrDefault(solution =>
                                                                   string.Equals(solution.Id, SolutionId,
                                                                                 StringComparison.InvariantCultureIgnoreCase));
    }

    /// <inheritdoc />
    public bool HasMissingApps => GetHasMisingApps();

    private bool GetHasMisingApps()
    {
        // With no selected add-ons nothing can be missing.
        if (!HasApps)
        {
            return false;
        }

        if (_AppItems == null)
        {
            // Loading starts without waiting; until it finishes _AppItems counts as zero, and
            // LoadAppsAsync raises HasMissingApps again when the apps arrive so bindings re-read
            // it.
            LoadAppsAsync();
        }

        // Example: three selected add-on ids with two matching apps found gives 3 > 2, so apps are
        // missing.
        return Data.Configuration.LegacyInspectAddOns.Count > (_AppItems?.Count ?? 0);
    }

    private async Task LoadAppsAsync()
    {
        _AppItems = await GetAppsAsync();

        OnPropertyChanged(nameof(HasMissingApps));
    }

    #endregion ISolutionConfiguration

    #region ISolutionConfigurationItem

    /// <inheritdoc />
    public bool IsFavorite
    {
        get => _IsFavorite ?? false;
        private set => SetProperty(ref _IsFavorite, value);
    }

    public int FavoriteIndex
    {
        get => _FavoriteIndex;
        private set => SetProperty(ref _FavoriteIndex, value);
    }

    public void ChangeFavorite(bool isFavorite)
    {
        // The setting carries the current FavoriteIndex; the index is read back from the same
        // object after the settings call, so whatever it holds then becomes FavoriteIndex.
        var newClickSetting = new FavoriteSetting
        {
            Type = ((IFavorite)this).FavoriteType,
            Id = ((IFavorite)this).FavoriteId,
            IsFavorite = isFavorite,
            SoftwareName = Software.Name,
            Index = FavoriteIndex,
        };

        _SettingsService.SetFavoriteSettings(newClickSetting);

        FavoriteIndex = newClickSetting.Index;
        if (isFavorite)
        {
            // Each change goes both to telemetry and to the regular log with the same fields,
            // including id and name of the resolved solution.
            _TelemetryLogger.LogInformation(
                                            TelemetryEventIds.FavoritesChangedId,
                                            "Added favorite: {favoriteType}, {favoriteId}, {softwareName}, {majorVersion}, {productId}, {productName}",
                                            ((IFavorite)this).FavoriteType, ((IFavorite)this).FavoriteId,
                                            Software.Name, Software.MajorVersion,
                                            GetSolution()
                                               .Id, GetSolution()
                                               .Name);

            _Logger.LogInformation(
                                   TelemetryEventIds.FavoritesChangedId,
                                   "Added favorite: {favoriteType}, {favoriteId}, {softwareName}, {majorVersion}, {productId}, {productName}",
                                   ((IFavorite)this).FavoriteType, ((IFavorite)this).FavoriteId,
                                   Software.Name, Software.MajorVersion,
                                   GetSolution()
                                      .Id, GetSolution()
                                      .Name);
        }
        else
        {
            _TelemetryLogger.LogInformation(
                                            TelemetryEventIds.FavoritesChangedId,
                                            "Removed favorite: {favoriteType}, {favoriteId}, {softwareName}, {majorVersion}, {productId}, {productName}",
                                            ((IFavorite)this).FavoriteType, ((IFavorite)this).FavoriteId,
                                            Software.Name, Software.MajorVersion,
                                            GetSolution()
                                               .Id, GetSolution()
                                               .Name);

            _Logger.LogInformation(
                                   TelemetryEventIds.FavoritesChangedId,
                                   "Removed favorite: {favoriteType}, {favoriteId}, {softwareName}, {majorVersion}, {productId}, {productName}",
                                   ((IFavorite)this).FavoriteType, ((IFavorite)this).FavoriteId,
                                   Software.Name, Software.MajorVersion,
                                   GetSolution()
                                      .Id, GetSolution()
                                      .Name);
        }

        // The flag is updated last, after settings, index and logs.
        IsFavorite = isFavorite;
    }

    /// <inheritdoc />
    public string Id => Data.Configuration.ConfigurationID;

    /// <inheritdoc />
    public string DisplayName => Data.Configuration.DisplayName;

    /// <inheritdoc />
    public IReadOnlyList<ISoftwareLicense> Licenses { get; private set; }

    /// <inheritdoc />
    public bool HasApps => Data.Configuration.LegacyInspectAddOns.Any();

    /// <inheritdoc />
    public IReadOnlyList<string> SelectedAppIds => Data.Configuration.LegacyInspectAddOns;

    /// <inheritdoc />
    public string? SolutionId { get; private set; }

    /// <inheritdoc />
    public ISoftware Software { get; }

    /// <summary>
    /// Favorite identity is the configuration id; the icon comes from the resolved solution.
    /// </summary>
    string IFavorite.FavoriteId => Id;
    Enum IFavorite.FavoriteIcon => GetSolution().Icon;
    FavoriteType IFavorite.FavoriteType => FavoriteType.SolutionConfiguration;

    #endregion ISolutionConfigurationItem
}
