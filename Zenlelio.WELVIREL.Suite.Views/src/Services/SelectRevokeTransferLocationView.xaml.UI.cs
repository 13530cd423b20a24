using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for SelectRevokeTransferLocationView.xaml
/// </summary>
[ViewExportAttribute(typeof(ISelectRevokeTransferLocationWizardItemUiContract))]
[ExcludeFromCodeCoverage]
public partial class SelectRevokeTransferLocationView : AutomationUserControl
{
    /// <summary>
    /// constructor
    /// </summary>
    public SelectRevokeTransferLocationView()
    {
        // Loads the markup. Exported with no region; it hosts the products view of region 19.
        InitializeComponent();
    }
}
