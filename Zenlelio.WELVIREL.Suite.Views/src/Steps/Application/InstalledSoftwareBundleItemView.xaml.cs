/*
 * Code-behind for a view that ViewExport pairs with IInstalledSoftwareBundleItemUiContract and the
 * INSTALLED_ITEMS region, built by MEF through its importing constructor. Its handlers stop list
 * items from scrolling into view, keep selected items selected on a Ctrl-click, and stop Space
 * from reaching a toggle button.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application
{
    /// <summary>
    /// Interaction logic for <see cref="InstalledSoftwareBundleItemView"/>.xaml
    /// </summary>
    [ViewExport(typeof(IInstalledSoftwareBundleItemUiContract), ViewRegions.INSTALLED_ITEMS)]
    [ExcludeFromCodeCoverage]
    public partial class InstalledSoftwareBundleItemView : AutomationUserControl
    {
        #region Fields

        private readonly ILogger<InstalledSoftwareBundleItemView> _Logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InstalledSoftwareBundleItemView"/> class.
        /// </summary>
        /// <param name="loggerFactory">The logger factory.</param>
        [ImportingConstructor]
        public InstalledSoftwareBundleItemView(
            [Import] ILoggerFactory loggerFactory)
        {
            // Loads the markup first, so the trace message below is written only if loading
            // succeeds.
            InitializeComponent();

            _Logger = new Logger<InstalledSoftwareBundleItemView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        #endregion

        #region Event handler

        private void OnListBoxItemRequestingBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Stops the request from reaching an enclosing scroll viewer, so selecting or focusing
            // an item does not scroll the list.
            e.Handled = true;
        }

        private void OnListBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // This is an exact match, so a Ctrl+Shift click or a plain click selects as usual.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Don't change selection state of an item if Ctrl is pressed
                ListBoxItem listBoxItem = ExtendedVisualTreeHelper.FindVisualParent(e.OriginalSource as DependencyObject, typeof(ListBoxItem), false) as ListBoxItem;
                // The result is null when no ListBoxItem encloses the click. A Ctrl-click on an
                // unselected item is not handled here, so it still selects that item.
                if (listBoxItem is { IsSelected: true })
                {
                    // This will leave items as selected
                    e.Handled = true;
                }
            }
        }

        private void OnToggleButtonOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                // Handled in the preview phase, so Space never reaches the toggle button's own key
                // handling. Other keys pass on unchanged.
                e.Handled = true;
            }
        }

        #endregion
    }
}
