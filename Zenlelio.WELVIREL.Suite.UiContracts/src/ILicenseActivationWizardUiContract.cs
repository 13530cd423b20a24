using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model.
    /// </summary>
    public interface ILicenseActivationWizardUiContract : IUIWizard
    {
        string DongleLockCriteriaTargetId { get; set; }

        IReadOnlyList<string> Dongles { get; }

        LicenseLockCriteria LockCriteria { get; set; }
    }
}
