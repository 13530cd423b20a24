/*
 * Provides the view model for one installed configuration, exported through MEF as
 * IInstalledConfigurationItemUiContract. The constructor only creates commands and listeners.
 * LazyInitializeInt binds the configuration, points the listeners at the license and software-data
 * services' IsRefreshing properties, and builds the start button. When either service's refresh
 * state changes, UpdateConfigurationMenu goes through the main thread service to re-evaluate
 * command availability and the menu description. Menu builds new items on every read, so favourite
 * changes raise a Menu change to swap the toggle header.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.UiContracts.Services;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

using Zenlelio.WELVIREL.UI.Windows;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// NonShared gives every import its own instance, so each item keeps its own configuration,
/// listeners and commands.
/// </summary>
[ViewModelExport(typeof(IInstalledConfigurationItemUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal sealed class ConfigurationItemViewModel : ConfigurationItemViewModelBase, IInstalledConfigurationItemUiContract
{
    // Fields
    private readonly ISettingsServiceContract _SettingsService;
    private readonly ILicenseServiceContract _LicenseService;
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly IFileServiceContract _FileService;
    private readonly ILogger<ConfigurationItemViewModel> _Logger;

    /// <summary>
    /// These listeners are created in the constructor but receive events only after
    /// LazyInitializeInt registers them with a service.
    /// </summary>
    private readonly IUIWeakPropertyEventListener _LicenseRefreshingEventListener;
    private readonly IUIWeakPropertyEventListener _SoftwareDataServiceEventListener;
    private readonly DelegateCommand _ToggleFavoriteCommand;
    private readonly DelegateCommand _CreateShortcutCommand;

    /// <summary>
    /// Most services are also passed to the base. This class keeps its own references for the
    /// refresh checks, file checks, start button and menu items.
    /// </summary>
    [ImportingConstructor]
    public ConfigurationItemViewModel([Import] ISettingsServiceContract settingsService, [Import] ILoggerFactory loggerFactory, [Import] ISuiteDialogServiceContract suiteDialogService,
        [Import] ILicenseServiceContract licenseService, [Import] ISoftwareDataServiceContract softwareDataService, [Import] IMainThreadServiceContract mainThreadService,
        [Import] IUIWeakEventListenerService weakEventListenerService, [Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] IContentSelectionService contentSelectionService, [Import] IFileServiceContract fileService)
        : base(loggerFactory, softwareDataService, suiteDialogService, licenseService, mainThreadService, weakEventListenerService, settingsService)
    {
        this._SettingsService = settingsService;
        this._LicenseService = licenseService;
        this._SoftwareDataService = softwareDataService;
        this._MainThreadService = mainThreadService;
        this._SimpleComponentModelService = simpleComponentModelService;
        this._FileService = fileService;

        this._LicenseRefreshingEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        this._LicenseRefreshingEventListener.PropertyChanged += OnLicenseServiceIsRefreshingPropertyChanged;

        this._SoftwareDataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        this._SoftwareDataServiceEventListener.PropertyChanged += OnSoftwareDataServiceIsRefreshingPropertyChanged;
        // The lambda reads Configuration only when the command runs, so a new content view model
        // is built from the current configuration on each execution.
        this.OpenSolutionCommand = new DelegateCommand(() => contentSelectionService.SelectedContent = this.CreateSolutionItem());
        this._ToggleFavoriteCommand = new DelegateCommand(OnToggleFavorite, CanToggleFavorite);
        this._CreateShortcutCommand = new DelegateCommand(OnCreateShortcut, CanCreateShortcut);

        // The logger is built from the injected factory rather than imported directly.
        this._Logger = new Logger<ConfigurationItemViewModel>(loggerFactory);
        this._Logger.LogTrace("ViewModel is created");
    }


    protected override void LazyInitializeInt(ISolutionConfiguration configuration, bool isFavoriteStep)
    {
        // The base call runs before the registrations and the start button, and the start button
        // reads this.Configuration.
        base.LazyInitializeInt(configuration, isFavoriteStep);
        // Each listener is registered with one service and the name of its IsRefreshing property.
        this._LicenseRefreshingEventListener.Register(this._LicenseService, nameof(ILicenseServiceContract.IsRefreshing));
        this._SoftwareDataServiceEventListener.Register(this._SoftwareDataService, nameof(ISoftwareDataServiceContract.IsRefreshing));

        // The start button gets the same lazy parameters, the configuration and false, as the
        // content item that CreateSolutionItem builds.
        this.StartButton = this._SimpleComponentModelService.GetContractedViewModelLazyInitialize<IStartConfigurationButtonUiContract>()
            .AddLazyParameter(this.Configuration)
            .AddLazyParameter(false)
            .LazyInitialize();
    }

    private IContentConfigurationItemUiContract CreateSolutionItem()
    {
        return this._SimpleComponentModelService.GetContractedViewModelLazyInitialize<IContentConfigurationItemUiContract>()
            .AddLazyParameter(this.Configuration)
            .AddLazyParameter(false)
            .LazyInitialize();
    }

    private bool CanToggleFavorite()
    {
        // The command stays disabled while software data is refreshing. UpdateConfigurationMenu
        // re-queries it when the refresh state changes.
        return !this.IsRefreshingData;
    }

    private void OnToggleFavorite()
    {
        this.IsFavorite = !this.IsFavorite;
    }

    private bool CanCreateShortcut()
    {
        // The && short-circuits, so the executable path is not checked on disk during a refresh. A
        // missing executable disables the command until CanExecute is queried again.
        return !this.IsRefreshingData && this._FileService.Exists(this.Configuration.GetSolution().PathToExecutable);
    }

    private void OnCreateShortcut()
    {
        // Both the raw and the display major version are passed to the dialog, which is shown
        // modally from the current configuration's solution.
        this._SuiteDialogService.CreateShortcutDialog(this.Configuration.Id, this.ConfigurationName, this.Configuration.Software.MajorVersion, this.Configuration.Software.DisplayMajorVersion, this.Configuration.GetSolution().PathToExecutable).ShowModal();
    }

    private void OnLicenseServiceIsRefreshingPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only the menu is refreshed here, because IsRefreshingData reads the software data
        // service and not the license service.
        this._MainThreadService.CheckAccessAndInvoke(UpdateConfigurationMenu, MainThreadPriority.Loaded);
    }
    private void OnSoftwareDataServiceIsRefreshingPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // IsRefreshingData has no backing field and mirrors the service, so its change must be
        // raised by hand before the menu update.
        this.OnPropertyChanged(nameof(this.IsRefreshingData));
        // The update is handed to the main thread service at Loaded priority rather than run
        // directly from this handler.
        this._MainThreadService.CheckAccessAndInvoke(UpdateConfigurationMenu, MainThreadPriority.Loaded);
    }

    /// <summary>
    /// Raises CanExecuteChanged for the favourite command and for the shortcut command, whose
    /// CanExecute also depends on IsRefreshingData.
    /// </summary>
    private void UpdateConfigurationMenu()
    {
        this._ToggleFavoriteCommand.RaiseCanExecuteChanged();
        this._CreateShortcutCommand.RaiseCanExecuteChanged();
        // MenuDescription is computed on each read, so raising its change makes bindings call
        // GetMenuDescription again.
        this.OnPropertyChanged(nameof(this.MenuDescription));
    }

    private ILocalizationData? GetMenuDescription()
    {
        // The combined case must be tested first, or the single-service branches would hide it.
        // For example, license refreshing with data idle returns MsgLicensesAreBeingUpdated, and
        // neither refreshing returns null.
        if (this._LicenseService.IsRefreshing && this.IsRefreshingData)
        {
            return new ResourcesLocalizationData(LocalizationKey.MsgLicensesAndSolutionsAreBeingUpdated);
        }
        if (this._LicenseService.IsRefreshing)
        {
            return new ResourcesLocalizationData(LocalizationKey.MsgLicensesAreBeingUpdated);
        }
        if (this.IsRefreshingData)
        {
            return new ResourcesLocalizationData(LocalizationKey.MsgSolutionsAreBeingUpdated);
        }

        return null;
    }

    public bool IsFavorite
    {
        get => this.Configuration.IsFavorite;
        set
        {
            // Setting the current value does nothing, which avoids a redundant ChangeFavorite call
            // and extra notifications.
            if (this.Configuration.IsFavorite != value)
            {
                this.Configuration.ChangeFavorite(value);
                this.OnPropertyChanged(nameof(this.IsFavorite));
                // Menu is raised because its favourite item's header switches between the add text
                // and the remove text based on IsFavorite.
                this.OnPropertyChanged(nameof(this.Menu));
            }
        }
    }
    public ILocalizationData? MenuDescription
    {
        get => this.GetMenuDescription();
    }
    public ICommand OpenSolutionCommand { get; }

    public bool IsRefreshingData
    {
        // The value is read live from the service on every get.
        get => this._SoftwareDataService.IsRefreshing;
    }

    public IEnumerable<IUIMenuGenericItem> Menu
    {
        // Each read returns a new one-item list holding a fresh menu tree. The edit, duplicate and
        // delete commands are not defined here.
        get => [
            new UIMenuItemViewModel
            {
                // The single top-level item shows only an icon, and all the actions sit in its
                // ItemsSource.
                Icon = SuiteIcons.MoreVertical,
                ItemsSource =
                [
                    new LocalizableMenuItemViewModel(this._SettingsService)
                    {
                        LocalizableHeader = new ResourcesLocalizationData(LocalizationKey.CmdEditConfiguration),
                        Command = this.EditCommand
                    },
                    new LocalizableMenuItemViewModel(this._SettingsService)
                    {
                        LocalizableHeader = new ResourcesLocalizationData(LocalizationKey.CmdDuplicateConfiguration),
                        Command = this.DuplicateCommand
                    },
                    new LocalizableMenuItemViewModel(this._SettingsService)
                    {
                        LocalizableHeader = new ResourcesLocalizationData(LocalizationKey.CmdDeleteConfiguration),
                        Command = this.DeleteCommand
                    },
                    new UIMenuSeparatorViewModel(),
                    new LocalizableMenuItemViewModel(this._SettingsService)
                    {
                        LocalizableHeader = new ResourcesLocalizationData(this.IsFavorite ? LocalizationKey.CmdRemoveFromFavorites : LocalizationKey.CmdAddToFavorites),
                        Command = this._ToggleFavoriteCommand
                    },
                    new LocalizableMenuItemViewModel(this._SettingsService)
                    {
                        LocalizableHeader = new ResourcesLocalizationData(LocalizationKey.BtnCreateShortcut),
                        Command = this._CreateShortcutCommand
                    }
                ]
            }
        ];
    }
}
