using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for SelectLicenseToRevoke.xaml
/// </summary>
[ViewExportAttribute(typeof(ISelectLicenseToRevokeWizardItemUiContract))]
[ExcludeFromCodeCoverage]
public partial class SelectLicenseToRevoke : AutomationUserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SelectLicenseToRevoke"/> class.
    /// </summary>
    public SelectLicenseToRevoke()
    {
        // Loads the markup for choosing which license to revoke online. The contract name uses
        // "UI" with a capital I, unlike the other contracts, and must be referenced exactly as
        // written.
        InitializeComponent();
    }
}
