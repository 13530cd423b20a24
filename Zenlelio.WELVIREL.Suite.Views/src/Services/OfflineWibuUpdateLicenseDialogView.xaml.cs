/*
 * Code-behind for the offline Wibu license update dialog, exported under its UI contract; besides
 * loading the XAML, it scrolls the preparation area to the bottom when an expand toggle is
 * checked.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    [ViewExport(typeof(IOfflineWibuUpdateLicenseDialogUiContract))]
    [ExcludeFromCodeCoverage]
    public partial class OfflineWibuUpdateLicenseDialogView : AutomationUserControl
    {
        public OfflineWibuUpdateLicenseDialogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// IsChecked is a nullable bool, so only true scrolls; unchecking the toggle or an
        /// indeterminate state leaves the scroll position unchanged.
        /// </summary>
        private void OnExpandViewChecked(object sender, RoutedEventArgs e)
        {
            if (((UIToggleButton)sender).IsChecked is true)
            {
                PreparationScrollViewer.ScrollToBottom();
            }
        }
    }
}
