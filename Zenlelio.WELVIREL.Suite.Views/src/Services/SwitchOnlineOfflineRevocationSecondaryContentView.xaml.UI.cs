using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for SwitchOnlineOfflineRevocationSecondaryContentView.xaml
/// </summary>
[ViewExportAttribute(typeof(ISwitchOnlineOfflineRevocationSecondaryContentUiContract))]
[ExcludeFromCodeCoverage]
public partial class SwitchOnlineOfflineRevocationSecondaryContentView : AutomationUserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SwitchOnlineOfflineRevocationSecondaryContentView"/> class.
    /// </summary>
    public SwitchOnlineOfflineRevocationSecondaryContentView()
    {
        // Loads the markup for the secondary content that switches between online and offline
        // revocation, exported under the revocation-specific switch contract.
        InitializeComponent();
    }
}
