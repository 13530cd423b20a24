/*
 * Before a software is installed or uninstalled, checks whether the suite add-on must be updated
 * first and asks the user how to go on. ValidateAndUpdateSuiteAsync runs the software's
 * prevalidation under a wait cursor. For the two update-required outcomes it shows one of two
 * dialogs and then, depending on the answer, cancels, starts the add-on update or lets the
 * operation continue. Its return value tells the caller whether the install or uninstall may
 * proceed. Each decision is written both to the regular log and to telemetry under one event id.
 */
using System.ComponentModel.Composition;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

/// <summary>
/// Exported through MEF as the coordinator contract; the importing constructor receives its
/// services from the container.
/// </summary>
[Export(typeof(ISuiteUpdateCoordinatorServiceContract))]
internal class SuiteUpdateCoordinatorService : NotifyPropertyChanged, ISuiteUpdateCoordinatorServiceContract
{
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly ISuiteMessageBoxDialogServiceContract _SuiteDialogService;
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncherService;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    /// <summary>
    /// Not readonly because CursorService fills it lazily on first use.
    /// </summary>
    private IUICursorService? _CursorService;
    private readonly ILogger _Logger;
    private readonly ITelemetryLogger<SuiteUpdateCoordinatorService> _TelemetryLogger;

    private bool _IsValidating;

