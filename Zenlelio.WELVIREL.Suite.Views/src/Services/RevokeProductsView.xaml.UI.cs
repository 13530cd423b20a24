using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for RevokeProductsView.xaml
/// </summary>
[ViewExportAttribute(typeof(ISelectRevokeTransferLocationWizardItemUiContract), ViewRegions.REVOKE_LICENSE_EXTENDED_PRODUCTS_VIEW)]
[ExcludeFromCodeCoverage]
public partial class RevokeProductsView : AutomationUserControl
{
    /// <summary>
    /// constructor
    /// </summary>
    public RevokeProductsView()
    {
        // This view is exported under the revoke transfer location contract for region 19
        // (REVOKE_LICENSE_EXTENDED_PRODUCTS_VIEW), which the revoke transfer location view hosts.
        InitializeComponent();
    }
}
