/*
 * Presents one software entry in a project-opening dialog and builds two child lists from the
 * wrapped ISoftware. The solution items are the native solutions whose project extensions include
 * the requested extension. The configuration items are built on first read and sorted by solution
 * display name, then by configuration name. LazyInitialize must run before most members, because
 * they dereference the software with the null-forgiving operator. When a list is rebuilt, the
 * previous child view models are kept in a side list and reused when their ids match. Changes in
 * the license service's refresh state are re-raised as IsRefreshingLicense.
 */
using System.ComponentModel.Composition;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

/// <summary>
/// NonShared creation means each import or request gets its own instance, so each software entry
/// holds its own state.
/// </summary>
[ViewModelExport(typeof(IDialogSoftwareItemUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal sealed class DialogSoftwareItemViewModel : HeaderedItemsViewModel<IDialogSolutionItemUiContract>, IDialogSoftwareItemUiContract,
    ILazyInitialization<(ISoftware Software, string ProjectExtension, IOpenProjectFileDialogUiContract Parent)>
{
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly IUIWeakPropertyEventListener _LicenseServiceListener;
    private readonly ILicenseServiceContract _LicenseService;
    /// <summary>
    /// Filled by ResetItems and consumed once by InitItems, so a rebuild keeps child instances
    /// whose id still matches.
    /// </summary>
    private IReadOnlyList<IDialogSolutionItemUiContract> _OldItems = [];
    private IReadOnlyList<IDialogConfigurationItemUiContract> _OldConfigurationItems = [];
    private ISoftware? _Software;
    private string? _ProjectExtension;
    private IReadOnlyList<IDialogConfigurationItemUiContract>? _ConfigurationItems;
    /// <summary>
    /// Kept apart from the null check on _ConfigurationItems so that ResetConfigurations can force
    /// a rebuild on the next read.
    /// </summary>
    private bool _IsInitConfigurationItems;
    private int _SelectedTabIndex;
    private IOpenProjectFileDialogUiContract? _Parent;

    public string DisplayMajorVersion => _Software!.DisplayMajorVersion;

    public string SortingMajorVersion => _Software!.SortingMajorVersion;

    public string MajorVersion => _Software!.MajorVersion;

    public string? VersionString => _Software!.Version?.ToString();

    public string? DisplayVersionString =>
        Helpers.SoftwareVersionDisplayHelper.CreateDisplayVersionString(_Software!.DisplayVersion, _Software.Type);

    public IReadOnlyList<IDialogConfigurationItemUiContract> Configurations
    {
        get
        {
            // The list is built on first read and cached until ResetConfigurations clears the
            // flag.
            if (_IsInitConfigurationItems is false)
            {
                _IsInitConfigurationItems = true;
                InitConfigurationItems();
            }

            return _ConfigurationItems!;
        }
    }

    public int SelectedTabIndex
    {
        get => _SelectedTabIndex;
        set => SetProperty(ref _SelectedTabIndex, value);
    }

    public bool IsRefreshingLicense => _LicenseService.IsRefreshing;

    /// <summary>
    /// An empty solution list gives false.
    /// </summary>
    public bool AreConfigurationsAvailable =>
        _Software!.Solutions.Any(solution => solution.ConfigurationTemplate is not null);

    IReadOnlyList<IDialogSolutionItemUiContract> IDialogSoftwareItemUiContract.Items => Items;

    [ImportingConstructor]
    public DialogSoftwareItemViewModel(
        [Import] ISettingsServiceContract settingsService,
        [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
        [Import] ILicenseServiceContract licenseService,
        [Import] IUIWeakEventListenerService weakEventListenerService)
    {
        _SettingsService = settingsService;
        _SimpleComponentModelService = simpleComponentModelService;
        _LicenseService = licenseService;
        _LicenseServiceListener = weakEventListenerService.CreateWeakPropertyEventListener();
        // The handler reacts to any change the listener forwards; LazyInitialize registers it only
        // for the IsRefreshing property.
        _LicenseServiceListener.PropertyChanged += (_, _) => OnPropertyChanged(nameof(IsRefreshingLicense));
    }

    public void LazyInitialize((ISoftware Software, string ProjectExtension, IOpenProjectFileDialogUiContract Parent) parameters)
    {
        // Repeat calls are ignored, so the first parameters stay in effect.
        if (IsInitialized)
        {
            return;
        }

        // Only Software is null-checked, and the exception names the whole tuple parameter;
        // ProjectExtension and Parent are stored as given.
        _Software = parameters.Software ?? throw new ArgumentNullException(nameof(parameters));
        _ProjectExtension = parameters.ProjectExtension;
        _Parent = parameters.Parent;
        _LicenseServiceListener.Register(_LicenseService, nameof(ILicenseServiceContract.IsRefreshing));
        IsInitialized = true;
    }

    public Version GetSortingMajorVersionAsVersion() => _Software!.GetSortingMajorVersionAsVersion();

    /// <summary>
    /// The incoming header is ignored; the one-line name in the current settings culture is
    /// returned instead.
    /// </summary>
    protected override object LocalizeHeader(object header) => _Software!.OneLineDisplayName[_SettingsService.Culture]!;

    protected override IReadOnlyList<IDialogSolutionItemUiContract> InitItems()
    {
        // The old list is taken and cleared at once, so it feeds exactly one rebuild.
        IReadOnlyList<IDialogSolutionItemUiContract> oldItems = _OldItems;
        _OldItems = [];

        // Solutions must be Native and list the extension, compared case-insensitively, so ".abc"
        // matches a listed ".ABC". An old item with a matching id is reused; otherwise a new view
        // model is created.
        return _Software!.Solutions.Where(solution => solution.Type == SolutionType.Native && solution.ProjectExtensions is not null && solution.ProjectExtensions.Contains(_ProjectExtension!, StringComparer.InvariantCultureIgnoreCase)).ToList()
            .Select(solution => oldItems.FirstOrDefault(old => old.GeneratedId.Equals(solution.Id, StringComparison.InvariantCulture)) ?? CreateSolutionItemViewModel(solution)).ToArray();
    }

    protected override void ResetItems()
    {
        // The current items are snapshotted before the base reset clears them; null Items leaves
        // an empty snapshot.
        _OldItems = Items?.ToArray() ?? [];

        base.ResetItems();
    }

    /// <summary>
    /// The parameters are added in the order of the solution item's LazyInitialize tuple: solution,
    /// then parent.
    /// </summary>
    private IDialogSolutionItemUiContract CreateSolutionItemViewModel(ISolution solution) =>
        _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IDialogSolutionItemUiContract>()
            .AddLazyParameter(solution)
            .AddLazyParameter(_Parent!)
            .LazyInitialize();

    private void InitConfigurationItems()
    {
        IReadOnlyList<IDialogConfigurationItemUiContract> oldConfigurationItems = _OldConfigurationItems;
        _OldConfigurationItems = [];

        // A configuration is kept when its solution's configuration template lists the extension.
        // For example, solutions "A" and "B" order all of A's configurations first, each group
        // sorted by configuration display name.
        List<ISolutionConfiguration> orderedConfigurations = _Software!.Configurations
            .Where(c => c.GetSolution().ConfigurationTemplate!.ProjectExtensions
                .Contains(_ProjectExtension!, StringComparer.InvariantCultureIgnoreCase))
            .OrderBy(s => s.GetSolution().DisplayName[_SettingsService.Culture]!)
            .ThenBy(s => s.DisplayName).ToList();

        // An existing item with the same Id, compared with the invariant culture, is reused;
        // otherwise a new one is created with the configuration and the parent.
        _ConfigurationItems = orderedConfigurations
            .Select(configuration => oldConfigurationItems
                .FirstOrDefault(old => old.Id.Equals(configuration.Id, StringComparison.InvariantCulture)) ??
                     _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IDialogConfigurationItemUiContract>()
                        .AddLazyParameter(configuration)
                        .AddLazyParameter(_Parent!)
                        .LazyInitialize()).ToArray();
    }

    private void ResetConfigurations()
    {
        // The built list is snapshotted for reuse, then cleared, so the next read of
        // Configurations rebuilds it.
        _OldConfigurationItems = _ConfigurationItems?.ToArray() ?? [];

        _ConfigurationItems = null;
        _IsInitConfigurationItems = false;
    }
}