    [ImportingConstructor]
    public SuiteUpdateCoordinatorService(
        [Import] ISoftwareDataServiceContract softwareDataService,
        [Import] ISuiteMessageBoxDialogServiceContract suiteDialogService,
        [Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncherService,
        [Import] ISimpleComponentModelServiceContract simpleComponentModelService,
        [Import] ITelemetryLoggerFactory telemetryLoggerFactory,
        [Import] ILoggerFactory loggerFactory)
    {
        _SoftwareDataService = softwareDataService;
        _SuiteDialogService = suiteDialogService;
        _DefaultApplicationLauncherService = defaultApplicationLauncherService;
        _SimpleComponentModelService = simpleComponentModelService;
        // Typed loggers are built here from the injected factories, so their entries carry this
        // class as the category.
        _Logger = new Logger<SuiteUpdateCoordinatorService>(loggerFactory);
        _TelemetryLogger = new TelemetryLogger<SuiteUpdateCoordinatorService>(telemetryLoggerFactory);
        _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Returns true when the caller may go on: either prevalidation found no update need, or the
    /// user chose to continue without the update. Returns false when the user cancels or when the
    /// suite update is started instead. For example, Yes in the online dialog launches the update
    /// and returns false.
    /// </summary>
    public async Task<bool> ValidateAndUpdateSuiteAsync(ISoftware software, bool uninstall)
    {
        // IsValidating and the wait cursor cover only the prevalidation call and are reset before
        // any dialog is shown.
        IsValidating = true;
        CursorService.ActiveCursor = EUICursors.Wait;
        var validationResult = await software.PrevalidateInstallationConditionsAsync(uninstall).ConfigureAwait(false);
        CursorService.ActiveCursor = EUICursors.Default;
        IsValidating = false;
        EUIMessageBoxResult dialogResult;
        switch (validationResult.prevalidationResult)
        {
            case PrevalidationResult.ZqsUpdateRequiredAndAvailable:
                // The first installed add-on found, or null if there is none. Its version is used
                // only for the log and the dialog text.
                var installedVersion = _SoftwareDataService.SoftwareList.ToArray().FirstOrDefault(s => s.IsInstalled && s.Type == SoftwareType.SuiteAddOn)?.Version;
                _Logger.LogInformation("ZQS Update is required and available. Installed version {installedVersion}, required version {requiredVersion}", installedVersion, validationResult.suiteVersion);
                _TelemetryLogger.LogInformation(TelemetryEventIds.OutdatedZqsOnInstallationId, "ZQS Update is required and available. Installed version {installedVersion}, required version {requiredVersion}", installedVersion, validationResult.suiteVersion);
                // When force is false the update is optional and the dialog gets an extra Ignore
                // button; when force is true it offers only Yes and Cancel.
                dialogResult = GenerateUpdateRequestDialog(installedVersion, validationResult.suiteVersion, !validationResult.force, uninstall);
                break;
            case PrevalidationResult.ZqsUpdateRequiredAndNotAvailable:
                _Logger.LogInformation("ZQS Update is required but not available on the update source. Required version {requiredVersion}", validationResult.suiteVersion);
                _TelemetryLogger.LogInformation(TelemetryEventIds.OutdatedZqsOnInstallationId, "ZQS Update is required but not available on the update source. Required version {requiredVersion}", validationResult.suiteVersion);
                // The update is not on the source, so the offline dialog offers no Yes button. It
                // shows only Cancel and, when force is false, Ignore.
                dialogResult = GenerateOfflineUpdateRequestDialog(validationResult.suiteVersion, !validationResult.force, uninstall);
                break;
            default:
                // Any other prevalidation outcome needs no add-on update, so the caller proceeds
                // without a dialog.
                return true;
        }

        // Cancel stops the pending install or uninstall; only the log text differs between the two
        // cases.
        if (dialogResult == EUIMessageBoxResult.CANCEL)
        {
            if (uninstall)
            {
                _Logger.LogInformation("ZQS Update is required and user canceled the software uninstallation");
                _TelemetryLogger.LogInformation(TelemetryEventIds.OutdatedZqsOnInstallationId, "ZQS Update is required and user canceled the software uninstallation");
            }
            else
            {
                _Logger.LogInformation("ZQS Update is required and user canceled the software installation");
                _TelemetryLogger.LogInformation(TelemetryEventIds.OutdatedZqsOnInstallationId, "ZQS Update is required and user canceled the software installation");
            }
            return false;
        }
        else if (dialogResult == EUIMessageBoxResult.YES)
        {
            _Logger.LogInformation("ZQS Update is required and user starting update of ZQS {version}", validationResult.newSoftwareVersion);
            _TelemetryLogger.LogInformation(TelemetryEventIds.OutdatedZqsOnInstallationId, "ZQS Update is required and user starting update of ZQS {version}", validationResult.newSoftwareVersion);
            // Candidates must equal the offered suite version exactly, which the validation took
            // from this list, so MaxBy only picks among equal versions.
            var softwareToUpdate = _SoftwareDataService.SoftwareList.ToArray().Where(s => s.Type == SoftwareType.SuiteAddOn && s.Version == validationResult.newSoftwareVersion).MaxBy(s => s.Version);
            // The update starts, and returning false keeps the caller from going on with the
            // pending install or uninstall.
            await UpdateSuite(softwareToUpdate!).ConfigureAwait(false);
            return false;
        }

        // Reached for any answer other than Cancel or Yes, such as Ignore, so the operation
        // proceeds without the add-on update.
        if (uninstall)
        {
            _Logger.LogInformation("ZQS Update is required continues uninstallation without ZQS update");
            _TelemetryLogger.LogInformation(TelemetryEventIds.OutdatedZqsOnInstallationId, "ZQS Update is required continues uninstallation without ZQS update");
        }
        else
        {
            _Logger.LogInformation("ZQS Update is required continues installation without ZQS update");
            _TelemetryLogger.LogInformation(TelemetryEventIds.OutdatedZqsOnInstallationId, "ZQS Update is required continues installation without ZQS update");
        }
        return true;
    }

    /// <summary>
    /// Runs the install inside a task from Task.Factory.StartNew. An exception thrown by the
    /// InstallAsync call is logged and reported with a warning dialog.
    /// </summary>
    private async Task UpdateSuite(ISoftware softwareToUpdate)
    {
        await Task.Factory.StartNew(() => {
            try
            {
                softwareToUpdate.InstallAsync();
            }
            catch (Exception updateException)
            {
                _Logger.LogError(updateException, "Failed to update suite");
                ShowUpdateNotPossibleError();
            }
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds the online update dialog. Buttons are added in order: Yes as the default, Ignore when
    /// extended is true, and Cancel bound to the cancel action. The uninstall flag picks the texts
    /// for each button and the details, which are formatted with the installed and required
    /// versions. A null installed version goes to the formatter as is.
    /// </summary>
    private EUIMessageBoxResult GenerateUpdateRequestDialog(Version? installedVersion, Version requiredVersion, bool extended, bool uninstall)
    {
        var dialog = _SuiteDialogService.CreateUIMessageBox();
        dialog.Icon = EUIMessageBoxIcon.NONE;
        dialog.Instruction = ResourcesLocalization.Localize(LocalizationKey.SuiteUpdateRequest);
        dialog.Text = ResourcesLocalization.Localize(uninstall ? LocalizationKey.SuiteUpgradeRequiredForUninstallDetails : LocalizationKey.SuiteUpgradeRequiredForInstallDetails, installedVersion, requiredVersion);
        dialog.QuestionText = ResourcesLocalization.Localize(LocalizationKey.SuiteUpdateQuestion);
        dialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.YES, ResourcesLocalization.Localize(LocalizationKey.SuiteUpdateButton), ResourcesLocalization.Localize(LocalizationKey.SuiteUpdateButtonMoreInformation), EUIMessageBoxButtonStandardAction.DEFAULT));
        if (extended)
        {
            dialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.IGNORE, ResourcesLocalization.Localize(LocalizationKey.SuiteUpdateIgnoreButton), ResourcesLocalization.Localize(uninstall ? LocalizationKey.SuiteUninstallWithoutUpdateButtonMoreInformation : LocalizationKey.SuiteInstallWithoutUpdateButtonMoreInformation)));
        }
        dialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.CANCEL, ResourcesLocalization.Localize(LocalizationKey.ContinueCancelButton), ResourcesLocalization.Localize(uninstall ? LocalizationKey.SuiteUninstallCancelButtonMoreInformation : LocalizationKey.SuiteInstallCancelButtonMoreInformation), EUIMessageBoxButtonStandardAction.CANCEL));
        // The return value of ShowDialog is ignored; the chosen button is read from Result
        // afterwards.
        _ = dialog.ShowDialog();
        return dialog.Result;
    }

    /// <summary>
    /// Builds the dialog for a required suite version that is not on the update source. The details
    /// name the minimal version, and the content view model offers a download link opened through
    /// the application launcher. The question and the Ignore button appear only when isMandatory is
    /// true, which the caller passes as not force.
    /// </summary>
    private EUIMessageBoxResult GenerateOfflineUpdateRequestDialog(Version minimalSuiteVersion, bool isMandatory, bool uninstall)
    {
        var dialog = _SuiteDialogService.CreateUIMessageBox();
        dialog.Icon = EUIMessageBoxIcon.NONE;
        dialog.Instruction = ResourcesLocalization.Localize(LocalizationKey.SuiteUpdateRequest);
        dialog.Text = ResourcesLocalization.Localize(uninstall ? LocalizationKey.SuiteUpdateNeededOfflineForUninstallDetails : LocalizationKey.SuiteUpdateNeededOfflineForInstallDetails, minimalSuiteVersion);
        if (isMandatory)
        {
            dialog.QuestionText = ResourcesLocalization.Localize(LocalizationKey.SuiteUpdateNeededOfflineForInstallQuestion);
            dialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.IGNORE, ResourcesLocalization.Localize(LocalizationKey.SuiteUpdateIgnoreButton), ResourcesLocalization.Localize(uninstall ? LocalizationKey.SuiteUninstallWithoutUpdateButtonMoreInformation : LocalizationKey.SuiteInstallWithoutUpdateButtonMoreInformation)));
        }

        dialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.CANCEL, ResourcesLocalization.Localize(LocalizationKey.ContinueCancelButton), ResourcesLocalization.Localize(uninstall ? LocalizationKey.SuiteUninstallCancelButtonMoreInformation : LocalizationKey.SuiteInstallCancelButtonMoreInformation), EUIMessageBoxButtonStandardAction.CANCEL));
        dialog.Content = new SuiteUpdateNeededMessageBoxContentViewModel(new ResourcesLocalizationData(LocalizationKey.DownloadSuite),
                                                                         "https://downloads.example/suite-download",
                                                                         _DefaultApplicationLauncherService);
        _ = dialog.ShowDialog();
        return dialog.Result;
    }

    /// <summary>
    /// A warning with a single OK button, shown when starting the update throws.
    /// </summary>
    private void ShowUpdateNotPossibleError()
    {
        var dialog = _SuiteDialogService.CreateUIMessageBox();
        dialog.Icon = EUIMessageBoxIcon.WARNING;
        dialog.Instruction = ResourcesLocalization.Localize(LocalizationKey.UnableToDownloadSuiteUpdate);
        dialog.Text = ResourcesLocalization.Localize(LocalizationKey.UnableToDownloadSuiteUpdateDetails);
        dialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK, EUIMessageBoxButtonStandardAction.DEFAULT));
        _ = dialog.ShowDialog();
    }

    /// <summary>
    /// Raises a change notification through SetProperty, so bindings can show progress while
    /// prevalidation runs. It can be set only from inside this class.
    /// </summary>
    public bool IsValidating
    {
        get => _IsValidating;
        private set => SetProperty(ref _IsValidating, value);
    }

    /// <summary>
    /// Resolved from the component service on first access and cached in _CursorService afterwards.
    /// </summary>
    private IUICursorService CursorService => _CursorService ??= _SimpleComponentModelService.GetExportedValue<IUICursorService>();
}
