/*
 * Backs a modal dialog that creates a desktop shortcut to start a product through a shortcut
 * executor. LazyInitialize must run first: it validates the product data, extracts the default
 * icon from the product executable and proposes a shortcut name. It also attaches the uniqueness
 * rule that gates the OK button. The ShortcutName setter keeps the target file path and the error
 * message in step with the user's edits. The icon picker can replace the icon file and index. On
 * OK, OnCreateShortcut asks the COM interop service to write the shortcut, closes the dialog, logs
 * telemetry on success and always posts a notification.
 */
using Zenlelio.WELVIREL.UI.Windows;
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services
{
    using Zenlelio.WELVIREL.Suite.Common;
    using Zenlelio.WELVIREL.Suite.Common.Services;
    using Zenlelio.WELVIREL.Suite.UiContracts;
    using Zenlelio.WELVIREL.UI;
    using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
    using Zenlelio.WELVIREL.UI.Windows.Helpers;
    using Zenlelio.WELVIREL.Suite.Resources;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;
    using Zenlelio.WELVIREL.Suite.Contracts.Services;
    using Microsoft.Extensions.Logging;
    using System.IO;

    [ViewModelExport(typeof(ICreateShortcutDialogUiContract))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class CreateShortcutDialogViewModel : SuiteModalDialogViewModel<bool>, ICreateShortcutDialogUiContract,
        ILazyInitialization<(string ProductId, string ProductName, string ProductMajorVersion, string ProductDisplayMajorVersion, string ProductPathToExecutable)>
    {
        /// <summary>
        /// The shortcut file path is built as the desktop folder plus ShortcutName plus this
        /// extension.
        /// </summary>
        private const string _SHORTCUT_EXTENSION = ".lnk";
        private const string _COMMAND_LINE_OPTION_EXECUTE = "--execute";
        private const string _COMMAND_LINE_OPTION_TRAY = "--tray";
        /// <summary>
        /// The shortcut points at this executable, taken from the application base directory,
        /// rather than at the product executable itself.
        /// </summary>
        private const string _SHORTCUT_EXECUTOR = "ZQS_ShortcutExecutor.exe";

        #region Private fields

        private readonly ISuiteDialogServiceExContract _SuiteDialogService;
        private readonly IEnvironmentServiceContractExt _EnvironmentService;
        private readonly ISettingsServiceContract _SettingsService;
        private readonly ISystemDialogServiceContract _SystemDialogService;
        private readonly IComInteropServiceContract _ComInteropService;
        private readonly IDirectoryServiceContract _DirectoryService;
        private readonly IFileServiceContract _FileService;
        private readonly INotificationServiceContract _NotificationService;
        private readonly ILogger<CreateShortcutDialogViewModel> _Logger;
        private readonly TelemetryLogger<CreateShortcutDialogViewModel> _TelemetryLogger;

        private string _ShortcutName;
        private string _ShortcutFilePath;
        private string _ShortcutDirectoryPath;
        private string _ProductId;
        private string _ProductName;
        private string _ProductMajorVersion;
        private string _ProductDisplayMajorVersion;
        /// <summary>
        /// This holds the product executable path after LazyInitialize and is replaced whenever the
        /// icon picker returns an image. It is passed to the shortcut as its icon file.
        /// </summary>
        private string _IconFileLocation;
        private string _InvalidShortcutNameMessage;
        private ImageSource _IconSource;
        /// <summary>
        /// This stays at 0, the first icon in the file, until the picker returns another index.
        /// </summary>
        private int _IconIndex;
        private readonly IList<IUIToolBarItem> _ToolBarItems;

        #endregion

        #region Constructor

        [ImportingConstructor]
        [SuppressMessage("Major Code Smell", "S107:Methods should not have too many parameters", Justification = "The CreateShortcutDialogViewModel uses IoC container and these parameters are not handled by user.")]
        public CreateShortcutDialogViewModel(
            [Import] Common.Services.ISuiteDialogServiceExContract suiteDialogService,
            [Import] Common.Services.IEnvironmentServiceContractExt environmentService,
            [Import] Common.Services.IApplicationServiceContract applicationService,
            [Import] Common.Services.ISettingsServiceContract settingsService,
            [Import] Common.Services.ISystemDialogServiceContract systemDialogService,
            [Import] Contracts.Services.IComInteropServiceContract comInteropService,
            [Import] Contracts.Services.IDirectoryServiceContract directoryService,
            [Import] Common.Services.IFileServiceContract fileService,
            [Import] Common.Services.IRegistryServiceContract registryService, 
            [Import] Contracts.Services.INotificationServiceContract notificationService,
            [Import] ILoggerFactory loggerFactory,
            [Import] ITelemetryLoggerFactory telemetryLoggerFactory)
            : base(suiteDialogService)
        {
            _SuiteDialogService = suiteDialogService;
            _EnvironmentService = environmentService;
            _SettingsService = settingsService;
            _SystemDialogService = systemDialogService;
            _ComInteropService = comInteropService;
            _DirectoryService = directoryService;
            _FileService = fileService;
            _NotificationService = notificationService;
            _Logger = new Logger<CreateShortcutDialogViewModel>(loggerFactory);
            _TelemetryLogger = new TelemetryLogger<CreateShortcutDialogViewModel>(telemetryLoggerFactory);
            OpenChooseIconDialog = new DelegateCommand(OnOpenChooseIconDialog);
            OpenAboutShortcutDialog = new DelegateCommand(OnOpenShortcutInformationDialog);
            // The OK command is gated by CanCreateShortcut, so it is disabled while the validation
            // rules report any error.
            Buttons =
            [
                new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.STRINGS_OK, _SettingsService.CultureInfo), new RelayCommand<IDialogButtonViewModel>(OnCreateShortcut, CanCreateShortcut))
            ];
             // The toolbar holds one information button, which runs the same command as
             // OpenAboutShortcutDialog.
             _ToolBarItems = [
                new UIToolBarButtonItemViewModel {
                    Icon = EUIZuiIcons.IconsZenlelioInformation,
                    Command = OpenAboutShortcutDialog,
                    ToolTip = ResourcesLocalization.Localize(LocalizationKey.STRINGS_ABOUT, _SettingsService.CultureInfo)
                }
            ];

            _Logger.LogTrace("ViewModel is created");
        }
        #endregion

        #region Implementation of ILazyInitialization<(string, string, string, string, string)>

        public void LazyInitialize((string ProductId, string ProductName, string ProductMajorVersion, string ProductDisplayMajorVersion, string ProductPathToExecutable) parameters)
        {
            // Later calls return here and leave the existing name, icon and validation rule
            // unchanged, so the rule is never added twice.
            if (IsInitialized == true)
            {
                return;
            }

            // All five values are checked before any field is touched, so a bad argument leaves
            // the view model uninitialized.
            ArgumentException.ThrowIfNullOrWhiteSpace(parameters.ProductId);
            ArgumentException.ThrowIfNullOrWhiteSpace(parameters.ProductName);
            ArgumentException.ThrowIfNullOrWhiteSpace(parameters.ProductMajorVersion);
            ArgumentException.ThrowIfNullOrWhiteSpace(parameters.ProductDisplayMajorVersion);
            ArgumentException.ThrowIfNullOrWhiteSpace(parameters.ProductPathToExecutable);

            _ShortcutDirectoryPath = _EnvironmentService.GetFolderPath(Environment.SpecialFolder.Desktop);
            _IconFileLocation = parameters.ProductPathToExecutable;
            IconSource = _FileService.ExtractIconFromFile(_IconFileLocation);

            _ProductId = parameters.ProductId;
            _ProductName = parameters.ProductName;
            _ProductMajorVersion = parameters.ProductMajorVersion;
            _ProductDisplayMajorVersion = parameters.ProductDisplayMajorVersion;

            // Trim only strips outer whitespace, because both parts have already passed the
            // not-whitespace checks. For example, "Product" and "7" suggest "Product 7".
            var shortcutSuggestion = (_ProductName + " " + _ProductDisplayMajorVersion).Trim();
            // The file service receives "Product 7.lnk" for the desktop folder. ShortcutName then
            // shows the returned file name without its extension.
            _ShortcutFilePath = _FileService.DetermineUniqueFileName(_ShortcutDirectoryPath, shortcutSuggestion + _SHORTCUT_EXTENSION);
            ShortcutName = Path.GetFileNameWithoutExtension(_ShortcutFilePath);

            // The rule is added after the initial ShortcutName assignment, so the suggested name
            // is set without it. Later edits are checked against the desktop file names that
            // GetFileNamesInShortcutDirectory supplies.
            AddValidationRules(nameof(ShortcutName), new UniqueFileNameValidationRule(GetFileNamesInShortcutDirectory));

            IsInitialized = true;
        }

        #endregion

        #region ICreateShortcutDialogUiContract implementation

        public override string Caption
        {
            get { return ResourcesLocalization.Localize(LocalizationKey.STRINGS_CREATE_ZQS_SHORTCUT, _SettingsService.CultureInfo); }
        }

        public override IList<IUIDialogButton> Buttons { get; }

        public override IList<IUIToolBarItem> ToolBarItems => _ToolBarItems;

        public ImageSource IconSource
        {
            get { return _IconSource; }
            private set { SetProperty(ref _IconSource, value); }
        }

        public string ShortcutName
        {
            get { return _ShortcutName; }
            // When SetValidatedProperty returns false while errors are recorded, the stored file
            // path is kept and the first ShortcutName error's text is shown. Otherwise the path is
            // rebuilt from the new value and the message is cleared.
            set
            {
                // only set ShortcutName, when value is valid
                if (this.SetValidatedProperty(ref _ShortcutName, value) == false
                    && base.Errors.Count > 0)
                {
                    // when value is invalid, set invalid message
                    var firstError = base.Errors.First(error => error.First == nameof(ShortcutName));
                    InvalidShortcutNameMessage = firstError.Second.Text;
                    
                    return;
                }

                // when value is valid, set filepath and reset invalid message
                _ShortcutFilePath = Path.Combine(_ShortcutDirectoryPath, value + _SHORTCUT_EXTENSION);
                InvalidShortcutNameMessage = null;
            }
        }

        public string InvalidShortcutNameMessage
        {
            get { return _InvalidShortcutNameMessage; }
            private set { SetProperty(ref _InvalidShortcutNameMessage, value); }
        }

        public ICommand OpenChooseIconDialog { get; }

        public ICommand OpenAboutShortcutDialog { get; }

        private void OnOpenChooseIconDialog()
        {
            // The dialog is dimmed while the system icon picker is open. The finally block undims
            // it even if the picker throws.
            IsDimmed = true;

            _Logger.LogTrace("Open choose icon dialog");

            try
            {
                (BitmapSource image, string iconFileLocation, int iconIndex) = _SystemDialogService.OpenIconPickerDialog(_IconFileLocation, _IconIndex);
                
                // A null image means the picker was cancelled, so the previous icon file, index
                // and preview stay in place.
                if (image is not null) // when dialog is not canceled
                {
                    IconSource = image;
                    _IconFileLocation = iconFileLocation;
                    _IconIndex = iconIndex;
                }
            }
            catch (Exception ex)
            {
                // Picker failures are logged and swallowed, so the dialog stays open with its
                // current icon.
                _Logger.LogError(ex, "Could not execute choose icon dialog");
            }
            finally
            {
                IsDimmed = false;
            }
        }

        private void OnOpenShortcutInformationDialog()
        {
            _Logger.LogTrace("Open shortcut information dialog");

            // The information dialog is shown modally on top of this one, and this call returns
            // when it closes.
            _SuiteDialogService.CreateAboutShortcutDialog().ShowModal();
        }

        private bool CanCreateShortcut(IDialogButtonViewModel viewModel)
        {
            // HasErrors is reached through an explicit cast to INotifyDataErrorInfo, which the
            // base class evidently provides. Any validation error, including a duplicate name,
            // disables OK.
            return ((System.ComponentModel.INotifyDataErrorInfo)this).HasErrors == false;
        }

        private void OnCreateShortcut(IDialogButtonViewModel viewModel)
        {
            var executable = Path.Combine(_EnvironmentService.AppBaseDirectory, _SHORTCUT_EXECUTOR);
            // The location is built from _ShortcutName, not from _ShortcutFilePath. The two agree
            // only after a valid name has been set.
            var shortcutLocation = Path.Combine(_ShortcutDirectoryPath, _ShortcutName) + _SHORTCUT_EXTENSION;
            // For ProductId "abc" and major version "5", the arguments become: --execute "abc,5"
            // --tray.
            var target = $@"{_COMMAND_LINE_OPTION_EXECUTE} ""{_ProductId},{_ProductMajorVersion}"" {_COMMAND_LINE_OPTION_TRAY}";

            // The COM interop service reports the outcome as a bool. Both the telemetry entry and
            // the notification type depend on that result.
            var success = _ComInteropService.CreateShortcut(shortcutLocation, executable, target, _IconFileLocation, _IconIndex);

            // The dialog closes whether or not the shortcut was created. The result is reported
            // afterwards only through the notification.
            Close();

            if (success)
            {
                // Telemetry is written only on success. It records _ShortcutFilePath as the
                // location, alongside the display version and the icon choice.
                _TelemetryLogger.LogInformation(TelemetryEventIds.ProductShortcutCreated, "Created shortcut with the name '{shortcutName}' for product '{product} {productVersion}' at location '{shortcutLocation}'. The icon used for the shortcut is picked from '{iconFileLocation}' with index {iconIndex}", _ShortcutName, _ProductName, _ProductDisplayMajorVersion, _ShortcutFilePath, _IconFileLocation, _IconIndex);
            }

            CreateNotification(success);
        }

        private void CreateNotification(bool success)
        {
            var messageKey = success ? LocalizationKey.STRINGS_SHORTCUT_CREATED : LocalizationKey.STRINGS_SHORTCUT_NOT_CREATED;
            var messageArgument = success ? LocalizationKey.STRINGS_SHORTCUT_CREATED_MESSAGE : LocalizationKey.STRINGS_SHORTCUT_NOT_CREATED_MESSAGE;
            var message = new ResourcesSerializableLocalizationData(messageKey);
            var messageArg = new ResourcesSerializableLocalizationData(messageArgument);

            // Only a successful notification carries an action, which opens Explorer on the new
            // shortcut file. A failed one carries no actions.
            IReadOnlyList<NotificationAction> actions = success
                ? [new NotificationActions.StartExplorerAction { Target = _ShortcutFilePath }]
                : null;

            // The toast stays until the user removes it, because automatic removal is turned off.
            _NotificationService.AddNotification(new ExtendedNotificationData(
                success ? NotificationType.Success : NotificationType.Error,
                message,
                messageArg,
                actions: actions),
            removeNotificationToastItemAutomatically: false);
        }

        /// <summary>
        /// The file service is given only the desktop folder path, and the uniqueness rule receives
        /// the names without extensions. As a result, "Tool.lnk" and "Tool.txt" both count as
        /// "Tool".
        /// </summary>
        private IEnumerable<string> GetFileNamesInShortcutDirectory()
        {
            var directoryFiles = _DirectoryService.GetFiles(_ShortcutDirectoryPath);
            return directoryFiles.Select(Path.GetFileNameWithoutExtension);
        }

        #endregion
    }
}
