using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// UI class for the GenerateRequestFileView.
/// </summary>
[ViewExportAttribute(typeof(IGenerateRequestFileWizardItemUiContract))]
[ExcludeFromCodeCoverage]
public partial class GenerateRequestFileView : AutomationUserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GenerateRequestFileView"/> class.
    /// </summary>
    public GenerateRequestFileView()
    {
        // Builds the visual tree from XAML. There is no code-behind logic here, so behaviour comes
        // from the markup and its bindings to whatever backs the contract.
        InitializeComponent();
    }
}
