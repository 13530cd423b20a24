/*
 * Shows a software's apps as selectable view models and reports whether any app is selected.
 * LazyInitialize stores the software and saved app ids once and starts loading without awaiting
 * it; loading refreshes the list, selects apps whose ids match saved ones and logs a warning for
 * each saved id with no matching app. RefreshAsync rebuilds the list from the apps the software
 * now reports, carrying selection over, keeping selected apps that are no longer reported, and
 * moving the PropertyChanged handler from the old items to the new ones so that HasSelectedApps
 * change notices follow each IsSelected change. Every id comparison ignores case.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

[ViewModelExport(typeof(IConfigurationAppSelectionUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
[method: ImportingConstructor]
internal class ConfigurationAppSelectionViewModel([Import] ISettingsServiceContract settingsService, [Import] IUIWeakEventListenerService weakEventListenerService, [Import] ILoggerFactory loggerFactory)
    : UIViewModel, IConfigurationAppSelectionUiContract, ILazyInitialization<(ISoftware Software, IReadOnlyList<string> AppIds)>
{
    private readonly ISettingsServiceContract _SettingsService = settingsService;
    private readonly IUIWeakEventListenerService _WeakEventListenerService = weakEventListenerService;
    private readonly ILogger<ConfigurationAppSelectionViewModel> _Logger = new Logger<ConfigurationAppSelectionViewModel>(loggerFactory);

    /// <summary>
    /// Starts empty so that RefreshAsync and HasSelectedApps work before the first load.
    /// </summary>
    private IReadOnlyCollection<IConfigurationAppUiContract> _AvailableApps = [];
    private IReadOnlyList<string> _AppIds;
    private ISoftware _Software;

    public IReadOnlyCollection<IConfigurationAppUiContract> AvailableApps
    {
        get => _AvailableApps;
        private set
        {
            if (SetProperty(ref _AvailableApps, value))
            {
                // HasSelectedApps is derived from the list, so replacing the list also announces
                // it.
                OnPropertyChanged(nameof(HasSelectedApps));
            }
        }
    }

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// A null list counts as having no selection.
    /// </summary>
    public bool HasSelectedApps
        => AvailableApps?.Any(app => app.IsSelected) ?? false;

    public void LazyInitialize((ISoftware Software, IReadOnlyList<string> AppIds) paratmeters)
    {
        if (IsInitialized)
        {
            return;
        }

        _Software = paratmeters.Software;
        _AppIds = paratmeters.AppIds;

        // The task is discarded, so IsInitialized is true while loading may still be running.
        _ = LoadInstalledAppsAsync();

        IsInitialized = true;
    }

    public async Task RefreshAsync()
    {
        _Logger.LogInformation("Start refresh of Apps");
        // With ConfigureAwait(false), the rest of the method, including setting AvailableApps, may
        // run off the caller's context.
        var apps = await _Software.GetAppsAsync().ConfigureAwait(false);

        // A snapshot keeps all three comparisons against one list.
        var currentAvailableApps = AvailableApps;
        // These are apps reported now whose id is already listed; each gets a fresh view model
        // with its old selection.
        var newApps = apps.Where(app => currentAvailableApps.Any(configurationApp => configurationApp.Id.Equals(app.Id, StringComparison.InvariantCultureIgnoreCase)));
        var installedApps = apps.Where(app => !currentAvailableApps.Any(configurationApp => configurationApp.Id.Equals(app.Id, StringComparison.InvariantCultureIgnoreCase)));
        // These are listed apps no longer reported; only the selected ones are kept, as their
        // existing objects.
        var uninstalledApps = currentAvailableApps.Where(app => !apps.Any(configurationApp => configurationApp.Id.Equals(app.Id, StringComparison.InvariantCultureIgnoreCase)));

        var updatedApps = new List<IConfigurationAppUiContract>();

        foreach (var app in newApps)
        {
            var installedApp = currentAvailableApps.FirstOrDefault(configurationApp => configurationApp.Id.Equals(app.Id, StringComparison.InvariantCultureIgnoreCase));
            var viewModel = new ConfigurationAppViewModel(app, _SettingsService, _WeakEventListenerService);
            if (installedApp is
                {
                    IsSelected: true
                })
            {
                viewModel.IsSelected = true;
            }

            updatedApps.Add(viewModel);
        }

        updatedApps.AddRange(installedApps.Select(app => new ConfigurationAppViewModel(app, _SettingsService, _WeakEventListenerService)));
        updatedApps.AddRange(uninstalledApps.Where(app => app.IsSelected));

        // Kept items are detached here and attached again below, so each ends with one handler.
        foreach (var app in currentAvailableApps)
        {
            app.PropertyChanged -= OnAppPropertyChanged;
        }

        foreach (var app in updatedApps)
        {
            app.PropertyChanged += OnAppPropertyChanged;
        }

        // Example: old {A selected, B, C selected} and reported {a, D} give a new A selected, D
        // unselected and the old C, with B dropped, sorted by DisplayName.
        AvailableApps = updatedApps.OrderBy(app => app.DisplayName).ToList();
        _Logger.LogInformation("Apps are refreshed");
    }

    private async Task LoadInstalledAppsAsync()
    {
        await RefreshAsync().ConfigureAwait(false);

        // The copy lets each match be removed, so ids left over are the unmatched ones; a
        // duplicated saved id leaves one copy and gets a warning.
        var loadedApps = new List<string>(_AppIds);
        foreach (var app in AvailableApps)
        {
            var loadedAppId = loadedApps.FirstOrDefault(uuid => string.Equals(uuid, app.Id, StringComparison.InvariantCultureIgnoreCase));
            if (loadedAppId is not null)
            {
                _ = loadedApps.Remove(loadedAppId);
                // The handler is already attached, so this also raises HasSelectedApps.
                app.IsSelected = true;
            }
        }

        foreach (var appId in loadedApps)
        {
            _Logger.LogWarning("Loaded app {appId} is not installed", appId);
        }
    }

    private void OnAppPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IConfigurationAppUiContract.IsSelected))
        {
            OnPropertyChanged(nameof(HasSelectedApps));
        }
    }
}
