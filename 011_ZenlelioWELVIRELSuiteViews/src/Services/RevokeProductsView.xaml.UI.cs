using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for RevokeProductsView.xaml
/// </summary>
[ViewExportAttribute(typeof(ISelectRevokeTransferLocationWizardItemUiContract), sortOrder: 19)]
[ExcludeFromCodeCoverage]
public partial class RevokeProductsView : AutomationUserControl
{
    /// <summary>
    /// constructor
    /// </summary>
    public RevokeProductsView()
    {
        // This view is exported under the revoke transfer location contract with a sortOrder of
        // 19, so it appears alongside the revoke transfer location view in that ordered set.
        InitializeComponent();
    }
}
