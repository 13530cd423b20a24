/*
 * Runs the request-file step of the license wizard once the page is reached going forward, and
 * retries until a file is written or the user cancels. The page is built empty and gets its parent
 * wizard and generator through LazyInitialize, which must run before selection: GenerateAsync uses
 * both without null checks. Each attempt moves the parent's ActionState from InProgress to
 * Successful or Failed. OnClosing reads that state, and CanDeselectForward gates leaving the page
 * forward.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

/// <summary>
/// Offline activation or revocation page: entering it writes the request file into the wizard's
/// export directory through the generator given. A failed write offers a retry; the page holds the
/// wizard open while the file is being written.
/// </summary>
[ViewModelExport(typeof(IGenerateRequestFileWizardItemUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class GenerateRequestFileWizardItemViewModel : UIWizardItemViewModel, IGenerateRequestFileWizardItemUiContract, ILazyInitialization<(ILicenseWizardEx Parent, ILicenseRequestGenerator Generator)>
{
    private readonly ISuiteDialogServiceContract _SuiteDialogService;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly ILogger<GenerateRequestFileWizardItemViewModel> _Logger;
    /// <summary>
    /// Both stay null until LazyInitialize, and OnClosing copes with a null parent through the
    /// null-conditional.
    /// </summary>
    private ILicenseWizardEx _Parent;
    private ILicenseRequestGenerator _Generator;

    [ImportingConstructor]
    public GenerateRequestFileWizardItemViewModel([Import] ISuiteDialogServiceContract suiteDialogService, [Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] ILoggerFactory loggerFactory)
    {
        _SuiteDialogService = suiteDialogService ?? throw new ArgumentNullException(nameof(suiteDialogService));
        _SimpleComponentModelService = simpleComponentModelService ?? throw new ArgumentNullException(nameof(simpleComponentModelService));
        _Logger = new Logger<GenerateRequestFileWizardItemViewModel>(loggerFactory);
        Header = new ResourcesLocalizationData(LocalizationKey.ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Header);
        ForwardHereButtonText = new ResourcesLocalizationData(LocalizationKey.ActivateLicenseWizard_GenerateRequestFile_ForwardHereButtonText);
        CanSelect = true;
    }

    public bool IsInitialized { get; private set; }

    public void LazyInitialize((ILicenseWizardEx Parent, ILicenseRequestGenerator Generator) parameters)
    {
        // A second call keeps the first parent and generator and ignores the new tuple.
        if (IsInitialized)
        {
            return;
        }

        // A null member throws before IsInitialized is set, so a later call can still initialize.
        // If only the generator is null, _Parent is already assigned by then.
        _Parent = parameters.Parent ?? throw new ArgumentNullException(nameof(parameters));
        _Generator = parameters.Generator ?? throw new ArgumentNullException(nameof(parameters));
        IsInitialized = true;
    }

    public override async Task<bool> OnSelectAsync(UIWizardItemViewModel deselectedItem, EUIWizardNavigationType navigationType)
    {
        // The base selection runs first. Its result is returned unchanged whether or not the file
        // was written.
        var result = await base.OnSelectAsync(deselectedItem, navigationType);
        // Only forward arrival writes a file; any other navigation type reaches the page without a
        // new attempt.
        if (navigationType == EUIWizardNavigationType.Forward)
        {
            // Awaited, so selection completes only after a success or after the retry dialog is
            // cancelled.
            await GenerateAsync();
        }

        return result;
    }

    /// <summary>
    /// The wizard may close unless the request file is still being written.
    /// </summary>
    public bool OnClosing() => _Parent?.ActionState != LicenseActionState.InProgress;

    private async Task GenerateAsync()
    {
        // Each pass is one attempt. The loop ends only on a successful response or a false answer
        // from the retry dialog.
        while (true)
        {
            _Parent.ActionState = LicenseActionState.InProgress;
            // Clears the previous attempt's panel so an old file location is not shown while a new
            // write runs.
            SecondaryContent = null;

            var response = await _Generator.GenerateRequestAsync();
            if (response.IsSuccessful)
            {
                _Logger.LogInformation("Request file {fileName} written to {directory}", response.FileName, _Parent.ExportDirectory);
                _Parent.ActionState = LicenseActionState.Successful;
                CanDeselectForward = true;
                // The side panel shows where the file went and opens the explorer on it.
                SecondaryContent = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IGenerateRequestFileSecondaryContentUiContract>()
                                                               .AddLazyParameter(_Parent.ExportDirectory)
                                                               .AddLazyParameter(response.FileName)
                                                               .LazyInitialize();
                return;
            }

            _Logger.LogWarning("Request file could not be written to {directory}", _Parent.ExportDirectory);
            _Parent.ActionState = LicenseActionState.Failed;
            // If the user then cancels, the page stays with ActionState Failed and forward
            // navigation blocked.
            CanDeselectForward = false;

            // Runs on the wizard's UI context (no ConfigureAwait(false) above), where the dialog is
            // shown.
            if (!_SuiteDialogService.CreateRetryExportDialog(_Parent.ExportDirectory).ShowModal())
            {
                // Cancel leaves the page in its failed state; no further attempt is made until the
                // page is selected forward again.
                return;
            }
        }
    }
}
