using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for EnterLicenseWizardItemView.xaml
/// </summary>
[ViewExportAttribute(typeof(IEnterLicenseWizardItemUiContract))]
[ExcludeFromCodeCoverage]
public partial class EnterLicenseWizardItemView : AutomationUserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EnterLicenseWizardItemView"/> class.
    /// </summary>
    public EnterLicenseWizardItemView()
    {
        // Loads the markup for this view, exported with no region: the page that hosts the
        // activation codes views of regions 14 and 15.
        InitializeComponent();
    }
}
