/*
 * Code-behind for the software bundle item view registered under
 * IDialogSoftwareBundleItemUiContract. Besides building its XAML content and logging its creation,
 * it holds three event handlers that suppress default list and toggle behaviour. They stop
 * auto-scrolling of list items, stop Ctrl+click from deselecting an item, and stop the Space key
 * from toggling a button.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

using ListBox = Zenlelio.WELVIREL.UI.Windows.Controls.UIListBox;

namespace Zenlelio.WELVIREL.Suite.Views.Services.OpenProjectFileDialog;
/// <summary>Interaction logic for DialogSoftwareBundleItemView.xaml</summary>
[ViewExport(typeof(IDialogSoftwareBundleItemUiContract))]
[ExcludeFromCodeCoverage]
public partial class DialogSoftwareBundleItemView
{
    private readonly ILogger<DialogSoftwareBundleItemView> _Logger;

    [ImportingConstructor]
    public DialogSoftwareBundleItemView([Import] ILoggerFactory loggerFactory)
    {
        InitializeComponent();

        _Logger = new Logger<DialogSoftwareBundleItemView>(loggerFactory);
        _Logger.LogTrace("View is created");
    }

    /// <summary>
    /// Marking the request handled stops a focused or selected list item from scrolling its
    /// container to bring itself into view.
    /// </summary>
    private void OnListBoxItemRequestingBringIntoView(object sender, RequestBringIntoViewEventArgs e)
    {
        e.Handled = true;
    }

    private void OnListBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Only a click with exactly Control held is intercepted, because Ctrl+Shift does not equal
        // ModifierKeys.Control.
        if (Keyboard.Modifiers == ModifierKeys.Control)
        {
            // This walks up from the clicked visual to its enclosing ListBoxItem. When that item
            // is already selected, the event is swallowed so the Ctrl+click does not deselect it.
            if (ExtendedVisualTreeHelper.FindVisualParent((e.OriginalSource as DependencyObject)!, typeof(ListBoxItem)) is ListBoxItem { IsSelected: true })
            {
                e.Handled = true;
            }
        }
    }

    private void OnToggleButtonOnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Swallowing Space keeps the keyboard from toggling the button; mouse toggling is
        // unaffected.
        if (e is { Key: Key.Space })
        {
            e.Handled = true;
        }
    }
}
