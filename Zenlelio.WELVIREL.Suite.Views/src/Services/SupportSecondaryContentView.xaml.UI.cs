using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for SupportSecondaryContentView.xaml
/// </summary>
[ViewExportAttribute(typeof(ISupportSecondaryContentUiContract))]
[ExcludeFromCodeCoverage]
public partial class SupportSecondaryContentView : AutomationUserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SupportSecondaryContentView"/> class.
    /// </summary>
    public SupportSecondaryContentView()
    {
        // Loads the markup for the support secondary content. It is exported under its own
        // contract, separate from any single wizard page.
        InitializeComponent();
    }
}
