/*
 * A control holding one string, Text, with cleanup placed in the overridable OnUnloaded, which
 * runs on the Unloaded event or when Dispose is called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Element content written inside the tag in XAML sets Text.
    /// </summary>
    [ContentPropertyAttribute("Text")]
    public class UICueBar : Control, IDisposable
    {
        #region LayerDefault

        public enum LayerDefault : int
        {
            BgFill = 0,
            Txt = 1,
            Icn = 2,
            Indicator = 3
        }

        #endregion

        #region Spacing

        public enum Spacing
        {
            Margin
        }

        #endregion

        #region Text

        public static readonly DependencyProperty TextProperty;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        #endregion

        static UICueBar()
        {
            // The default is String.Empty, so Text reads as empty rather than null until it is
            // set.
            TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(UICueBar), new FrameworkPropertyMetadata(String.Empty));
        }

        public UICueBar()
        {
            Unloaded += OnUnloaded;
        }

        #region Methods

        /// <summary>
        /// This method is called when an Unloaded event occurs.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Releases all resources associated with this object.
        /// </summary>
        public void Dispose()
        {
            // Invoke runs synchronously on the control's dispatcher thread, so Dispose may be
            // called from another thread.
            Dispatcher?.Invoke(() =>
            {
                // Detaching first stops a later Unloaded event from running the cleanup again.
                Unloaded -= OnUnloaded;
                // The event arguments are null here, so overrides must not rely on e.
                OnUnloaded(this, null);
            });
        }

        #endregion
    }
}
