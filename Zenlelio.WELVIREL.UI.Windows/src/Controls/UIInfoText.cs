/*
 * A WPF control whose XAML content is taken as its Text string, with an internal size setting that
 * defaults to Small. Dispose runs synchronously on the control's dispatcher, detaches the Unloaded
 * handler and then calls the virtual OnUnloaded directly, so any cleanup an override puts there
 * also runs when the control is disposed without being unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Markup written between the control's tags is assigned to Text rather than to a child
    /// element.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class UIInfoText : Control, IDisposable
    {
        internal static readonly DependencyProperty SizeProperty = DependencyProperty.Register(nameof(Size), typeof(EUIInfoTextSizes), typeof(UIInfoText), new PropertyMetadata(EUIInfoTextSizes.Small));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(UIInfoText), new FrameworkPropertyMetadata(string.Empty));

        internal EUIInfoTextSizes Size { get => (EUIInfoTextSizes)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public UIInfoText() 
        {
            Unloaded += OnUnloaded;
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        public void Dispose()
        {
            Dispatcher?.Invoke(() =>
            {
                Unloaded -= OnUnloaded;
                // Overrides receive null event args on this path and may already have run once
                // from a real Unloaded event.
                OnUnloaded(this, null);
            });
        }

        public enum LayerDefault
        {
            Txt,
            TxtMedium,
        }

        public enum Spacing
        {
            Margin,
        }
    }
}
