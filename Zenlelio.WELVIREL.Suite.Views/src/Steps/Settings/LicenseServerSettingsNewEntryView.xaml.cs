/*
 * Code-behind for the entry where a new license server name is typed; it forwards lost focus, the
 * Enter key and unloading to the data context's CleanupInput, passing false only for lost focus.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

using Key = System.Windows.Input.Key;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Settings;

/// <summary>
/// Interaction logic for LicenseServerSettingsNewEntryView.xaml
/// </summary>
[ExcludeFromCodeCoverage]
[ViewExport(typeof(ILicenseServerSettingsNewEntryUiContract))]
public partial class LicenseServerSettingsNewEntryView : AutomationUserControl
{
 public LicenseServerSettingsNewEntryView()
 {
 InitializeComponent();
 // The cast yields null when the DataContext lacks the contract, so nothing is called then.
 Unloaded += (_, _) => (DataContext as ILicenseServerSettingsNewEntryUiContract)?.CleanupInput(true);
 }

 private void OnNewServerLostFocus(object sender,
 RoutedEventArgs e)
 {
 ((sender as UITextBox)?.DataContext as ILicenseServerSettingsNewEntryUiContract)?.CleanupInput(false);
 }

 private void OnNewServerKeyUp(object sender,
 KeyEventArgs e)
 {
 // Any other key is ignored, so cleanup with true runs only on Enter.
 if (e.Key == Key.Enter)
 {
 ((sender as UITextBox)?.DataContext as ILicenseServerSettingsNewEntryUiContract)?.CleanupInput(true);
 }
 }

 private void OnPlusClick(object sender,
 RoutedEventArgs e)
 {
 // The plus button only moves focus into the text box.
 NewServerBox.Focus();
 }
}
