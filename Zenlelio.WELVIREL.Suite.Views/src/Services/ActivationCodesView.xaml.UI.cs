using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for ActivationCodesView.xaml
/// </summary>
[ViewExportAttribute(typeof(IEnterLicenseWizardItemUiContract), ViewRegions.ENTER_LICENSE_ACTIVATION_CODES_VIEW)]
[ExcludeFromCodeCoverage]
public partial class ActivationCodesView : AutomationUserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ActivationCodesView"/> class.
    /// </summary>
    public ActivationCodesView()
    {
        // Builds the visual tree from the XAML; it must run before any code that touches named
        // elements. Region 14 (ViewRegions.ENTER_LICENSE_ACTIVATION_CODES_VIEW) of the enter-license
        // page; the extended codes view takes region 15.
        InitializeComponent();
    }
}
