using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Bar of <see cref="UINavigationBarItem"/>s. Items are as wide as the <see cref="Spacing.ExpandedWidth"/>
    /// spacing layer allows, unless the bar sets a <see cref="CustomWidth"/>.
    /// </summary>
    public class UINavigationBar : ItemsControl
    {
        /// <summary>
        /// Spacing layers of the bar.
        /// </summary>
        public enum Spacing
        {
            ExpandedWidth
        }

        /// <summary>
        /// Identifies the <see cref="CustomWidth" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomWidthProperty = DependencyProperty.Register(
            nameof(CustomWidth), typeof(double), typeof(UINavigationBar),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

        static UINavigationBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UINavigationBar), new FrameworkPropertyMetadata(typeof(UINavigationBar)));
        }

        /// <summary>
        /// Gets or sets the maximal width of the items; NaN (default) takes the expanded width of the theme.
        /// </summary>
        [Category("UI")]
        public double CustomWidth
        {
            get => (double) GetValue(CustomWidthProperty);
            set => SetValue(CustomWidthProperty, value);
        }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is UINavigationBarItem;

        protected override DependencyObject GetContainerForItemOverride() => new UINavigationBarItem();
    }
}
