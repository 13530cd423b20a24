/*
 * A ListBoxItem container with an Icon property; UIListBox creates it for items implementing
 * IUIListBoxIconItem. Icon changes redraw the item, and coercion turns null into
 * UIIconBase.NoType, so Icon never reads as null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UIListBoxIconItem : ListBoxItem
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(UIIconBase), typeof(UIListBoxIconItem), new FrameworkPropertyMetadata(UIIconBase.NoType, FrameworkPropertyMetadataOptions.AffectsRender, null, (o, value) => ((UIListBoxIconItem)o).CoerceIcon((UIIconBase)value)));

        public UIIconBase Icon { get => (UIIconBase)GetValue(IconProperty); set => SetValue(IconProperty, value); }

        static UIListBoxIconItem()
        {
            // The following line is required for the association of this Control Style with this Control Type
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIListBoxIconItem), new FrameworkPropertyMetadata(typeof(UIListBoxIconItem)));
        }

        /// <summary>
        /// Runs on every set or coercion, including when a binding falls back to null.
        /// </summary>
        private UIIconBase CoerceIcon(UIIconBase icon) => icon ?? UIIconBase.NoType;
    }
}
