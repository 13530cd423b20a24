/*
 * Slides and fades a UIWindow in when its content first renders and out when it is closed. Setting
 * IsAnimationLocked to true hides the window and hooks ContentRendered. That handler starts the
 * opening storyboard and hooks Closing. The closing handler cancels the close, flags the window
 * content and plays the storyboard in reverse, then closes again once it completes. Each handler
 * removes itself, so each step runs once per hook.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class UIDialogAnimationBehaviours
    {
        /// <summary>
        /// Only a change to true on a UIWindow starts the sequence. Setting the property back to
        /// false undoes neither the hook nor the zero opacity.
        /// </summary>
        public static readonly DependencyProperty IsAnimationLockedProperty = DependencyProperty.RegisterAttached("IsAnimationLocked", typeof(bool), typeof(UIDialogAnimationBehaviours), new PropertyMetadata(false, delegate (DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UIWindow window = obj as UIWindow;
            if (window != null && (bool)args.NewValue)
            {
                window.Opacity = 0.0;
                window.ContentRendered += OnTargetLoading;
            }
        }));

        public static bool GetIsAnimationLocked(DependencyObject element)
        {
            return (bool)element.GetValue(IsAnimationLockedProperty);
        }

        public static void SetIsAnimationLocked(DependencyObject element, bool value)
        {
            element.SetValue(IsAnimationLockedProperty, value);
        }

        private static Storyboard CreateStoryBoard(DependencyObject window, Thickness fromPos, Thickness toPos, bool reverse = false)
        {
            Storyboard storyboard = new Storyboard();
            // Both animations share this 300 ms duration and cubic ease-out, so the fade and the
            // slide end together.
            Duration duration = new Duration(new TimeSpan(0, 0, 0, 0, 300));
            double fromOpacity = (reverse ? 1.0 : 0.0);
            double toOpacity = (reverse ? 0.0 : 1.0);
            
            DoubleAnimation opacityAnimation = new DoubleAnimation(fromOpacity, toOpacity, duration)
            {
                EasingFunction = new CubicEase
                {
                    EasingMode = EasingMode.EaseOut
                }
            };
            Storyboard.SetTarget(opacityAnimation, window);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(UIElement.OpacityProperty));
            storyboard.Children.Add(opacityAnimation);
            // Reverse swaps the margins as well as the opacity, so the closing run moves from
            // toPos back to fromPos while fading out.
            Thickness fromMargin = (reverse ? toPos : fromPos);
            Thickness toMargin = (reverse ? fromPos : toPos);
            ThicknessAnimation marginAnimation = new ThicknessAnimation(fromMargin, toMargin, duration)
            {
                EasingFunction = new CubicEase
                {
                    EasingMode = EasingMode.EaseOut
                }
            };
            Storyboard.SetTarget(marginAnimation, window);
            Storyboard.SetTargetProperty(marginAnimation, new PropertyPath(FrameworkElement.MarginProperty));
            storyboard.Children.Add(marginAnimation);
            return storyboard;
        }

        private static void OnTargetLoading(object sender, EventArgs e)
        {
            UIWindow window = sender as UIWindow;
            if (!(window == null))
            {
                window.ContentRendered -= OnTargetLoading;
                // Bottom minus Height is the top of the bounds, so this value is the bounds' top
                // plus the bottom margin. Example: bottom 500, height 200 and margin bottom 10
                // give a start top margin of 310.
                double startTop = window.ActualBounds.Bottom + window.Margin.Bottom - window.ActualBounds.Height;
                Thickness startMargin = new Thickness(window.Margin.Left, startTop, window.Margin.Right, window.Margin.Bottom);
                Storyboard storyboard = CreateStoryBoard(window, startMargin, window.Margin);
                window.Margin = startMargin;
                storyboard.Begin(window);
                // Hooked only after the opening animation begins, so a window closed before it
                // renders closes without the animation.
                window.Closing += OnTargetClosing;
            }
        }

        private static void OnTargetClosing(object sender, CancelEventArgs e)
        {
            UIWindow window = sender as UIWindow;
            if (window != null)
            {
                // The first close is cancelled so the animation can play. Removing this handler
                // lets the later Close call go through.
                e.Cancel = true;
                window.Closing -= OnTargetClosing;
                ((IInverseWindowDependency)window.Content).IsCloseAnimationActive = true;
                double y = window.ActualBounds.Bottom + window.Margin.Bottom - window.ActualBounds.Height;
                Thickness thickness = new Thickness(window.Margin.Left, y, window.Margin.Right, window.Margin.Bottom);
                Storyboard storyboard = CreateStoryBoard(window, thickness, window.Margin, reverse: true);
                storyboard.Completed += delegate
                {
                    ((IInverseWindowDependency)window.Content).IsCloseAnimationActive = false;
                    window.Close();
                };
                storyboard.Begin(window);
            }
        }
    }
}
