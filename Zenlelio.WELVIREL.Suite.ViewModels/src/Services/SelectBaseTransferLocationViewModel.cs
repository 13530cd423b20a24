/*
 * Base for wizard pages where the user picks a folder for a license transfer. LazyInitialize
 * supplies the parent wizard. On forward entry the page runs the OnSelect hook and fills in the
 * desktop folder as a default. Every change of the path is validated through the directory
 * service, and on forward exit a valid path is written to the parent's ExportDirectory. Derived
 * pages take part through OnSelect and UpdateCanDeselectForward, which this class calls on entry
 * and after each validation.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

internal abstract class SelectBaseTransferLocationViewModel : UIWizardItemViewModel, ISelectTransferLocationWizardItemUiContract, ISuiteDialogServiceDependency, ILazyInitialization<ValueTuple<ILicenseWizardEx>>
{
    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly ISuiteDialogServiceContract _DialogServiceContract;
    /// <summary>
    /// Protected so derived pages can read wizard state; it is null until LazyInitialize runs, and
    /// leaving forward uses it.
    /// </summary>
    protected ILicenseWizardEx _Parent;
    private string _FolderPath;
    private ILocalizationData _InvalidFolderPathMessage;
    private readonly ILogger<SelectBaseTransferLocationViewModel> _Logger;

    [ImportingConstructor]
    protected SelectBaseTransferLocationViewModel(IDirectoryServiceContract directoryService, ISuiteDialogServiceContract dialogServiceContract,  ILoggerFactory loggerFactory)
    {
        _DirectoryService = directoryService;
        _DialogServiceContract = dialogServiceContract;
        
        SelectPathCommand = new DelegateCommand(OnSelectPath);

        _Logger = new Logger<SelectBaseTransferLocationViewModel>(loggerFactory);

        _Logger.LogTrace("ViewModel is created");
    }

    public override Task<bool> OnSelectAsync(UIWizardItemViewModel deselectedItem, EUIWizardNavigationType navigationType)
    {
        _Logger.LogDebug("Entering page with {navigationType}", navigationType);

        // Coming back from a later page keeps the folder chosen earlier and skips OnSelect; only
        // the forward-navigation state is refreshed.
        if (navigationType == EUIWizardNavigationType.Backward)
        {
            // No initialization of the page
            UpdateCanDeselectForward();
            return base.OnSelectAsync(deselectedItem, navigationType);
        }

        OnSelect();

        // The desktop default applies only when no path has been chosen yet, and assigning it
        // validates it through the FolderPath setter.
        if (string.IsNullOrWhiteSpace(FolderPath))
        {
            FolderPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }

        UpdateCanDeselectForward();
        return base.OnSelectAsync(deselectedItem, navigationType);
    }

    public override Task<bool> OnDeselectAsync(UIWizardItemViewModel selectedItem, EUIWizardNavigationType navigationType)
    {
        _Logger.LogDebug("Leaving page with {navigationType}", navigationType);

        // Going back never validates, so an invalid path does not stop the user from returning to
        // earlier pages.
        if (navigationType == EUIWizardNavigationType.Backward)
        {
            return base.OnDeselectAsync(selectedItem, navigationType);
        }

        if (ValidatePath())
        {
            _Parent.ExportDirectory = FolderPath;
            return base.OnDeselectAsync(selectedItem, navigationType);
        }

        // Returning false keeps the wizard on this page, while ValidatePath has already published
        // the error message for display.
        return Task.FromResult(false);
    }

    public void LazyInitialize(ValueTuple<ILicenseWizardEx> parameters)
    {
        if (IsInitialized)
        {
            return;
        }

        _Parent = parameters.Item1;

        IsInitialized = true;
    }

    public bool IsInitialized { get; private set; }

    public string FolderPath
    {
        get => _FolderPath;
        set
        {
            // Validation runs only when the value actually changes, because SetProperty returns
            // false when the new value equals the old one.
            if (SetProperty(ref _FolderPath, value))
            {
                ValidatePath();
            }
        }
    }

    public ILocalizationData InvalidFolderPathMessage
    {
        get => _InvalidFolderPathMessage;
        private set => SetProperty(ref _InvalidFolderPathMessage, value);
    }

    public ICommand SelectPathCommand { get; }

    private void OnSelectPath()
    {
        var dialog = _DialogServiceContract.CreateFolderBrowserDialog();

        // The current folder is preselected so the browser opens where the user left off.
        if (string.IsNullOrWhiteSpace(FolderPath) == false)
        {
            dialog.SelectedPath = FolderPath;
        }

        // ShowDialog returns a nullable bool, so a null or false result, such as a cancel, leaves
        // FolderPath unchanged.
        if (dialog.ShowDialog().GetValueOrDefault())
        {
            FolderPath = dialog.SelectedPath;
        }
    }

    private bool ValidatePath()
    {
        // A null error message means the path is valid. The message is exposed for display, and
        // the derived page is then given a chance to update forward navigation.
        InvalidFolderPathMessage = _DirectoryService.ValidateDirectoryPath(FolderPath).ToErrorMessage();
        UpdateCanDeselectForward();
        return InvalidFolderPathMessage == null;
    }

    /// <summary>
    /// Both hooks are empty here, so a page that does not override them gets no extra behaviour.
    /// </summary>
    protected virtual void UpdateCanDeselectForward()
    {
    }

    protected virtual void OnSelect()
    {
    }
}
