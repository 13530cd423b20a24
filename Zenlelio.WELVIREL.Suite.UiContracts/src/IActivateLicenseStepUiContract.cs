using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (ActivateLicensesViewModel).
    /// </summary>
    public interface IActivateLicenseStepUiContract : ILicenseItemStep, IMainAreaItem
    {
        IEnumerable<IUIMenuGenericItem> ItemsSource { get; }

        bool IsChecked { get; set; }

        bool IsCheckable { get; }

        string InputGestureText { get; }

        Enum SecondaryIcon { get; }
    }
}
