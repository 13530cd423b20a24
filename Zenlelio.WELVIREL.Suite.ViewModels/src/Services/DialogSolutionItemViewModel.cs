/*
 * Presents one solution inside the project-opening dialog, taking its header, tooltip and icon
 * from the wrapped ISolution. It shows the highest available license variant and a last-refresh
 * description, and launches the solution with a chosen project file. Selecting the item writes its
 * GeneratedId to the parent dialog. Two listeners re-raise change notifications: one for the
 * solution's license variant and one for the license service's refresh state, which is handed to
 * the main-thread service. LazyInitialize must run first, because most members dereference the
 * solution with the null-forgiving operator.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

/// <summary>
/// NonShared creation gives each solution entry its own instance.
/// </summary>
[ViewModelExport(typeof(IDialogSolutionItemUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal sealed class DialogSolutionItemViewModel : HeaderedViewModel, IDialogSolutionItemUiContract,
    ILazyInitialization<(ISolution Solution, IOpenProjectFileDialogUiContract Parent)>
{
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ILicenseServiceContract _LicenseService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly IApplicationLauncherServiceContract _ApplicationLauncherService;
    private readonly ILogger<DialogSolutionItemViewModel> _Logger;
    private readonly IUIWeakPropertyEventListener _SolutionListener;
    private readonly IUIWeakPropertyEventListener _LicenseServiceListener;

    private ISolution? _Solution;
    private bool _IsSelected;
    private IOpenProjectFileDialogUiContract? _Parent;

    [ImportingConstructor]
    public DialogSolutionItemViewModel(
        [Import] ISettingsServiceContract settingsService,
        [Import] ILoggerFactory loggerFactory,
        [Import] IUIWeakEventListenerService weakEventListenerService,
        [Import] ILicenseServiceContract licenseService,
        [Import] IMainThreadServiceContract mainThreadService,
        [Import] IApplicationLauncherServiceContract actualApplicationLauncherService
    )
    {
        _SettingsService = settingsService;
        _LicenseService = licenseService;
        _MainThreadService = mainThreadService;
        _ApplicationLauncherService = actualApplicationLauncherService;

        _SolutionListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SolutionListener.PropertyChanged += OnSolutionPropertyChanged;

        _LicenseServiceListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _LicenseServiceListener.PropertyChanged += OnLicenseServiceIsRefreshingChanged;

        _Logger = loggerFactory.CreateLogger<DialogSolutionItemViewModel>();

        _Logger.LogTrace("ViewModel is created");
    }

    public void LazyInitialize((ISolution Solution, IOpenProjectFileDialogUiContract Parent) parameters)
    {
        if (IsInitialized)
        {
            return;
        }

        // Only Solution is checked for null; Parent is stored as given.
        _Solution = parameters.Solution ?? throw new ArgumentNullException(nameof(parameters));
        _Parent = parameters.Parent;
        Icon = _Solution.Icon;

        // The solution is registered with an empty property name; OnSolutionPropertyChanged
        // filters the events it receives itself.
        _SolutionListener.Register(_Solution, string.Empty);
        _LicenseServiceListener.Register(_LicenseService, nameof(ILicenseServiceContract.IsRefreshing));

        IsInitialized = true;

        _Logger.LogTrace("ViewModel is lazy initialized");
    }

    /// <summary>
    /// This value is written to the parent's SelectedItemId and is the key the software item uses
    /// to reuse old items.
    /// </summary>
    public string GeneratedId => _Solution!.GenerateUniqueId();

    public string Id => _Solution!.Id;

    public string? LicenseName => _Solution!.HighestAvailableLicenseVariant?.DisplayName[_SettingsService.Culture];

    /// <summary>
    /// When the license service has no refresh time yet, the current local time is passed as the
    /// single format argument.
    /// </summary>
    public string? LicenseDescription =>
        ResourcesLocalization.Localize(LocalizationKey.LastRefresh, _SettingsService.CultureInfo,
            [_LicenseService.TimeOfLastRefresh ?? DateTime.Now]);

    public bool IsSelected
    {
        get => _IsSelected;
        set
        {
            // Only selecting writes to the parent, and it does so before SetProperty, even when
            // the value is unchanged. Deselecting leaves the parent's SelectedItemId as it is.
            if (value)
            {
                _Parent!.SelectedItemId = GeneratedId;
            }

            SetProperty(ref _IsSelected, value);
        }
    }

    public bool IsRefreshingLicense => _LicenseService.IsRefreshing;

    public async Task StartProject(string projectFile)
    {
        // A null path throws ArgumentNullException, and an empty or whitespace path throws
        // ArgumentException, before the launcher is called.
        ArgumentException.ThrowIfNullOrWhiteSpace(projectFile);

        // ConfigureAwait(false) lets the continuation run off the calling context; nothing follows
        // the await.
        await _ApplicationLauncherService.StartSolutionAsync(_Solution!, projectFile).ConfigureAwait(false);
    }

    /// <summary>
    /// The header uses the short one-line name, while the tooltip below uses the full display name.
    /// </summary>
    protected override object LocalizeHeader(object header) => _Solution!.OneLineDisplayName[_SettingsService.Culture]!;

    protected override object LocalizeTooltip(object tooltip) => _Solution!.DisplayName[_SettingsService.Culture]!;

    private void OnSolutionPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only a change of the license variant affects both license properties; other solution
        // changes are ignored.
        if (e.PropertyName == nameof(ISolution.HighestAvailableLicenseVariant))
        {
            OnPropertyChanged(nameof(IDialogSolutionItemUiContract.LicenseName));
            OnPropertyChanged(nameof(IDialogSolutionItemUiContract.LicenseDescription));
        }
    }

    private void OnLicenseServiceIsRefreshingChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (string.Equals(e.PropertyName, nameof(ILicenseServiceContract.IsRefreshing), StringComparison.InvariantCulture))
        {
            // The notifications are queued through the main-thread service at Background priority.
            _MainThreadService.CheckAccessAndInvoke(() =>
            {
                OnPropertyChanged(nameof(IDialogSolutionItemUiContract.IsRefreshingLicense));
                // Once a refresh has finished, the refresh time and license variant may have
                // changed, so the description and name are re-raised as well.
                if (_LicenseService.IsRefreshing is false)
                {
                    OnPropertyChanged(nameof(IDialogSolutionItemUiContract.LicenseDescription));
                    OnPropertyChanged(nameof(IDialogSolutionItemUiContract.LicenseName));
                }
            }, MainThreadPriority.Background);
        }
    }
}
