using System;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Radio button of the control library, with an icon; base of <see cref="UIDropDownRadioButton"/>.
    /// </summary>
    public class UIRadioButton : RadioButton, IDisposable
    {
        /// <summary>
        /// Identifies the <see cref="Icon" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(UIIconBase), typeof(UIRadioButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        static UIRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIRadioButton), new FrameworkPropertyMetadata(typeof(UIRadioButton)));
        }

        /// <summary>
        /// Gets or sets the icon shown on the button.
        /// </summary>
        public UIIconBase Icon
        {
            get => (UIIconBase) GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// Performs cleanup, after control got removed from visual tree
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
