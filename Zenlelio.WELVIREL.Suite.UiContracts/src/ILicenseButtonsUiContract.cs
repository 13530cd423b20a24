/*
 * Lays out the free, trial and pro license buttons of a solution. Each button has a display name,
 * a command and a visibility flag, and the trial and pro buttons also have a tooltip. A single
 * IsRefreshingLicense flag is declared for the whole group.
 */
using System.Windows.Input;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (LicenseButtonsViewModel).
    /// </summary>
    public interface ILicenseButtonsUiContract : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsRefreshingLicense { get; }

        bool IsFreeButtonVisible { get; }

        string FreeButtonDisplayName { get; }

        ICommand FreeButtonCommand { get; }

        string TrialButtonDisplayName { get; }

        string TrialButtonTooltip { get; }

        ICommand TrialButtonCommand { get; }

        bool IsTrialButtonVisible { get; }

        string ProButtonDisplayName { get; }

        string ProButtonTooltip { get; }

        ICommand ProButtonCommand { get; }

        bool IsProButtonVisible { get; }
    }
}
