/*
 * Code-behind for the revoke preparation wizard page, exported under
 * IRevokePreparationWizardItemUiContract. After loading its markup, it scrolls
 * PreparationScrollViewer to the bottom whenever the toggle sending the event is checked.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for RevokePreparationView.xaml
/// </summary>
[ViewExportAttribute(typeof(IRevokePreparationWizardItemUiContract))]
[ExcludeFromCodeCoverage]
public partial class RevokePreparationView : AutomationUserControl
{
    /// <summary>Constructor</summary>
    public RevokePreparationView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The sender must be a UIToggleButton, because the cast throws for any other type.
    /// </summary>
    private void OnExpandViewChecked(object sender, RoutedEventArgs e)
    {
        bool? isChecked = ((UIToggleButton)sender).IsChecked;
        // A null or false IsChecked leaves the scroll position as it is; only true scrolls.
        if (isChecked is true)
        {
            PreparationScrollViewer.ScrollToBottom();
        }
    }
}
