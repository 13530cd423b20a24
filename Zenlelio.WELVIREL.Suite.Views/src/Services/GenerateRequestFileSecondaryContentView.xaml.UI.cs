using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for GenerateRequestFileSecondaryContentView.xaml
/// </summary>
[ViewExportAttribute(typeof(IGenerateRequestFileSecondaryContentUiContract))]
[ExcludeFromCodeCoverage]
public partial class GenerateRequestFileSecondaryContentView : AutomationUserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GenerateRequestFileSecondaryContentView"/> class.
    /// </summary>
    public GenerateRequestFileSecondaryContentView()
    {
        // Loads the markup for the secondary content shown beside the request file page. This view
        // is exported under its own secondary content contract, not under a wizard item contract.
        InitializeComponent();
    }
}
