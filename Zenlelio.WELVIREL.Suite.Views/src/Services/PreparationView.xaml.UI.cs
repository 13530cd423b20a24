/*
 * Code-behind for the preparation wizard page, exported under IPreparationWizardItemUiContract.
 * Besides loading its markup, it has one toggle handler that scrolls PreparationScrollViewer to
 * its end when the toggle becomes checked.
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
/// Interaction logic for PreparationView.xaml
/// </summary>
[ViewExportAttribute(typeof(IPreparationWizardItemUiContract))]
[ExcludeFromCodeCoverage]
public partial class PreparationView : AutomationUserControl
{
    /// <summary>Constructor</summary>
    public PreparationView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The cast requires the sender to be a UIToggleButton; any other sender throws
    /// InvalidCastException.
    /// </summary>
    private void OnExpandViewChecked(object sender, RoutedEventArgs e)
    {
        bool? isChecked = ((UIToggleButton)sender).IsChecked;
        // IsChecked is nullable, so this pattern acts only on true and ignores both false and
        // null.
        if (isChecked is true)
        {
            PreparationScrollViewer.ScrollToBottom();
        }
    }
}
