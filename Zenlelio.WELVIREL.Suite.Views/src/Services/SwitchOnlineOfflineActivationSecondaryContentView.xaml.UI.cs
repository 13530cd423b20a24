using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for SwitchOnlineOfflineActivationSecondaryContentView.xaml
/// </summary>
[ViewExportAttribute(typeof(ISwitchOnlineOfflineActivationSecondaryContentUiContract))]
[ExcludeFromCodeCoverage]
public partial class SwitchOnlineOfflineActivationSecondaryContentView : AutomationUserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SwitchOnlineOfflineActivationSecondaryContentView"/> class.
    /// </summary>
    public SwitchOnlineOfflineActivationSecondaryContentView()
    {
        // Loads the markup for the secondary content that switches between online and offline
        // activation. Its contract is separate from the revocation switch view's.
        InitializeComponent();
    }
}
