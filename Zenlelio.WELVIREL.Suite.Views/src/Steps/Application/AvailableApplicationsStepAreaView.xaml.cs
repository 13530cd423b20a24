/*
 * Keeps a vertically scrolling software list and the ProductNamesListBox entry list in sync in
 * both directions. On each scroll, the menu grid is resized between 64 and 140 pixels. A detection
 * line slides from just under the menu toward the viewer bottom as the list scrolls, and the item
 * it hits becomes the selected list box entry. Clicking an entry, or selecting one another way,
 * scrolls the list so the matching item meets that line, while the wheel over the list box is
 * passed to the viewer. The shared _LockListBoxOnSelectionChanged flag keeps selections made by
 * this code from triggering another scroll, and a highlight rectangle animates between entries.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application;
/// <summary>
/// The view that contains the list of applications and the list of categories.
/// </summary>
[ViewExport(typeof(IAvailableApplicationsStepAreaUiContract))]
[ExcludeFromCodeCoverage]
public partial class AvailableApplicationsStepAreaView : AutomationUserControl
{
    ////////////////////////////////////////////////////////////////
    // constants

    public const double MIN_SOFTWARE_LIST_HEIGHT = 64d;

    /// <summary>
    /// MIN_SOFTWARE_LIST_HEIGHT and this value bound the menu grid height set on each scroll. This
    /// value is also the items control's top margin while the scroll bar shows.
    /// </summary>
    public const double MAX_SOFTWARE_LIST_HEIGHT = 140d;

    ////////////////////////////////////////////////////////////////
    // constants

    private const double _DISTANCE_TO_TOP = 40d;
    /// <summary>
    /// _DISTANCE_TO_TOP is the gap between the menu bottom and the detection line at offset 0. This
    /// value is the gap kept above the viewer's bottom edge.
    /// </summary>
    private const double _DISTANCE_TO_BOTTOM = 5d;

    /// <summary>
    /// FindRootItemControl stops at the ContentControl ancestor that carries this name.
    /// </summary>
    private const string _ROOT_CONTENT_CONTROL_NAME = "PART_RootContentControl";

    ////////////////////////////////////////////////////////////////
    // private methods

    /// <summary>
    /// Searches for the root content control starting from the <paramref name="reference"/>.
    /// </summary>
    /// <param name="reference">The reference that starts searching for the root.</param>
    /// <returns>The root content control if any is found; otherwise null.</returns>
    private static ContentControl? FindRootItemControl(DependencyObject? reference)
    {
        var result = ExtendedVisualTreeHelper.FindVisualParent(reference, typeof(ContentControl)) as ContentControl;
        // Nested ContentControls inside an item are climbed past, so a hit deep in an item maps to
        // the outer control whose DataContext is the item itself.
        while (result is not null && result.Name != _ROOT_CONTENT_CONTROL_NAME)
        {
            result = ExtendedVisualTreeHelper.FindVisualParent(result, typeof(ContentControl)) as ContentControl;
        }

        return result;
    }

    ////////////////////////////////////////////////////////////////
    // private members

    // Note: This lock flag prevents that the OnSelectionChanged event triggers other events
    private bool _LockListBoxOnSelectionChanged;

    ////////////////////////////////////////////////////////////////
    // construction and destruction

    public AvailableApplicationsStepAreaView()
    {
        this.InitializeComponent();

        // LayoutUpdated fires after every layout pass, so the items control's margin follows
        // scroll bar visibility as it changes.
        this.LayoutUpdated += OnLayoutUpdated;
        this.Loaded += OnLoaded;
        this.DataContextChanged += OnDataContextChanged;
    }

    ////////////////////////////////////////////////////////////////
    // implementation of workflow

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is IAvailableApplicationsStepAreaUiContractInverse oldVM)
        {
            // Detaches the scroll callback from the previous view model so it no longer reaches
            // into this view.
            oldVM.ScrollToTopFunc = null;
        }

        if (e.NewValue is IAvailableApplicationsStepAreaUiContractInverse newVM)
        {
            newVM.ScrollToTopFunc = () =>
            {
                // Dispatcher.Invoke lets the view model call the callback from any thread,
                // blocking until the viewer has scrolled to the top.
                this.Dispatcher.Invoke(() =>
                {
                    this.SoftwareScrollViewer.ScrollToTop();
                });
            };
        }
    }

    /// <summary>
    /// OnScrollValueChanged ignores both arguments, so calling it with nulls is enough to size the
    /// grid and pick the entry for the initial offset.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Note: This is needed to have the correct grid size for the software list and the category list
        OnScrollValueChanged(this.SoftwareScrollViewer, null!);
    }

    private void OnLayoutUpdated(object? sender, EventArgs e)
    {
        // A visible scroll bar gives the items control a top margin equal to the full 140-pixel
        // menu height; otherwise the margin is removed.
        this.SoftwareItemsControl.Margin = this.SoftwareScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible
            ? new Thickness(0d, MAX_SOFTWARE_LIST_HEIGHT, 0d, 0d)
            : new Thickness(0d);
    }

    private static (double distanceToMenu, double distanceToBottom, double factor, double menuDisplayedHeight) CalculateItemDetectionRange(double verticalOffset, double scrollableHeight, double scrollViewerHeight)
    {
        var rest = MAX_SOFTWARE_LIST_HEIGHT - verticalOffset;
        // The menu shrinks as the list scrolls. At offset 0, rest is 140 and the height is 140; at
        // offset 50 it is 90; from offset 76 on it stays at 64.
        var menuDisplayedHeight = System.Math.Min(MAX_SOFTWARE_LIST_HEIGHT, System.Math.Max(MIN_SOFTWARE_LIST_HEIGHT, rest));

        var distanceToMenu = menuDisplayedHeight + _DISTANCE_TO_TOP;
        var distanceToBottom = scrollViewerHeight - _DISTANCE_TO_BOTTOM;
        // Example: viewer height 600, scrollable height 1000, offset 0 gives distanceToMenu 180,
        // distanceToBottom 595 and factor 415/1000 = 0.415. Max(1, ...) avoids dividing by zero
        // when nothing can scroll, and Max(0, ...) keeps factor from going negative in a short
        // viewer.
        var factor = System.Math.Max(0, (distanceToBottom - distanceToMenu)) / System.Math.Max(1, scrollableHeight);

        return (distanceToMenu, distanceToBottom, factor, menuDisplayedHeight);
    }

    private static (double menuDisplayedHeight, double newDistanceToTop, double newVerticalOffset, double distanceToMenu, double distanceToBottom, double factor) CalculateScrollPositionForItem(double verticalOffset, double scrollableHeight, double scrollViewerHeight)
    {
        var (distanceToMenu, distanceToBottom, factor, menuDisplayedHeight) = CalculateItemDetectionRange(verticalOffset, scrollableHeight, scrollViewerHeight);

        // The detection line moves down by factor for each scrolled pixel. Using the numbers above
        // at offset 1000, the menu is 64, distanceToMenu 104 and factor 0.491, so the line sits at
        // 104 + 491 = 595, which equals distanceToBottom.
        var newDistanceToTop = distanceToMenu + factor * verticalOffset;
        // Converts the line's viewer position to items-control coordinates by adding the offset
        // and removing the same 140 used as the top margin; offset 0 gives 0 + 180 - 140 = 40.
        var newVerticalOffset = verticalOffset + newDistanceToTop - MAX_SOFTWARE_LIST_HEIGHT;

        return (menuDisplayedHeight, newDistanceToTop, newVerticalOffset, distanceToMenu, distanceToBottom, factor);
    }

    private void OnScrollValueChanged(object _1, ScrollChangedEventArgs _2)
    {
        // The lock covers the programmatic SelectedIndex change below, so the selection handler
        // does not scroll back in response.
        _LockListBoxOnSelectionChanged = true;

        var (menuDisplayedHeight, newDistanceToTop, newVerticalOffset, _, _, _) = CalculateScrollPositionForItem(this.SoftwareScrollViewer.VerticalOffset, this.SoftwareScrollViewer.ScrollableHeight, this.SoftwareScrollViewer.ActualHeight);

        this.SoftwareGrid.Height = menuDisplayedHeight;

        // Hit-tests at half the grid's width on the detection line. When nothing is hit, or no
        // root item control is found, the selection stays unchanged.
        var x = this.SoftwareGrid.ActualWidth / 2;
        var y = newVerticalOffset;
        var match = System.Windows.Media.VisualTreeHelper.HitTest(this.SoftwareItemsControl, new System.Windows.Point(x, y));
        var hitTestResult = match?.VisualHit;
        if (hitTestResult is not null)
        {
            var rootItemControl = FindRootItemControl(hitTestResult);
            if (rootItemControl is not null)
            {
                // The root control's DataContext maps back to its software container and index.
                // That index is applied to the list box, so both lists must list their items in
                // the same order.
                var item = this.SoftwareItemsControl.ItemContainerGenerator.ContainerFromItem(rootItemControl.DataContext);

                if (item is not null)
                {
                    var newSelectedIndex = this.SoftwareItemsControl.ItemContainerGenerator.IndexFromContainer(item);
                    var oldSelectedIndex = this.ProductNamesListBox.SelectedIndex;
                    this.ProductNamesListBox.SelectedIndex = newSelectedIndex;

                    AnimateRectToSelectedItem(oldSelectedIndex, newSelectedIndex);
                }
            }
        }

        _LockListBoxOnSelectionChanged = false;
    }

    private void OnProductNamesListBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        _LockListBoxOnSelectionChanged = true;

        var listboxItem = ExtendedVisualTreeHelper.FindVisualParent(e.OriginalSource as DependencyObject, typeof(ListBoxItem)) as ListBoxItem;
        if (listboxItem is not null)
        {
            // Marking the click handled keeps the list box from selecting the entry itself; the
            // click only scrolls the software list.
            e.Handled = true;
            ScrollToItem(listboxItem);
        }

        _LockListBoxOnSelectionChanged = false;
    }

    private void ScrollToItem(ListBoxItem listboxItem)
    {
        // The list box item's Content is the data item shared with the software list, which
        // locates the matching container.
        var item = (FrameworkElement)this.SoftwareItemsControl.ItemContainerGenerator.ContainerFromItem(listboxItem.Content);
        
        var (menuDisplayedHeight, newDistanceToTop, _, distanceToMenu, _, factor) = CalculateScrollPositionForItem(this.SoftwareScrollViewer.VerticalOffset, this.SoftwareScrollViewer.ScrollableHeight, this.SoftwareScrollViewer.ActualHeight);

        // Skip till the item top is on the same height as the menu
        var relativePositionToScrollViewer = item.TransformToAncestor(this.SoftwareScrollViewer);
        // Algebraically, the numerator reduces to the item's current top in the viewer minus 64
        // minus factor times the offset. Dividing by factor + 1 accounts for the line moving down
        // factor pixels while the item moves up one per scrolled pixel. For example, top 500,
        // offset 0 and factor 0.415 give (500 - 64) / 1.415, which truncates to 308.
        var skipPixels = (int)((relativePositionToScrollViewer.Transform(new System.Windows.Point(0, 0)).Y + (distanceToMenu - (MIN_SOFTWARE_LIST_HEIGHT + _DISTANCE_TO_TOP)) - (newDistanceToTop - _DISTANCE_TO_TOP)) / (factor + 1));

        // Check end of list after skipping pixels
        var newTargetPosition = this.SoftwareScrollViewer.VerticalOffset + skipPixels;
        // isDown is true exactly when skipPixels is positive.
        var isDown = newTargetPosition > this.SoftwareScrollViewer.VerticalOffset;
        var (_, newDistanceToTop2, _, _, _, _) = CalculateScrollPositionForItem(newTargetPosition, this.SoftwareScrollViewer.ScrollableHeight, this.SoftwareScrollViewer.ActualHeight);

        // This is positive when the item's height plus the detection line's position at the target
        // offset exceeds the viewer height.
        var itemNewPositionBehindMainMenu = item.ActualHeight + newDistanceToTop2 - this.SoftwareScrollViewer.ActualHeight;
        if (itemNewPositionBehindMainMenu > 0)
        {
            // The item's transform applied to the current offset, minus 40, gives the limit used
            // to cap the extra scroll.
            var maxScrollTillTop = relativePositionToScrollViewer.Transform(new System.Windows.Point(0, this.SoftwareScrollViewer.VerticalOffset)).Y - _DISTANCE_TO_TOP;
            newTargetPosition = newTargetPosition + itemNewPositionBehindMainMenu;

            // Scrolling down, the extra distance is capped at that limit. Scrolling up, the limit
            // replaces the target only when the item is taller than the space below the menu.
            newTargetPosition = isDown
                ? System.Math.Min(maxScrollTillTop, newTargetPosition)
                : item.ActualHeight > this.SoftwareScrollViewer.ActualHeight - menuDisplayedHeight
                    ? maxScrollTillTop
                    : newTargetPosition;
        }

        // Adjustments for clicking in the middle of the menu item
        var correctedTargetOffset = isDown
            ? newTargetPosition + factor
            : newTargetPosition - factor;

        this.SoftwareScrollViewer.ScrollToVerticalOffsetWithAnimation(correctedTargetOffset);
    }

    private void AnimateRectToSelectedItem(int oldIndex, int newIndex)
    {

        // Nothing is animated when the named rectangle is absent.
        if (this.AnimationRectangle is null) return;

        // An index of -1 means no selection, so the highlight collapses to zero width and zero
        // margin.
        if (newIndex == -1)
        {
            this.AnimationRectangle.Width = 0;
            this.AnimationRectangle.Margin = new Thickness(0);
            return;
        }
        
        // Deferred at Loaded priority so that container widths and positions are read after
        // pending layout work rather than at the time of the call.
        this.Dispatcher.InvokeAsync(() =>
        {
            var newItem = (FrameworkElement)this.ProductNamesListBox.ItemContainerGenerator.ContainerFromIndex(newIndex);
            if (newItem is not null)
            {
                var newItemWidth = newItem.ActualWidth;
                var newItemActualPosition = newItem.TransformToAncestor(this.MenuGrid).Transform(new System.Windows.Point(0, 0));
                var newItemXPosition = newItemActualPosition.X;
                
                // With no previous selection, the highlight jumps straight to the new entry
                // instead of animating.
                if (oldIndex == -1)
                {
                    this.AnimationRectangle.Width = newItemWidth;
                    this.AnimationContainer.Margin = new Thickness(newItemXPosition, this.AnimationRectangle.Margin.Top, this.AnimationRectangle.Margin.Right, this.AnimationRectangle.Margin.Bottom);
                    return;
                }
                var oldItem = (FrameworkElement)this.ProductNamesListBox.ItemContainerGenerator.ContainerFromIndex(oldIndex);
                
                var oldItemWidth = oldItem.ActualWidth;
                var oldItemActualPosition = oldItem.TransformToAncestor(this.MenuGrid).Transform(new System.Windows.Point(0, 0));
                var oldItemXPosition = oldItemActualPosition.X;

                var animationContainerMargin = this.AnimationContainer.Margin;

                // Each call flips the execution state of both targets. From and To are swapped in
                // the Backward branch, so the old and new entries sit at opposite ends of each
                // animation whichever way the state flips.
                if (UITargetAnimationBehaviours.GetExecutionState(this.AnimationRectangle) == EUIAnimationBehavioursExecutionState.Forward)
                {
                    UIDoubleAnimationBehaviours.SetFrom(this.AnimationRectangle, newItemWidth);
                    UIDoubleAnimationBehaviours.SetTo(this.AnimationRectangle, oldItemWidth);
                    UITargetAnimationBehaviours.SetExecutionState(this.AnimationRectangle, EUIAnimationBehavioursExecutionState.Backward);
                    UIThicknessAnimationBehaviours.SetFrom(this.AnimationContainer, new Thickness(newItemXPosition, animationContainerMargin.Top, animationContainerMargin.Right, animationContainerMargin.Bottom));
                    UIThicknessAnimationBehaviours.SetTo(this.AnimationContainer, new Thickness(oldItemXPosition, animationContainerMargin.Top, animationContainerMargin.Right, animationContainerMargin.Bottom));
                    UITargetAnimationBehaviours.SetExecutionState(this.AnimationContainer, EUIAnimationBehavioursExecutionState.Backward);

                }
                else
                {
                    UIDoubleAnimationBehaviours.SetFrom(this.AnimationRectangle, oldItemWidth);
                    UIDoubleAnimationBehaviours.SetTo(this.AnimationRectangle, newItemWidth);
                    UITargetAnimationBehaviours.SetExecutionState(this.AnimationRectangle, EUIAnimationBehavioursExecutionState.Forward);
                    UIThicknessAnimationBehaviours.SetFrom(this.AnimationContainer, new Thickness(oldItemXPosition, animationContainerMargin.Top, animationContainerMargin.Right, animationContainerMargin.Bottom));
                    UIThicknessAnimationBehaviours.SetTo(this.AnimationContainer, new Thickness(newItemXPosition, animationContainerMargin.Top, animationContainerMargin.Right, animationContainerMargin.Bottom));
                    UITargetAnimationBehaviours.SetExecutionState(this.AnimationContainer, EUIAnimationBehavioursExecutionState.Forward);
                }
            }
        }, System.Windows.Threading.DispatcherPriority.Loaded);
    }

    private void ProductNamesListBox_OnMouseWheel(object sender, MouseWheelEventArgs e)
    {
        _LockListBoxOnSelectionChanged = true;

        // Unless a Shift key is held, the same event args are re-raised on the software viewer, so
        // wheeling over the list box scrolls the software list.
        if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
        {
            this.SoftwareScrollViewer.RaiseEvent(e);
        }
        

        _LockListBoxOnSelectionChanged = false;
    }

    private void ProductNamesListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // This runs only for selections made outside the locked handlers, such as keyboard
        // navigation, and turns each one into a scroll to the matching item.
        if (!_LockListBoxOnSelectionChanged)
        {
            e.Handled = true;

            var listBox = (ListBox)sender;
            // Only realized ListBoxItems are searched; when none has the selected item as its
            // DataContext, nothing scrolls.
            var listboxItem = ExtendedVisualTreeHelper.FindVisualChildren<ListBoxItem>(listBox).FirstOrDefault(item => item.DataContext == listBox.SelectedItem);
            if (listboxItem is null)
            {
                return;
            }

            ScrollToItem(listboxItem);
        }
    }
}
