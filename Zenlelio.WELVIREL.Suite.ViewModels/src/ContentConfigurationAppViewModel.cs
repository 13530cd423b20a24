/*
 * Shows a software app's name, version, author and description, with the name and description
 * looked up in the culture that the settings service currently holds. A listener on the settings
 * service's Culture property re-raises change notifications for those two localized properties, so
 * bound views read them again after a language switch. Version and author are read straight from
 * the app and are never re-notified.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ExcludeFromCodeCoverage(Justification = "Contains currently no logic")]
internal class ContentConfigurationAppViewModel : UIViewModel, IContentConfigurationAppUiContract
{
    private readonly ISettingsServiceContract _SettingsService;
    private readonly IUIWeakPropertyEventListener _SettingsListener;
    private readonly ISoftwareApp _SoftwareApp;

    public ContentConfigurationAppViewModel(ISoftwareApp softwareApp,
                                            ISettingsServiceContract settingsService,
                                            IUIWeakEventListenerService weakEventListenerService)
    {
        ArgumentNullException.ThrowIfNull(weakEventListenerService);

        _SoftwareApp = softwareApp ?? throw new ArgumentNullException(nameof(softwareApp));
        _SettingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));

        // The handler is attached before Register, so any Culture notification delivered once
        // registration is in place reaches it.
        _SettingsListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SettingsListener.PropertyChanged += OnSettingsServiceCulturePropertyChanged;
        _SettingsListener.Register(_SettingsService, nameof(_SettingsService.Culture));
    }

    private void OnSettingsServiceCulturePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // The listener may report other names, so only Culture triggers the two localized
        // notifications.
        if (e.PropertyName == nameof(ISettingsServiceContract.Culture))
        {
            OnPropertyChanged(nameof(DisplayName));
            OnPropertyChanged(nameof(Description));
        }
    }

    /// <summary>
    /// The culture is read on every get and the value is not cached, so it follows the current
    /// setting once bindings are told to read it again.
    /// </summary>
    public string DisplayName => _SoftwareApp.DisplayName[_SettingsService.Culture];

    public string Version => _SoftwareApp.Version.ToString();

    public string Author => _SoftwareApp.Author;

    public string Description => _SoftwareApp.Description[_SettingsService.Culture];
}
