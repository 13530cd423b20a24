using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for ExtendedActivationCodesView.xaml
/// </summary>
[ViewExportAttribute(typeof(IEnterLicenseWizardItemUiContract), ViewRegions.ENTER_LICENSE_EXTENDED_ACTIVATION_CODES_VIEW)]
[ExcludeFromCodeCoverage]
public partial class ExtendedActivationCodesView : AutomationUserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ExtendedActivationCodesView"/> class.
    /// </summary>
    public ExtendedActivationCodesView()
    {
        // Loads the markup for this view. It shares its contract with the plain activation codes
        // view (region 14) and is shown in region 15 (ENTER_LICENSE_EXTENDED_ACTIVATION_CODES_VIEW).
        InitializeComponent();
    }
}
