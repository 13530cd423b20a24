/*
 * Modal yes/no dialog with a boolean result, using the anonymization dialog's localized texts,
 * where each button sets Result and then closes. It also exposes the settings flag for not showing
 * the dialog again, read and written straight through the settings service.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using System.ComponentModel.Composition;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

using static Zenlelio.WELVIREL.Suite.Resources.LocalizationKey;

[ViewModelExport(typeof(IExportLicenseUsageDialogUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal class ExportLicenseUsageDialogViewModel : SuiteModalDialogViewModel<bool>, IExportLicenseUsageDialogUiContract
{
    private readonly ISettingsServiceContract _SettingsService;
    /// <summary>
    /// Caches the caption localized on the first read of Caption; a later culture change does not
    /// alter it.
    /// </summary>
    private string _Caption;

    /// <inheritdoc />
    [ImportingConstructor]
    protected ExportLicenseUsageDialogViewModel(ISuiteDialogServiceExContract suiteDialogService, ISettingsServiceContract settingsService)
        : base(suiteDialogService)
    {
        _SettingsService = settingsService;
    }

    /// <inheritdoc />
    public override IList<IUIDialogButton> Buttons =>
    [
        new UIDialogButton(
            ResourcesLocalization.Localize(AnonymizationDialog_Button_Yes),
            _ =>
            {
                // Result is set before Close so it is already in place when the dialog closes; the
                // No button below sets false the same way.
                Result = true;
                Close();
            },
            false,
            true),
        new UIDialogButton(
            ResourcesLocalization.Localize(AnonymizationDialog_Button_No),
            _ =>
            {
                Result = false;
                Close();
            },
            true,
            false)
    ];

    /// <inheritdoc />
    /// <remarks>
    /// Overrides <see cref="ISuiteModalDialog.Caption" /> to set the caption at runtime from the resource file.
    /// The localization is language dependent and therefore must be localized at runtime.
    /// </remarks>
    public override string Caption => _Caption ?? (_Caption = ResourcesLocalization.Localize(AnonymizationDialog_Title));

    /// <summary>
    /// No value is stored here and no change notification is raised; the flag lives only in the
    /// settings service.
    /// </summary>
    public bool DoNotShowDialogAgain
    {
        get => _SettingsService.ExportLicenseUsageDoNotShow;
        set => _SettingsService.ExportLicenseUsageDoNotShow = value;
    }
}
