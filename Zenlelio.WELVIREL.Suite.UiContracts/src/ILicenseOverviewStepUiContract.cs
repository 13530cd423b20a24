/*
 * Lays out the license overview step: a read-only list of license products with a nullable
 * selection the view can set, and commands to open details, refresh, activate and import.
 * CloseLicenseDetails lets code close the details, and the step also carries menu and check state.
 */
using System.Windows.Input;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LicenseOverviewStepViewModel).
    /// </summary>
    public interface ILicenseOverviewStepUiContract : ILicenseItemStep, IMainAreaItem
    {
        void CloseLicenseDetails();

        IEnumerable<IUIMenuGenericItem> Menu { get; }

        bool IsMenuVisible { get; }

        bool IsRefreshing { get; }

        ICommand RefreshLicensesCommand { get; }

        IReadOnlyList<ILicenseProductUiContract> Licenses { get; }

        ILicenseProductUiContract? SelectedLicense { get; set; }

        /// <summary>
        /// Its parameter type is a nullable product, the same type as SelectedLicense, so the
        /// command can receive null.
        /// </summary>
        ICommand<ILicenseProductUiContract?> OpenDetailsCommand { get; }

        ICommand LicenseActivationCommand { get; }

        ICommand ImportLicenseCommand { get; }

        IEnumerable<IUIMenuGenericItem> ItemsSource { get; }

        bool IsChecked { get; set; }

        bool IsCheckable { get; }

        string? InputGestureText { get; }

        Enum? SecondaryIcon { get; set; }
    }
}
