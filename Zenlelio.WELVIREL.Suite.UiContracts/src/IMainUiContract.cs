/*
 * Declares what the main window's view binds to and calls: primary and secondary step lists with
 * the selected step, window bounds, state and display id, tray and menu bar flags, the onboarding
 * and framework agreement overlays with their visibility, and a refresh of all content. Through
 * IRegionLifecycleManagement it also owns a region and takes part in initialization and closing.
 */
using System.Windows;
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// Contract between a view and its view model (MainViewModel).
    /// </summary>
    public interface IMainUiContract : IHeaderedItems, IRegionLifecycleManagement
    {
        void BringToFront();

        void UpdateViewBoundsSettings(Rect newViewBounds);

        string RegionName { get; }

        IReadOnlyObservableCollection<IStep> PrimaryItems { get; }

        IReadOnlyObservableCollection<IStep> SecondaryItems { get; }

        IStep? SelectedItem { get; set; }

        bool IsDialogVisible { get; set; }

        Rect ViewBounds { get; set; }

        string? DisplayId { get; set; }

        WindowState WindowState { get; set; }

        string Title { get; }

        bool IsInTray { get; set; }

        bool IsMenuBarExpanded { get; set; }

        IOnboardingUiContract? Onboarding { get; }

        IFrameworkAgreementUiContract? FrameworkAgreement { get; }

        bool IsRefreshing { get; }

        ICommand RefreshAllCommand { get; }

        object RefreshAllToolTip { get; }

        bool IsOnboardingVisible { get; set; }

        bool IsFrameworkAgreementVisible { get; }
    }
}
