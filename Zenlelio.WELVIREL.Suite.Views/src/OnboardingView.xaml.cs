/*
 * Hosts the paged onboarding flow and its keyboard handling. Escape runs the close command, Left
 * or Backspace runs back, and Right, Enter or Space runs next. Selecting a page indicator scrolls
 * the animated scroll viewer to that page. The key handler is attached to the hosting window on
 * Loaded and removed on Unloaded.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Controls;

using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views;

[ViewExport( typeof( IOnboardingUiContract ) )]
[ExcludeFromCodeCoverage]
public partial class OnboardingView
{
    private Window? _Window;
    private readonly ILogger<OnboardingView> _Logger;

    [ImportingConstructor]
    public OnboardingView( [ Import ] ILoggerFactory loggerFactory )
    {
        InitializeComponent();
        // The same handler is also attached to the hosting window on Loaded. Because preview
        // events tunnel from the window down, the window's handler marks the mapped keys handled
        // first.
        PreviewKeyDown += OnUserControlPreviewKeyDown;
        Loaded += ( _, _ ) =>
        {
            // Loaded can fire more than once; each time a fresh window subscription is made, and
            // OnUnloaded removes the last one.
            _Window = Window.GetWindow( this );
            if( _Window != null )
            {
                _Window.PreviewKeyDown += OnUserControlPreviewKeyDown;
            }

            // Focus moves to the view so key presses arrive while it is shown.
            Focus();
        };
        Unloaded += OnUnloaded;
        _Logger = new Logger<OnboardingView>( loggerFactory );
        _Logger.LogTrace("View is created");
    }

    private void OnUnloaded( object sender, RoutedEventArgs e )
    {
        if( _Window != null )
        {
            _Window.PreviewKeyDown -= OnUserControlPreviewKeyDown;
            _Window = null;
        }
    }

    private void OnUserControlPreviewKeyDown( object sender, KeyEventArgs e )
    {
        switch( e.Key )
        {
            case Key.Escape:
                // Assumes the close button always has a command bound.
                CloseButton.Command!.Execute( null );
                e.Handled = true;
                break;
            case Key.Left or Key.Back:
            {
                // The page count is passed as the command parameter.
                BackButton.Command?.Execute( PageIndicators.Items.Count );
                e.Handled = true;
            }
                break;
            case Key.Right or Key.Enter or Key.Space:
            {
                // Right and Space stop at the last page, but Enter still runs next there. Example:
                // with 4 pages and index 3, Right does nothing, while Enter executes
                // NextButton.Command.
                if (PageIndicators.SelectedIndex < PageIndicators.Items.Count - 1 || e.Key == Key.Enter)
                {
                    NextButton.Command?.Execute(PageIndicators.Items.Count);
                }

                // Marked handled even when no command ran, so the key does not reach other
                // elements.
                e.Handled = true;
            }
                break;
        }

        // The key-down arguments are passed to the base key-up handler for every key, handled or
        // not.
        base.OnKeyUp(e);
    }

    private void OnPageIndicatorSelectionChanged( object sender, SelectionChangedEventArgs e )
    {
        var index = (( UIListBox ) sender).SelectedIndex;

        // SelectedIndex is -1 when nothing is selected, and indicators beyond the page count have
        // no page to scroll to.
        if( index < 0 || index >= OnboardingPages.Items.Count )
        {
            return;
        }

        var container = ( FrameworkElement ) OnboardingPages.ItemContainerGenerator.ContainerFromIndex( index );

        // The container can be null when it has not been generated yet, in which case nothing
        // scrolls.
        if( container == null )
        {
            return;
        }

        // Get the position of the container relative to the ScrollViewer
        var position = container.TransformToAncestor( AnimatedScrollViewer )
            .Transform( new Point( AnimatedScrollViewer.HorizontalOffset, 0 ) );

        // The point (HorizontalOffset, 0) in container coordinates maps to the container's left
        // edge plus the current offset. Example: an offset of 300 and a container 200 pixels into
        // the viewport give 500, the absolute scroll position.
        var offset = position.X;

        // Scroll to the calculated offset
        AnimatedScrollViewer.ScrollToHorizontalOffsetWithAnimation(offset);
    }

    private void OnScrollViewerMouseWheel( object sender, MouseWheelEventArgs e )
    {
        // Swallows the wheel so pages change only through the indicators and keys.
        e.Handled = true;
    }

    private void OnPreviewGotKeyboardFocus( object sender, KeyboardFocusChangedEventArgs e )
    {
        // Handling the preview event cancels the keyboard focus change on the element where it is
        // wired.
        e.Handled = true;
    }

    private void OnPreviewKeyDown( object sender, KeyEventArgs e )
    {
        // Swallows key presses at the element where it is wired.
        e.Handled = true;
    }
}
