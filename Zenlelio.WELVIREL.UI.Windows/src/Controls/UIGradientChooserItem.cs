/*
 * Lets a gradient chooser item container carry an ExtendedContent value taken from its data item.
 * Preparing a container for an item that is not the container itself binds the container's
 * ExtendedContent to the item's same-named property. Clearing the container removes that binding.
 * While the binding is set, the static UIGradientChooser._UpdateInternally flag is held true.
 */
using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Provides a UIBrushChooserItem for gradients which can carry extended content.
    /// </summary>
    public class UIGradientChooserItem : UIBrushChooserItem, IUIGradientChooserBrushExtendedContentItem, IUIGradientChooserBrushItem
    {
        #region DependencyProperties

        /// <summary>
        /// Gets or sets extended content.
        /// </summary>
        /// <remarks>This is just used for binding.</remarks>
        public object ExtendedContent
        {
            get { return GetValue(ExtendedContentProperty); }
            set { SetValue(ExtendedContentProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="P:ExtendedContent"/> dependency property. 
        /// </summary>
        /// <remarks>Default value is <see langword="null"/>.</remarks>
        public static readonly DependencyProperty ExtendedContentProperty = System.Windows.DependencyProperty.Register(nameof(ExtendedContent), typeof(object),
            typeof(UIBrushChooserItem), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion //DependencyProperties

        #region Overrides

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            // The Equals check skips items that serve as their own container, since binding such
            // an item to itself would be pointless.
            if (element is UIBrushChooserItem container && item is IUIGradientChooserItem baseItem && !container.Equals(item))
            {
                UIGradientChooser._UpdateInternally = true;

                if (item is IUIGradientChooserBrushExtendedContentItem)
                {
                    // Without BindsTwoWayByDefault in the metadata, this binding flows one way,
                    // from the item to the container.
                    BindingOperations.SetBinding(container, ExtendedContentProperty, new Binding
                    {
                        Source = item,
                        Path = new PropertyPath(nameof(ExtendedContent))
                    });
                }

                UIGradientChooser._UpdateInternally = false;
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            if (element is UIBrushChooserItem container && item is IUIGradientChooserBrushExtendedContentItem)
            {
                // Cleared before the base call so a reused container no longer follows the old
                // item.
                BindingOperations.ClearBinding(container, ExtendedContentProperty);
            }

            base.ClearContainerForItemOverride(element, item);
        }

        #endregion //Overrides
    }
}
