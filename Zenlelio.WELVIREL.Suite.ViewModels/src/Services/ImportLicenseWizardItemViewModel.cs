namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using System.ComponentModel.Composition;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.UiContracts.Services;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

/// <summary>
/// The view model of the license wizard item for importing license data.
/// </summary>
[ViewModelExport(typeof(IImportLicenseWizardItemUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class ImportLicenseWizardItemViewModel : UIWizardItemViewModel, IImportLicenseWizardItemUiContract,
                                                  ILazyInitialization<ValueTuple<ILicenseWizardEx>>
{
    private readonly ISuiteDialogServiceContract _SuiteDialogService;
    private ILicenseWizardEx _Parent;
    private readonly ILogger<ImportLicenseWizardItemViewModel> _Logger;

    /// <summary>
    /// initializes a new instance of the <see cref="ImportLicenseWizardItemViewModel"/> class.
    /// </summary>
    /// <param name="suiteDialogService">The suite dialog service.</param>
    /// <param name="loggerFactory">The factory for type safe loggers.</param>
    [ImportingConstructor]
    public ImportLicenseWizardItemViewModel([Import] ISuiteDialogServiceContract suiteDialogService, [Import] ILoggerFactory loggerFactory)
        : base()
    {
        this._SuiteDialogService = suiteDialogService;
        this.IsBackwardHereButtonVisible = false;
        this.CanSelect = false;
        this.CanDeselectForward = false;
        this.IsTabPanelVisible = false;
        this.AddFileToImportCommand = new DelegateCommand(this.OnAddFilesToImportDialog);
        this.RemoveCommand = new DelegateCommand<string>(
            (item) =>
            {
                this.ImportFileNames.Remove(item);
                this.UpdateCanDeselect();
            });

        this._Logger = new Logger<ImportLicenseWizardItemViewModel>(loggerFactory);
        this._Logger.LogTrace("ViewModel is created");
    }

    /// <summary>
    /// Performs lazy initialization of the view model.
    /// </summary>
    /// <param name="parameters">The callers parameters.</param>
    public void LazyInitialize(ValueTuple<ILicenseWizardEx> parameters)
    {
        // A second call is ignored, so the first parent wizard passed in stays in place.
        if (this.IsInitialized)
        {
            return;
        }

        this._Parent = parameters.Item1;
        this.IsInitialized = true;
        this._Logger.LogTrace("ViewModel is initialized");
    }

    /// <summary>
    /// Called when this element is about te be deselected to navigated to another item.
    /// </summary>
    /// <param name="selectedItem">The item that is selected next.</param>
    /// <param name="navigationType">The navigation that shall be performed on the items.</param>
    /// <returns>true to allow navigation; false to block it.</returns>
    public override Task<bool> OnDeselectAsync(UIWizardItemViewModel selectedItem, EUIWizardNavigationType navigationType)
    {
        // Only forward navigation is checked and may be blocked; backward or other moves always go
        // to the base class, so the file list can be left empty when going back.
        if (navigationType == EUIWizardNavigationType.Forward)
        {
            // An empty list blocks the forward step, which backs up the CanDeselectForward flag
            // that UpdateCanDeselect keeps.
            if (this.ImportFileNames.Count == 0)
            {
                return Task.FromResult(false);
            }

            // Each file gets a fresh Guid every time the page is left forward, so going back and
            // forward again gives the same files new ids. LazyInitialize must have run first, or
            // _Parent is null here.
            this._Parent.ImportFileNames = this.ImportFileNames.Select(filename => (Guid.NewGuid(), filename)).ToArray();
        }

        return base.OnDeselectAsync(selectedItem, navigationType);
    }

    /// <inheritdoc />
    public void OnFilesDropped(IEnumerable<string> files)
    {
        // The comparison is exact and culture-invariant, so paths that differ only in letter case
        // or separator style count as different files.
        foreach (var file in files)
        {
            // is this file already present in the import list?
            if (this.ImportFileNames.All(existing => !string.Equals(existing, file, StringComparison.InvariantCulture)))
            {
                // no, add it where [new files] appear first
                this._Logger.LogDebug("File {file} is added to the list of files to import", file);
                // Inserting at index 0 puts the newest files at the top; several files dropped
                // together end up in reverse order.
                this.ImportFileNames.Insert(0, file);
            }
            else
            {
                this._Logger.LogDebug("File {file} is already in the list of files to import", file);
            }
        }

        // This runs even when no file was added, so the property change is raised for every drop.
        this.UpdateCanDeselect();
    }

    private void OnAddFilesToImportDialog()
    {
        var dialog = this._SuiteDialogService.CreateOpenFileDialog();
        dialog.Multiselect = true;
        dialog.Filter = "json and zlic|*.json;*.zlic|(*.json)|*.json|(*.zlic)|*.zlic";
        // The item is disabled while the modal dialog is open and enabled again afterwards
        // whatever the dialog returns.
        this.IsEnabled = false;
        var ok = dialog.ShowDialog();
        this.IsEnabled = true;
        // ShowDialog gives a nullable bool; only an explicit true counts as a confirmed pick,
        // while cancel and null add nothing.
        if (ok == true)
        {
            this.OnFilesDropped(dialog.FileNames);
        }
    }

    /// <summary>
    /// Keeps forward navigation in step with the list and signals the change, so both list actions
    /// must call it after they change the list.
    /// </summary>
    private void UpdateCanDeselect()
    {
        this.CanDeselectForward = this.ImportFileNames.Count > 0;
        this.OnPropertyChanged(nameof(this.ImportFileNames));
    }

    /// <summary>
    /// Gets a value indicating whether the view model is initialized. Otherwise the view model is not properly initialized.
    /// </summary>
    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Gets the command for adding files to import.
    /// </summary>
    public ICommand AddFileToImportCommand { get; }

    /// <inheritdoc />
    public IThreadSafeObservableCollection<string> ImportFileNames { get; } =
        new ThreadSafeObservableCollection<string>(null);

    /// <inheritdoc />
    public ICommand<string> RemoveCommand { get; }
}
