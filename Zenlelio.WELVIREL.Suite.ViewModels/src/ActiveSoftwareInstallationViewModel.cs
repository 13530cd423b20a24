/*
 * Exposes the service's currently active software installation to the UI as read-only properties,
 * falling back to defaults when no installation is active. The constructor subscribes to the
 * installation service and then calls its own handler once, so an installation that is already
 * active gets a listener at once. When the active installation changes, the weak listener on the
 * old one is dropped and a new one is registered for State and StateProgress on the new one. Those
 * events are turned into change notifications for this view model's properties. Every getter reads
 * through the service on each call, so no installation data is cached here.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ViewModelExport(typeof(IActiveSoftwareInstallationUiContract))]
internal class ActiveSoftwareInstallationViewModel : ValidationViewModel, IActiveSoftwareInstallationUiContract
{
    #region Fields

    private readonly IUIWeakEventListenerService _WeakEventListenerService;
    private readonly ISoftwareInstallationServiceContract _SoftwareInstallationService;
    private readonly ISettingsServiceContract _SettingsService;
    /// <summary>
    /// Listener for the current active installation, or null when there is none. It is replaced as
    /// a whole each time the active installation changes, never re-registered in place.
    /// </summary>
    private IUIWeakPropertyEventListeners? _StatePropertyEventListener;
    private readonly ILogger<ActiveSoftwareInstallationViewModel> _Logger;

    #endregion Fields

    #region Constructors

    [ImportingConstructor]
#pragma warning disable CA1861 // Avoid constant arrays as arguments
    public ActiveSoftwareInstallationViewModel(
        [Import] IUIWeakEventListenerService weakEventListenerService,
        [Import] ISoftwareInstallationServiceContract softwareInstallationService,
        [Import] ISettingsServiceContract settingsService,
        [Import] ILoggerFactory loggerFactory)
    {
        _WeakEventListenerService = weakEventListenerService;
        _SoftwareInstallationService = softwareInstallationService;
        _SettingsService = settingsService;
        softwareInstallationService.PropertyChanged += OnSoftwareInstallationServicePropertyChanged;
        // This call mimics a change event for the state at construction time. Without it, an
        // installation that is already active would get no State listener until the service next
        // raised ActiveInstallation.
        OnSoftwareInstallationServicePropertyChanged(softwareInstallationService,
            new PropertyChangedEventArgs(nameof(ISoftwareInstallationServiceContract.ActiveInstallation)));
        _Logger = new Logger<ActiveSoftwareInstallationViewModel>(loggerFactory);
        _Logger.LogTrace("ViewModel is created");
    }

#pragma warning restore CA1861 // Avoid constant arrays as arguments
    #endregion Constructors

    #region Methods

    private void OnSoftwareInstallationServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (string.Equals(e.PropertyName, nameof(ISoftwareInstallationServiceContract.ActiveInstallation),
                StringComparison.InvariantCulture))
        {
            if (_StatePropertyEventListener != null)
            {
                // Unregistering first stops events from the previous installation from still
                // raising notifications here after it is replaced.
                _StatePropertyEventListener.UnregisterAll();
                _StatePropertyEventListener = null;
            }

            if (_SoftwareInstallationService.ActiveInstallation != null)
            {
                _StatePropertyEventListener = _WeakEventListenerService.CreateWeakPropertyEventListeners();
                _StatePropertyEventListener.Register([_SoftwareInstallationService.ActiveInstallation],
                [
                    nameof(ISoftwareInstallation.State),
                    nameof(ISoftwareInstallation.StateProgress)
                ]);
                _StatePropertyEventListener.PropertyChanged += OnActiveInstallationPropertyChanged;
            }

            // An empty property name tells bindings that every property changed, because each
            // getter now reads from a different installation, or from none.
            OnPropertyChanged(string.Empty);
        }
    }

    private void OnActiveInstallationPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // A State change raises StateProgress as well, so bindings re-read the progress on
            // every state transition and not only on progress events.
            case nameof(ISoftwareInstallation.State):
                OnPropertyChanged(nameof(InstallationState));
                OnPropertyChanged(nameof(StateProgress));
                break;

            case nameof(ISoftwareInstallation.StateProgress):
                OnPropertyChanged(nameof(StateProgress));
                break;
        }
    }

    #endregion Methods

    #region Properties

    public double StateProgress
    {
        get
        {
            return _SoftwareInstallationService.ActiveInstallation?.StateProgress ?? 0;
        }
    }

    public string? FullVersion
    {
        get { return _SoftwareInstallationService.ActiveInstallation?.InstalledFullVersion; }
    }

    public string? DisplayMajorVersion
    {
        get { return _SoftwareInstallationService.ActiveInstallation?.InstalledDisplayMajorVersion; }
    }

    public object? Header
    {
        get
        {
            // Indexes the installed software by the culture currently set in settings. The result
            // is null when no installation is active.
            return _SoftwareInstallationService.ActiveInstallation?.InstalledSoftware[_SettingsService.Culture];
        }
    }

    public InstallationState InstallationState
    {
        // Falls back to Idle with no active installation, just as StateProgress falls back to 0
        // and SoftwareType to Application.
        get { return _SoftwareInstallationService.ActiveInstallation?.State ?? InstallationState.Idle; }
    }

    public SoftwareType SoftwareType
    {
        get { return _SoftwareInstallationService.ActiveInstallation?.SoftwareIndexType ?? SoftwareType.Application; }
    }

    #endregion Properties
}
