/*
 * Presents one software app to the UI, reading its name and description from lookups indexed by
 * the settings service's current culture. The constructor hooks a weak property listener to the
 * service's Culture property. When Culture changes, the handler raises change notifications for
 * DisplayName and Description, so bound views read both again in the new culture. Selection state
 * is held locally and raised through SetProperty.
 */
using System;
using System.ComponentModel;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

internal class ConfigurationAppViewModel : UIViewModel, IConfigurationAppUiContract
{
    #region ================  DATA  =========================================

    private readonly ISettingsServiceContract _SettingsService;
    private readonly IUIWeakPropertyEventListener _SettingsListener;
    private readonly Contracts.Services.ISoftwareApp _SoftwareApp;
    private bool _IsSelected;


    #endregion

    #region ================  CONSTRUCTORS  =================================

    public ConfigurationAppViewModel(Contracts.Services.ISoftwareApp softwareApp, ISettingsServiceContract settingsService, IUIWeakEventListenerService weakEventListenerService)
    {
        ArgumentNullException.ThrowIfNull(weakEventListenerService, nameof(weakEventListenerService));
        _SoftwareApp = softwareApp ?? throw new ArgumentNullException(nameof(softwareApp));
        _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));

        _SettingsListener = weakEventListenerService.CreateWeakPropertyEventListener();
        // The handler is attached before Register, so it is already in place once the listener
        // starts watching Culture.
        _SettingsListener.PropertyChanged += OnSettingsServiceCulturePropertyChanged;
        _SettingsListener.Register(_SettingsService, nameof(_SettingsService.Culture));
    }

    #endregion

    #region ================  METHODS  ======================================

    private void OnSettingsServiceCulturePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // The listener may report other property names, so only a Culture change triggers the
        // refresh.
        if (e.PropertyName == nameof(_SettingsService.Culture))
        {
            OnPropertyChanged("DisplayName");
            OnPropertyChanged("Description");
        }
    }

    #endregion

    #region ================  PROPERTIES  ===================================
    public string DisplayName 
    {
        // The culture index is applied on every read, which is why raising DisplayName after a
        // culture change yields the new text.
        get => _SoftwareApp.DisplayName[_SettingsService.Culture];
    }

    public bool IsSelected
    {
        get => _IsSelected;
        set => SetProperty(ref _IsSelected, value);
    }
    #endregion

    #region ================= IConfigurationAppUiContract ==================
    /// <summary>
    /// Version, Author and Id do not depend on culture, so the Culture handler does not raise
    /// notifications for them.
    /// </summary>
    public string Version => _SoftwareApp.Version.ToString();
    public string Author => _SoftwareApp.Author;
    public string Description => _SoftwareApp.Description[_SettingsService.Culture];
    public string Id => _SoftwareApp.Id;
    #endregion
}
