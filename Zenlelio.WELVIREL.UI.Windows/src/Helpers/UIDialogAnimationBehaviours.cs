using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Attached behaviour that fades and slides a UIWindow in once its content has rendered, and
    /// fades and slides it out when it is closed.
    /// </summary>
    internal static class UIDialogAnimationBehaviours
    {
        /// <summary>
        /// Only a change to true on a UIWindow has an effect; setting it back to false does not
        /// unhook anything.
        /// </summary>
        public static readonly DependencyProperty IsAnimationLockedProperty = DependencyProperty.RegisterAttached("IsAnimationLocked", typeof(bool), typeof(UIDialogAnimationBehaviours), new PropertyMetadata(false, delegate (DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UIWindow window = obj as UIWindow;
            if (window != null && (bool)args.NewValue)
            {
                // Starts the window invisible so it does not flash at full opacity before the
                // fade-in begins.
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

        /// <summary>
        /// Builds a 300 ms ease-out storyboard that animates opacity 0 to 1 and Margin fromPos to
        /// toPos; with reverse set, both run backwards, so the same positions serve for showing and
        /// closing.
        /// </summary>
        private static Storyboard CreateStoryBoard(DependencyObject window, Thickness fromPos, Thickness toPos, bool reverse = false)
        {
            Storyboard storyboard = new Storyboard();
            Duration duration = new Duration(new TimeSpan(0, 0, 0, 0, 300));
            double num = (reverse ? 1.0 : 0.0);
            double to = (reverse ? 0.0 : 1.0);
            
            DoubleAnimation obj = new DoubleAnimation(num, to, duration)
            {
                EasingFunction = new CubicEase
                {
                    EasingMode = EasingMode.EaseOut
                }
            };
            Storyboard.SetTarget(obj, window);
            Storyboard.SetTargetProperty(obj, new PropertyPath(UIElement.OpacityProperty));
            storyboard.Children.Add(obj);
            Thickness from = (reverse ? toPos : fromPos);
            Thickness to2 = (reverse ? fromPos : toPos);
            ThicknessAnimation obj2 = new ThicknessAnimation(from, to2, duration)
            {
                EasingFunction = new CubicEase
                {
                    EasingMode = EasingMode.EaseOut
                }
            };
            Storyboard.SetTarget(obj2, window);
            Storyboard.SetTargetProperty(obj2, new PropertyPath(FrameworkElement.MarginProperty));
            storyboard.Children.Add(obj2);
            return storyboard;
        }

        private static void OnTargetLoading(object sender, EventArgs e)
        {
            UIWindow uIWindow = sender as UIWindow;
            if (!(uIWindow == null))
            {
                // Unhooked first so the slide-in runs only once, even if content is rendered
                // again.
                uIWindow.ContentRendered -= OnTargetLoading;
                // Top margin that shifts the window down by its own height; for example, with a
                // bounds bottom of 500, a margin bottom of 10 and a height of 200, the top becomes
                // 310.
                double num = uIWindow.ActualBounds.Bottom + uIWindow.Margin.Bottom - uIWindow.ActualBounds.Height;
                Thickness thickness = new Thickness(uIWindow.Margin.Left, num, uIWindow.Margin.Right, uIWindow.Margin.Bottom);
                Storyboard storyboard = CreateStoryBoard(uIWindow, thickness, uIWindow.Margin);
                // The start margin is applied before Begin so the first frame already shows the
                // offset position.
                uIWindow.Margin = thickness;
                storyboard.Begin(uIWindow);
                // The closing hook is attached only after the show animation starts, so a window
                // that never rendered closes without animating.
                uIWindow.Closing += OnTargetClosing;
            }
        }

        private static void OnTargetClosing(object sender, CancelEventArgs e)
        {
            UIWindow window = sender as UIWindow;
            if (window != null)
            {
                // The first close is cancelled so the slide-out can play; the handler is removed
                // so the Close call in Completed goes through.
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
