/*
 * A Separator with its own Orientation property and default style. It also has an overridable
 * OnUnloaded hook that runs on each Unloaded event and once more from Dispose.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UISeparator : Separator, IDisposable
    {
        public enum LayerDefault
        {
            BgFill
        }

        public enum Spacing
        {
            MarginVertical,
            MarginHorizontal
        }

        public static readonly DependencyProperty OrientationProperty;

        /// <summary>
        /// Defines orientation.
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Defines orientation.")]
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        static UISeparator()
        {
            // Orientation defaults to Horizontal. AffectsMeasure makes a change trigger a new
            // measure pass.
            OrientationProperty = DependencyProperty.Register(
                nameof(Orientation),
                typeof(Orientation),
                typeof(UISeparator),
                new FrameworkPropertyMetadata(
                    Orientation.Horizontal,
                    FrameworkPropertyMetadataOptions.AffectsMeasure
                )
            );

            // Points the default style lookup at a style keyed by UISeparator instead of the
            // Separator style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UISeparator),
                        new FrameworkPropertyMetadata(typeof(UISeparator)));
        }

        public UISeparator()
        {
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Overrides must accept null event arguments, because Dispose calls this directly. They
        /// may also run twice if the control was unloaded before Dispose.
        /// </summary>
        protected virtual void OnUnloaded( object sender, RoutedEventArgs e )
        {
            ;
        }

        public void Dispose()
        {
            // Invoke blocks until the delegate has run on the dispatcher thread, so Dispose may be
            // called from another thread. The handler is removed first, so no later Unloaded event
            // reaches the hook.
            Dispatcher?.Invoke( new Action( () => {
                Unloaded -= OnUnloaded;
                OnUnloaded( this, null );
            } ) );
        }
    }
}
