/*
 * Holds a yes/no dialog about one export directory. LazyInitialize validates that path once
 * through the directory service and keeps the resulting message. The message therefore reflects
 * the directory as it was when the dialog was set up, not when a button is pressed. Each of the
 * two buttons sets Result and then closes the dialog.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;
using System.ComponentModel.Composition;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

using static Zenlelio.WELVIREL.Suite.Resources.LocalizationKey;

/// <summary>
/// Asks whether writing a request file into the export directory is tried again. Retry gives true,
/// Cancel false; the directory's validation problem, if any, is shown.
/// </summary>
[ViewModelExportAttribute(typeof(IRetryExportDialogUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal sealed class RetryExportDialogViewModel : SuiteModalDialogViewModel<bool>, IRetryExportDialogUiContract, ILazyInitialization<ValueTuple<string>>
{
    private readonly IDirectoryServiceContract _DirectoryService;

    [ImportingConstructor]
    public RetryExportDialogViewModel(ISuiteDialogServiceExContract dialogService, IDirectoryServiceContract directoryService)
        : base(dialogService)
    {
        _DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
    }

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// A second call keeps the first directory and message and ignores the new path.
    /// </summary>
    public void LazyInitialize(ValueTuple<string> parameters)
    {
        if (IsInitialized)
        {
            return;
        }

        ExportDirectory = parameters.Item1;
        // A valid path maps to null. A message object that does not implement IUILocalizationData
        // also becomes null through the as-cast, so no problem is shown.
        InvalidDirectoryMessage = _DirectoryService.ValidateDirectoryPath(ExportDirectory).ToErrorMessage() as IUILocalizationData;
        IsInitialized = true;
    }

    public string ExportDirectory { get; private set; }

    public IUILocalizationData InvalidDirectoryMessage { get; private set; }

    public override string Caption => ResourcesLocalization.Localize(ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry_Caption);

    /// <summary>
    /// A new array and new buttons are built on every read of this property.
    /// </summary>
    public override IList<IUIDialogButton> Buttons =>
        new IUIDialogButton[]
        {
            new UIDialogButton(
                ResourcesLocalization.Localize(ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry_SaveRetry),
                _ =>
                {
                    // Result is set before Close, so the value is in place once the dialog closes.
                    Result = true;
                    Close();
                },
                false,
                true),
            new UIDialogButton(
                ResourcesLocalization.Localize(ActivateLicenseWizard_OfflineActivation_GenerateRequestFile_Retry_Cancel),
                _ =>
                {
                    Result = false;
                    Close();
                },
                true,
                false)
        };
}
