using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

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

        /// <summary>
        /// Identifies the <see cref="IsUpdateValidationOnLoad" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsUpdateValidationOnLoadProperty = DependencyProperty.Register(
            nameof(IsUpdateValidationOnLoad), typeof(bool), typeof(UITextBox), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="RightLabel" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty RightLabelProperty = DependencyProperty.Register(
            nameof(RightLabel), typeof(object), typeof(UITextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        static UITextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UITextBox), new FrameworkPropertyMetadata(typeof(UITextBox)));
        }

        public UITextBox()
        {
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Gets or sets whether the text is validated against its source once the box is loaded.
        /// </summary>
        public bool IsUpdateValidationOnLoad
        {
            get => (bool) GetValue(IsUpdateValidationOnLoadProperty);
            set => SetValue(IsUpdateValidationOnLoadProperty, value);
        }

        /// <summary>
        /// Gets or sets the label shown right of the text (a unit, for example).
        /// </summary>
        public object RightLabel
        {
            get => GetValue(RightLabelProperty);
            set => SetValue(RightLabelProperty, value);
        }

        /// <summary>
        /// Like <see cref="UINumericBox"/>: pushes a two-way text binding that validates through
        /// INotifyDataErrorInfo, so source validation runs for the text shown at load.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!IsUpdateValidationOnLoad)
            {
                return;
            }

            var bindingExpression = GetBindingExpression(TextProperty);
            if (bindingExpression != null &&
                (bindingExpression.ParentBinding.Mode == BindingMode.TwoWay || bindingExpression.ParentBinding.Mode == BindingMode.Default) &&
                bindingExpression.ParentBinding.ValidatesOnNotifyDataErrors)
            {
                bindingExpression.UpdateSource();
            }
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
