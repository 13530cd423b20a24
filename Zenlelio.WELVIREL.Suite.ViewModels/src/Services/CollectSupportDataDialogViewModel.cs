/*
 * Backs a modal dialog that collects where to write a support-data zip, its base name, a
 * description and extra files, and reports true only when the user saves. Save can run only after
 * the terms are accepted and the folder and name rules pass, so each setter involved asks the save
 * command to re-check. Before any child dialog or message box opens, IsEnabled goes false and
 * comes back true afterwards, which disables Cancel and is the value OnClosing reports. On save,
 * FilePath is built from the folder and name with a .zip extension, and the user is asked before
 * an existing file is overwritten. Extra files arrive from a picker or by drag-and-drop and go
 * through one shared duplicate check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Environment = System.Environment;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

[ViewModelExport(typeof(ICollectSupportDataDialogUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal sealed class CollectSupportDataDialogViewModel
    : SuiteModalDialogViewModel<bool>, ICollectSupportDataDialogUiContract
{
    /// <summary>
    /// Prefix only; the constructor appends a timestamp to form the default name.
    /// </summary>
    internal const string DEFAULT_FILE_NAME = "zenlelio_quality_suite_report_";
    /// <summary>
    /// Relative to the executable's folder, which ShowTermsAndConditions combines it with.
    /// </summary>
    private const string _TERMS_CONDITIONS_RESOURCE = @"Resources\TermsAndConditionsOfCollectingSupportData.html";

    private readonly ISuiteDialogServiceContract _SuiteDialogService;
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;
    private readonly IApplicationServiceContract _ApplicationService;
    private readonly IFileServiceContract _FileService;

    private readonly DelegateCommand<IDialogButtonViewModel> _SaveCommand;

    private readonly DelegateCommand<IDialogButtonViewModel> _CancelCommand;

    private readonly ThreadSafeObservableCollection<string> _AdditionalFiles = new();
    private readonly ILogger<CollectSupportDataDialogViewModel> _Logger;
    private bool _AreTermsAndConditionsAccepted;
    private string _CustomPath;
    private string _FileName;
    /// <summary>
    /// Starts true so Cancel and closing are available until a child dialog is shown.
    /// </summary>
    private bool _IsEnabled = true;

    [ImportingConstructor]
    public CollectSupportDataDialogViewModel(
        [Import] ISuiteDialogServiceExContract suiteDialogService,
        [Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
        [Import] IApplicationServiceContract applicationService,
        [Import] IFileServiceContract fileService,
        [Import] IDirectoryServiceContract directoryService,
        [Import] ILoggerFactory loggerFactory)
        : base(suiteDialogService)
    {
        _SuiteDialogService = suiteDialogService;
        _DefaultApplicationLauncher = defaultApplicationLauncher;
        _ApplicationService = applicationService;
        _FileService = fileService;

        // Save's can-execute is evaluated only when asked, so the FolderPath, FileName and
        // AreTermsAndConditionsAccepted setters call RaiseCanExecuteChanged to refresh it.
        _SaveCommand = new DelegateCommand<IDialogButtonViewModel>(_ => OnSave(), _ => AreTermsAndConditionsAccepted && !Errors.Any());
        // Cancel is blocked while IsEnabled is false, that is, while a child dialog is open.
        _CancelCommand = new DelegateCommand<IDialogButtonViewModel>(_ => OnCancel(), _ => IsEnabled);

        Buttons = new IUIDialogButton[]
        {
            new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.Save), _SaveCommand, false, true),
            new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.Cancel), _CancelCommand, true, false)
        };

        // The folder rule is given the directory service, and an empty or missing value also
        // counts as an error.
        AddValidationRules(nameof(FolderPath), new ValidationViewModel.IValidationRule[]
        {
            new ValidationViewModel.FolderPathValidationRule(directoryService),
            new ValidationViewModel.StringNotEmptyRule()
        });
        AddValidationRules(nameof(FileName), new ValidationViewModel.IValidationRule[]
        {
            new ValidationViewModel.FileNameValidationRule(),
            new ValidationViewModel.StringNotEmptyRule()
        });

        SelectPathCommand = new DelegateCommand(OnSelectPath);
        AddAdditionalFilesCommand = new DelegateCommand(OnAddAdditionalFilesDialog);
        RemoveAdditionalFileCommand = new DelegateCommand<string>(RemoveAdditionalFile);
        OpenTermsAndConditionsCommand = new DelegateCommand(ShowTermsAndConditions);

        // Desktop is the default folder, written to the field directly, so no validation runs for
        // it here, unlike FileName below, which goes through its setter.
        _CustomPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        // A timestamp keeps default names distinct between runs. For example, 14:05:09 on
        // 2024-03-01 gives "zenlelio_quality_suite_report_2024-03-01_14-05-09".
        FileName = $"{DEFAULT_FILE_NAME}{DateTime.Now:yyyy-MM-dd_HH-mm-ss}";
        // Starts empty rather than null.
        Description = string.Empty;

        // The logger is assigned only at the end, so nothing called earlier in the constructor,
        // such as the FileName setter, can log.
        _Logger = new Logger<CollectSupportDataDialogViewModel>(loggerFactory);
        _Logger.LogTrace("ViewModel is created");
    }

    public override string Caption => ResourcesLocalization.Localize(LocalizationKey.CollectSupportData);
    public override IList<IUIDialogButton> Buttons { get; }

    public ICommand SelectPathCommand { get; }
    public ICommand AddAdditionalFilesCommand { get; }
    public ICommand<string> RemoveAdditionalFileCommand { get; }
    public ICommand OpenTermsAndConditionsCommand { get; }

    public string FolderPath
    {
        get => _CustomPath;
        set
        {
            // Validation runs first so that Errors is current when the save command re-checks; the
            // re-check happens even if the value did not change.
            SetValidatedProperty(ref _CustomPath, value);
            _SaveCommand.RaiseCanExecuteChanged();
        }
    }

    public bool AreTermsAndConditionsAccepted
    {
        get => _AreTermsAndConditionsAccepted;
        set
        {
            // The save command is refreshed only on a real change.
            if (SetProperty(ref _AreTermsAndConditionsAccepted, value))
            {
                _SaveCommand.RaiseCanExecuteChanged();
            }
        }
    }

    public string FileName
    {
        get => _FileName;
        set
        {
            SetValidatedProperty(ref _FileName, value);
            _SaveCommand.RaiseCanExecuteChanged();
        }
    }

    public string Description { get; set; }

    /// <summary>
    /// Set only by OnSave, so it stays null until the user saves.
    /// </summary>
    public string FilePath { get; set; }

    public IReadOnlyObservableCollection<string> AdditionalFiles => _AdditionalFiles;

    public bool IsEnabled
    {
        get => _IsEnabled;
        // Toggled around every child dialog; each change refreshes Cancel's can-execute.
        private set
        {
            if (SetProperty(ref _IsEnabled, value))
            {
                _CancelCommand.RaiseCanExecuteChanged();
            }
        }
    }

    /// <summary>
    /// Dropped files get the same path and file-name duplicate checks as files picked in the
    /// dialog.
    /// </summary>
    public void OnFilesDropped(IEnumerable<string> files)
        => AddAdditionalFiles(files);

    /// <summary>
    /// Reports false while a child dialog is open and true otherwise.
    /// </summary>
    protected override bool OnClosing()
        => IsEnabled;

    private void OnSave()
    {
        // This should not be possible due to the UI design
        if (string.IsNullOrWhiteSpace(FileName) || string.IsNullOrWhiteSpace(FolderPath))
        {
            return;
        }

        // Any extension the user typed is replaced; for example, folder "C:\Out" with name
        // "report.v2" gives "C:\Out\report.zip".
        FilePath = Path.Combine(FolderPath, Path.GetFileNameWithoutExtension(_FileName) + ".zip");
        if (_FileService.Exists(FilePath))
        {
            // Declining returns without setting Result, so the dialog stays open for a new name or
            // folder.
            if (!ShowShouldOverwriteExistingFileMessageBox())
            {
                _Logger.LogDebug("User denied overwriting existing file");
                return;
            }
        }

        _Logger.LogDebug("User saved support data");
        // Result is set before Close so the caller reads true.
        Result = true;
        Close();
    }

    private void OnCancel()
    {
        _Logger.LogDebug("User canceled support data collection");
        Result = false;
        Close();
    }

    private bool ShowShouldOverwriteExistingFileMessageBox()
    {
        var button = _SuiteDialogService.CreateUIMessageBox();
        button.Icon = EUIMessageBoxIcon.WARNING;
        button.Instruction = ResourcesLocalization.Localize(LocalizationKey.ShouldOverwriteFileQuestion);
        button.QuestionText = ResourcesLocalization.Localize(LocalizationKey.SelectTraceFilesDialogFileCreationAlreadyExistsWarning);
        button.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.YES, EUIMessageBoxButtonStandardAction.DEFAULT));
        button.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.NO, EUIMessageBoxButtonStandardAction.CANCEL));

        // The dialog is disabled only while the message box is shown.
        IsEnabled = false;
        button.ShowDialog();
        IsEnabled = true;

        // Any result other than Yes, including No, counts as a refusal to overwrite.
        return button.Result == EUIMessageBoxResult.YES;
    }

    private void OnAddAdditionalFilesDialog()
    {
        var openFileDialog = _SuiteDialogService.CreateOpenFileDialog();
        openFileDialog.Multiselect = true;

        IsEnabled = false;
        var userConfirmed = openFileDialog.ShowDialog();
        IsEnabled = true;
        // ShowDialog returns a nullable bool, and only an explicit true adds the chosen files.
        if (userConfirmed == true)
        {
            AddAdditionalFiles(openFileDialog.FileNames);
        }
    }

    private void RemoveAdditionalFile(string file)
    {
        _Logger.LogDebug("removed additional file {file}", file);
        _AdditionalFiles.Remove(file);
    }

    private void ShowTermsAndConditions()
    {
        // The executable's directory is the base for the relative terms resource path.
        var pathToExecutable = Path.GetDirectoryName(_ApplicationService.PathToExecutable);
        var pathToTerms = Path.Combine(pathToExecutable, _TERMS_CONDITIONS_RESOURCE);
        _DefaultApplicationLauncher.OpenOfflineHtmlPage(pathToTerms);
    }

    private void AddAdditionalFiles(IEnumerable<string> filesToAdd)
    {
        // The filter is lazy, so each path is checked against the list as it stands after earlier
        // additions; a path repeated within one batch is therefore skipped silently.
        foreach (var fileToAdd in filesToAdd.Where(fileToAdd => !_AdditionalFiles.Contains(fileToAdd)))
        {
            // A different path with the same ordinal file name, such as "C:\a\log.txt" after
            // "D:\b\log.txt", is rejected with an error box, while "Log.txt" beside "log.txt" is
            // accepted.
            var filenameAlreadyExists = _AdditionalFiles.Any(file => string.Equals(Path.GetFileName(file), Path.GetFileName(fileToAdd), StringComparison.Ordinal));
            if (filenameAlreadyExists)
            {
                var button = _SuiteDialogService.CreateUIMessageBox();
                button.Icon = EUIMessageBoxIcon.ERROR;
                button.Instruction = ResourcesLocalization.Localize(LocalizationKey.SelectTraceFilesDialogFileNameExistsWarning);
                button.QuestionText = ResourcesLocalization.Localize(LocalizationKey.SelectTraceFilesDialogFileNameExistsWarningPleaseRename);
                button.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK));
                IsEnabled = false;
                button.ShowDialog();
                IsEnabled = true;
                _Logger.LogDebug("User tried to add additional file with the same name again");
            }
            else
            {
                _Logger.LogDebug("added additional file {file}", fileToAdd);
                _AdditionalFiles.Add(fileToAdd);
            }
        }
    }

    private void OnSelectPath()
    {
        var folderBrowserDialog = _SuiteDialogService.CreateFolderBrowserDialog();
        // The current folder is preselected only when it is not blank.
        if (!string.IsNullOrWhiteSpace(FolderPath))
        {
            folderBrowserDialog.SelectedPath = FolderPath;
        }

        IsEnabled = false;
        var result = folderBrowserDialog.ShowDialog();
        IsEnabled = true;
        if (result == true)
        {
            _Logger.LogDebug("User changed file path with dialog to {filePath}", folderBrowserDialog.SelectedPath);
            // Assigned through the property so that validation runs and Save is refreshed.
            FolderPath = folderBrowserDialog.SelectedPath;
        }
    }
}
