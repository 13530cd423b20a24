using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// Toolbar refresh button that shows the base class's busy circle while its command runs.
/// </summary>
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal class RefreshToolbarItemViewModel : BusyIndicatorToolbarItemViewModel
{
    /// <summary>
    /// The icon is fixed; only the tooltip key varies, localized once with the default culture and
    /// not updated on culture change.
    /// </summary>
    public RefreshToolbarItemViewModel(IMainThreadServiceContract mainThreadService, System.Windows.Input.ICommand command,
        LocalizationKey tooltipLocalizationKey, bool isPrimary = true)
        : base(mainThreadService, command, EUIZuiIcons.QUESTIONSVIEW, isPrimary)
    {
        // configure the base class properties from here. Otherwise all the code related to creating the busy indicator effect (circle) would have to be copied here.
        ToolTip = ResourcesLocalization.Localize(tooltipLocalizationKey);
    }
}
