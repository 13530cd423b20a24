/*
 * Code-behind for the import license wizard page. The attribute exports it under
 * IImportLicenseWizardItemUiContract without a region, and the constructor only loads its markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for ImportLicenseWizardItemView.xaml
/// </summary>
[ViewExportAttribute(typeof(IImportLicenseWizardItemUiContract))]
[ExcludeFromCodeCoverage]
public partial class ImportLicenseWizardItemView : AutomationUserControl
{
    /// <summary>
    /// Constructor
    /// </summary>
    public ImportLicenseWizardItemView()
    {
        // This creates the elements declared in the XAML, so it has to run before anything reads
        // them.
        InitializeComponent();
    }
}
