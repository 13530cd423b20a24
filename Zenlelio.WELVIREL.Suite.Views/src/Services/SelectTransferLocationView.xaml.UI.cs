/*
 * Code-behind for the transfer location view, exported under
 * ISelectActivateTransferLocationWizardItemUiContract with no region. Its only work is loading its
 * XAML markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for SelectTransferLocationView.xaml
/// </summary>
[ViewExportAttribute(typeof(ISelectActivateTransferLocationWizardItemUiContract))]
[ExcludeFromCodeCoverage]
public partial class SelectTransferLocationView : AutomationUserControl
{
    /// <summary>
    /// constructor
    /// </summary>
    public SelectTransferLocationView()
    {
        // This must run before any code reads the elements that the XAML names.
        InitializeComponent();
    }
}
