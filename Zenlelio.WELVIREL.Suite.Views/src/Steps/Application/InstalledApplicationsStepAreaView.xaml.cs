/*
 * Code-behind for the installed applications step area. When the DataContext changes, it removes
 * the scroll callback from the old view model and gives the new one a ScrollToTopFunc that scrolls
 * SoftwareScrollViewer to the top. A selection-change handler scrolls the chosen list item into
 * view and then clears the view model's SelectedItem.
 */
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for InstalledApplicationsStepAreaView.xaml
    /// </summary>
    [ViewExport(typeof(IInstalledApplicationsStepAreaUiContract))]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class InstalledApplicationsStepAreaView : AutomationUserControl
    {
        public InstalledApplicationsStepAreaView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Called when [data context changed].
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing the old view model's callback stops it from scrolling this view, or holding
            // a reference to it, after it has been replaced.
            if (e.OldValue is IInstalledApplicationsStepAreaUiContractInverse oldViewModel)
            {
                oldViewModel.ScrollToTopFunc = null;
            }

            if (e.NewValue is IInstalledApplicationsStepAreaUiContractInverse newViewModel)
            {
                newViewModel.ScrollToTopFunc = () =>
                {
                    // Dispatcher.Invoke lets the view model call this from any thread, since
                    // ScrollToTop has to run on the UI thread.
                    Dispatcher.Invoke(() => { SoftwareScrollViewer.ScrollToTop(); });
                };
            }
        }

        /// <summary>
        /// Called when [selection changed].
        /// </summary>
        private void ListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox?.SelectedItem == null)
            {
                // A null selection, or a sender that is not a ListBox, is marked handled and
                // nothing is scrolled.
                e.Handled = true;
                return;
            }

            // Scrolling happens before SelectedItem is reset below, while listBox.SelectedItem
            // still holds the chosen item.
            listBox.ScrollIntoView(listBox.SelectedItem);
            if (listBox.DataContext is IInstalledApplicationsStepAreaUiContract viewModel)
            {
                // The view model is matched on IInstalledApplicationsStepAreaUiContract here, not
                // on the inverse contract used for the scroll callback.
                viewModel.SelectedItem = null;
            }
        }
    }
}
