/*
 * Base for license dialogs that show a wizard. A derived class supplies the wizard through
 * CreateWizard, which runs only on the first access to Wizard, and ShowDialog wraps that wizard in
 * a modal wizard dialog from the dialog service.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.UI;

[ExcludeFromCodeCoverage]
internal abstract class LicenseDialogBaseViewModel : UIViewModel, ILicenseDialog
{
    private readonly ISuiteDialogServiceExContract _SuiteDialogService;
    private ILicenseWizard _Wizard;

    protected LicenseDialogBaseViewModel(ISuiteDialogServiceExContract suiteDialogService)
    {
        this._SuiteDialogService = suiteDialogService;
    }

    public bool? ShowDialog()
    {
        // The cast requires the created wizard to implement IUIWizard; otherwise it throws
        // InvalidCastException before any dialog is created.
        var wizardDialog = this._SuiteDialogService.DialogService.CreateUIWizard((IUIWizard)this.Wizard);
        return wizardDialog.ShowDialog();
    }

    public ILicenseWizard Wizard => this._Wizard ??= this.CreateWizard();

    protected abstract ILicenseWizard CreateWizard();
}
