/*
 * Provides one row in the list of project file associations. The list creates a row with a
 * NonShared part and gives it its association through LazyInitialize. Property changes on the
 * association reach the row through a weak listener. OnAssociationPropertyChanged turns those
 * changes into an error message, property notifications and command state updates on the main
 * thread. That error message and a short start-up block decide whether the file can be opened. A
 * menu with edit and delete entries acts on the association and posts error notifications when an
 * action fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Timers;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;
using SuiteUiContracts = Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(IProjectFileAssociationItemUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class ProjectFileAssociationItemViewModel : HeaderedViewModel,
                                                         ILazyInitialization<Tuple<IProjectFileAssociation>>,
                                                         IProjectFileAssociationItemUiContract
    {
        private IProjectFileAssociation _Association;
        private LocalizableMenuItemViewModel _EditMenuItem;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly IMainThreadServiceContract _MainThreadService;
        private readonly ISoftwareDataServiceContract _SoftwareDataService;
        private readonly INotificationServiceContract _NotificationService;
        /// <summary>
        /// True from an Open request until the blocking timer elapses; while true, the open command
        /// is disabled.
        /// </summary>
        private bool _IsOpenFileStarting;
        private readonly ICommand _DeleteCommand;
        private readonly DelegateCommand _EditCommand;
        private readonly DelegateCommand _OpenFileCommand;
        private readonly ILogger<ProjectFileAssociationItemViewModel> _Logger;
        private readonly IUIWeakPropertyEventListener _AssociationListener;

        /// <summary>
        /// Time the open command stays disabled after a successful open: 10 seconds, i.e. 10000
        /// milliseconds as the timer expects.
        /// </summary>
        internal static readonly double ApplicationStartupBlockingTime = TimeSpan.FromSeconds(10.0).TotalMilliseconds;

        /// <summary>
        /// Starts as true so CanEdit works before the first availability update; afterwards it
        /// mirrors the association's IsProjectFileAvailable.
        /// </summary>
        private bool _IsProjectFileAvailable = true;

        [ImportingConstructor]
        public ProjectFileAssociationItemViewModel([Import] ISettingsServiceContract settingsService,
                                                   [Import] IMainThreadServiceContract mainThreadService,
                                                   [Import] ISoftwareDataServiceContract softwareDataService,
                                                   [Import] IUIWeakEventListenerService weakEventListenerService,
                                                   [Import] INotificationServiceContract notificationService,
                                                   [Import] Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
            : base(header: null, icon: null, toolTip: null)
        {
            _SettingsService = settingsService;
            _MainThreadService = mainThreadService;
            _SoftwareDataService = softwareDataService;
            _NotificationService = notificationService;

            _Logger = loggerFactory.CreateLogger<ProjectFileAssociationItemViewModel>();

            _OpenFileCommand = new DelegateCommand(OnOpenFile, CanOpenFile);
            _DeleteCommand = new DelegateCommand(OnDelete);
            _EditCommand = new DelegateCommand(OnEdit, CanEdit);

            _AssociationListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _AssociationListener.PropertyChanged += OnAssociationPropertyChanged;

            _Logger.LogTrace("ViewModel is created");
        }

        /// <summary>
        /// Runs once; repeated calls return at once. _Association must be set before Register and
        /// InitMenu, because GetEditToolTip reaches the association through CanEdit.
        /// </summary>
        public void LazyInitialize(Tuple<IProjectFileAssociation> parameters)
        {
            if (IsInitialized)
            {
                return;
            }

            _Association = parameters.Item1;

            _AssociationListener.Register(_Association, string.Empty);

            InitMenu();

            // Here a pseudo event is raised to process the requirements of the availability of the product or project file.
            OnAssociationPropertyChanged(null, new PropertyChangedEventArgs("IsProductAvailable"));

            IsInitialized = true;

            _Logger.LogTrace("ViewModel is lazy initialized");
        }

        public string FileName => Path.GetFileName(_Association.ProjectFile);

        public string FilePath => _Association.ProjectFile;

        public string ProductOrConfiguration => GetProductOrConfigurationName();

        public string DisplayMajorVersion => _Association.GetDisplayMajorVersion();

        public ILocalizationData ErrorMessage { get; private set; }

        public ICommand OpenFileCommand => _OpenFileCommand;

        /// <summary>
        /// When SetProperty reports a change, the open command's CanExecute is re-raised on the
        /// main thread, because the timer resets this value from a thread pool thread.
        /// </summary>
        public bool IsOpenFileStarting
        {
            get => _IsOpenFileStarting;
            private set
            {
                if (SetProperty(ref _IsOpenFileStarting, value))
                {
                    _MainThreadService.Invoke(delegate
                    {
                        _OpenFileCommand.RaiseCanExecuteChanged();
                    });
                }
            }
        }

        public IEnumerable<IUIMenuItem> MenuItems { get; private set; }

        public string ProjectOrConfigurationId => _Association.Id;

        /// <summary>
        /// Dispatches on the property name; names not listed here are ignored.
        /// </summary>
        private void OnAssociationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsProductAvailable" || e.PropertyName == "IsProjectFileAvailable")
            {
                // Missing file takes precedence over missing product. For example, file present
                // and product absent gives ProductMissing; both absent gives FileMissing; both
                // present clears the message and so re-enables opening through CanOpenFile.
                _IsProjectFileAvailable = _Association.IsProjectFileAvailable;

                if (!_IsProjectFileAvailable)
                {
                    ErrorMessage = new ResourcesLocalizationData(LocalizationKey.ProjectFilesMenu_FileMissing);
                }
                else if (!_Association.IsProductAvailable)
                {
                    ErrorMessage = new ResourcesLocalizationData(LocalizationKey.ProjectFilesMenu_ProductMissing);
                }
                else
                {
                    ErrorMessage = null;
                }

                OnPropertyChanged(nameof(ErrorMessage));

                // Command and menu updates are marshalled to the main thread, since the
                // association may raise its events on another thread.
                _MainThreadService.Invoke(delegate
                                          {
                                              _OpenFileCommand.RaiseCanExecuteChanged();
                                              if (_EditMenuItem != null)
                                              {
                                                  _EditMenuItem.LocalizableToolTip = GetEditToolTip();
                                              }

                                              _EditCommand.RaiseCanExecuteChanged();
                                          });
            }
            else if (e.PropertyName == "MajorVersion")
            {
                OnPropertyChanged(nameof(DisplayMajorVersion));
                OnPropertyChanged(nameof(ProductOrConfiguration));
            }
            else if (e.PropertyName == "SoftwareName")
            {
                OnPropertyChanged(nameof(ProductOrConfiguration));
                OnPropertyChanged(nameof(DisplayMajorVersion));
            }
            else if (e.PropertyName == "Id" || e.PropertyName == "DisplayName")
            {
                OnPropertyChanged(nameof(ProductOrConfiguration));
                OnPropertyChanged(nameof(ProjectOrConfigurationId));
            }
            else if (e.PropertyName == "CanEdit")
            {
                // Only edit state depends on CanEdit, so the open command is left alone here.
                _MainThreadService.Invoke(delegate
                                          {
                                              if (_EditMenuItem != null)
                                              {
                                                  _EditMenuItem.LocalizableToolTip = GetEditToolTip();
                                              }

                                              _EditCommand.RaiseCanExecuteChanged();
                                          });
            }
        }

        /// <summary>
        /// Builds a single top-level menu item carrying only the properties icon; edit and delete
        /// are its children, edit first. _EditMenuItem is kept so its tooltip can be refreshed when
        /// availability or CanEdit changes.
        /// </summary>
        private void InitMenu()
        {
            UIMenuItemViewModel editSubMenu = new UIMenuItemViewModel { Icon = SuiteIcons.Properties };
            LocalizableMenuItemViewModel deleteMenuItemVM = new LocalizableMenuItemViewModel(_SettingsService)
                                                            {
                                                                LocalizableHeader = new ResourcesLocalizationData(LocalizationKey.ProjectFile_DeleteAssignment),
                                                                Command = _DeleteCommand,
                                                                Icon = EUIZuiIcons.Trash
                                                            };
            _EditMenuItem = new LocalizableMenuItemViewModel(_SettingsService)
                            {
                                LocalizableHeader = new ResourcesLocalizationData(LocalizationKey.ProjectFile_EditAssignment),
                                LocalizableToolTip = GetEditToolTip(),
                                Command = _EditCommand,
                                Icon = EUIZuiIcons.EditFile
                            };

            MenuItems = new IUIMenuItem[] { editSubMenu };
            editSubMenu.ItemsSource = new IUIMenuGenericItem[] { _EditMenuItem, deleteMenuItemVM };
        }

        private bool CanOpenFile()
        {
            // Opening needs no pending start-up block and no error, so a missing file or product
            // disables it.
            return !_IsOpenFileStarting && ErrorMessage == null;
        }

        /// <summary>
        /// The flag is set before Open so a second click cannot start another open. If Open returns
        /// false, the flag is cleared at once; otherwise a one-shot timer clears it after
        /// ApplicationStartupBlockingTime and disposes itself.
        /// </summary>
        private void OnOpenFile()
        {
            IsOpenFileStarting = true;
            if (!_Association.Open())
            {
                IsOpenFileStarting = false;
                return;
            }

            System.Timers.Timer isStartingTimer = new System.Timers.Timer(ApplicationStartupBlockingTime) { AutoReset = false };
            isStartingTimer.Elapsed += delegate
                                       {
                                           isStartingTimer.Dispose();
                                           IsOpenFileStarting = false;
                                       };
            isStartingTimer.Start();
        }

        /// <summary>
        /// Refreshes software data with a forced refresh before editing. A false result from Edit
        /// is logged as a user cancel with no notification. Any exception is caught here, as the
        /// method is async void, and shown to the user as an error notification.
        /// </summary>
        private async void OnEdit()
        {
            try
            {
                await _SoftwareDataService.RefreshAsync(forceRefresh: true);
                if (!_Association.Edit())
                {
                    _Logger.LogDebug("User canceled editing project file association for project file: {projectFile}", _Association.ProjectFile);
                    return;
                }

                _Logger.LogInformation("Project file association is edited for project file: {projectFile}", _Association.ProjectFile);
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "An error occurred while editing project file association for project file: {projectFile}", _Association.ProjectFile);
                _NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
                                                                                  new ResourcesSerializableLocalizationData(LocalizationKey.ProjectFilesMenu_EditFile_Title),
                                                                                  new ResourcesSerializableLocalizationData(LocalizationKey.ProjectFilesMenu_EditFile_Message, new StringSerializableLocalizationData(_Association.ProjectFile))));
            }
        }

        /// <summary>
        /// A true result from DeleteAsync returns early. A false result or an exception both fall
        /// through to the same error notification.
        /// </summary>
        private async void OnDelete()
        {
            try
            {
                if (await _Association.DeleteAsync())
                {
                    _Logger.LogInformation("Project file association is deleted for project file: {projectFile}", _Association.ProjectFile);
                    return;
                }

                _Logger.LogWarning("Failed to delete project file association for project file: {projectFile}", _Association.ProjectFile);
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "An error occurred while deleting project file association for project file: {projectFile}", _Association.ProjectFile);
            }

            _NotificationService.AddNotification(new ExtendedNotificationData(NotificationType.Error,
                                                                              new ResourcesSerializableLocalizationData(LocalizationKey.ProjectFilesMenu_DeleteFileAssignment_Title),
                                                                              new ResourcesSerializableLocalizationData(LocalizationKey.ProjectFilesMenu_DeleteFileAssignment_Message, new StringSerializableLocalizationData(_Association.ProjectFile))));
        }

        private bool CanEdit()
        {
            // Editing needs both an available project file and the association's own CanEdit.
            return _IsProjectFileAvailable && _Association.CanEdit;
        }

        /// <summary>
        /// Null when editing is possible, so the tooltip shows only to explain why editing is
        /// blocked.
        /// </summary>
        private ResourcesLocalizationData GetEditToolTip()
        {
            if (CanEdit())
            {
                return null;
            }

            return new ResourcesLocalizationData(LocalizationKey.ProjectFile_EditAssignment_NotPossible);
        }

        /// <summary>
        /// Falls back in order: localized one-line product name for the current culture, then the
        /// configuration's display name, then the association's own DisplayName.
        /// </summary>
        private string GetProductOrConfigurationName()
        {
            (bool isProduct, ISolution product, ISolutionConfiguration projectFile) = _Association.GetProductOrConfiguration();

            if (product != null)
            {
                return product.OneLineDisplayName[_SettingsService.Culture];
            }

            if (projectFile != null)
            {
                return projectFile.DisplayName;
            }

            return _Association.DisplayName;
        }
    }
}
