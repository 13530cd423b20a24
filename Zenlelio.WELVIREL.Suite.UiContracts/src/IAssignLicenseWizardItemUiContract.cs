using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (AssignLicenseWizardItemViewModel).
    /// </summary>
    public interface IAssignLicenseWizardItemUiContract : IUIWizardItem
    {
        string? PcBondName { get; }

        /// <summary>
        /// PcBondName, Dongles and SelectedDongle may all be null, so bindings must allow for it.
        /// </summary>
        IReadOnlyList<string>? Dongles { get; }

        string? SelectedDongle { get; set; }

        IReadOnlyList<IAssignLicenseProductUiContract>? ActivatableIdsToAssign { get; }

        bool IsInitialized { get; }

        bool IsOnline { get; }

        bool HasExtendedInfoItems { get; }

        /// <summary>
        /// A bool? keeps a third state, null, besides true and false.
        /// </summary>
        bool? IsPcBound { get; set; }
    }
}
