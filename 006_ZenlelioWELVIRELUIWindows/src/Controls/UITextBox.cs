using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Text box of the control library; shows <see cref="EmptyLabel"/> while it holds no text.
    /// </summary>
    public class UITextBox : TextBox
    {
        /// <summary>
        /// Margin of the text view inside the box (its template's content host); tables add it to align cell texts.
        /// </summary>
        internal static readonly Thickness _TextViewMargin = new Thickness(2, 0, 2, 0);

        /// <summary>
        /// Identifies the <see cref="EmptyLabel" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty EmptyLabelProperty = DependencyProperty.Register(
            nameof(EmptyLabel), typeof(string), typeof(UITextBox), new FrameworkPropertyMetadata(string.Empty));

        static UITextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UITextBox), new FrameworkPropertyMetadata(typeof(UITextBox)));
        }

        /// <summary>
        /// Gets or sets the text shown while the box is empty.
        /// </summary>
        public string EmptyLabel
        {
            get => (string) GetValue(EmptyLabelProperty);
            set => SetValue(EmptyLabelProperty, value);
        }
    }
}
