using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ManageLicensesViewModel).
    /// </summary>
    public interface IManageLicenseStepUiContract : ILicenseItemStep, IMainAreaItem
    {
        IEnumerable<IUIMenuGenericItem> ItemsSource { get; }

        bool IsChecked { get; set; }

        bool IsCheckable { get; }

        string? InputGestureText { get; }

        Enum SecondaryIcon { get; }
    }
}
