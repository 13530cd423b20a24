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
        // Loads the markup. No sortOrder is given, so this view's order relative to the products
        // view, which uses 19, depends on the attribute's default.
        InitializeComponent();
    }
}
