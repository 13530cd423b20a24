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
        // Loads the markup for this view. The export gives no sortOrder, so its place among the
        // other enter-license wizard items falls to whatever default the export attribute uses.
        InitializeComponent();
    }
}
