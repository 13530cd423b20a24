using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

/// <summary>
/// Extended License Wizard interface from contracts, enabling additional properties in viewmodels.
/// </summary>
internal interface ILicenseWizardEx : ILicenseWizard, IExportActivationInformationLicenseJobContext, IActivateAndInstallLicenseJobContext, IImportActivatedInformationAndInstallLicenseJobContext, IExportRevocationInformationAndUninstallLicenseJobContext, IRevokeAndUninstallLicenseJobContext
{

    /// <summary>
    /// Switches the wizard to a new wizard mode.
    /// </summary>
    /// <param name="newWizardMode">The new wizard mode.</param>
    void SwitchWizardTo(LicenseWizardMode newWizardMode);

    /// <summary>
    /// Gets or sets the current license action state.
    /// </summary>
    LicenseActionState ActionState { get; set; }

    /// <summary>
    /// Gets or sets the list of activatable ids to activate/revoke.
    /// </summary>
    IThreadSafeObservableCollection<ILicenseActivatableId> ActivatableIds { get; set; }

    /// <summary>
    /// Gets or sets the list of products to revoke.
    /// </summary>
    IList<ILicenseProduct> ProductsToRevoke { get; set; }

    /// <summary>
    /// Gets or sets the dongle lock criteria target.
    /// </summary>
    string DongleLockCriteriaTargetId { get; set; }

    /// <summary>
    /// Gets or sets the export directory path.
    /// </summary>
    string ExportDirectory { get; set; }

    /// <summary>
    /// Gets or sets the selected lock criteria.
    /// </summary>
    LicenseLockCriteria LockCriteria { get; set; }

    /// <summary>
    /// Gets or sets the import file names.
    /// </summary>
    IReadOnlyList<(Guid Id, string fileName)> ImportFileNames { get; set; }

    /// <summary>
    /// Gets the current wizard mode.
    /// </summary>
    LicenseWizardMode LicenseWizardMode { get; }

    /// <summary>
    /// Gets a value indicating whether the current connection is online.
    /// </summary>
    bool IsOnline { get; }

    /// <summary>
    /// Gets or sets a value indicating whether an activation code is being added.
    /// This state is used when it is necessary to stop automatic activation and let the user rather add an activation code.
    /// </summary>
    bool AddingActivationCode { get; set; }
}
