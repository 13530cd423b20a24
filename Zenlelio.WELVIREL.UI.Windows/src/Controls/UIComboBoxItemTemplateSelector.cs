using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

/// <summary>
/// The namespace for controls of the Windows UI.
/// </summary>
namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UIComboBoxItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Content hosted inside a ComboBoxItem is in the open list. Anything else is the
            // closed selection box and gets SelectionBoxTemplate.
            ComboBoxItem comboBoxItem = ExtendedVisualTreeHelper.FindVisualParent(container, typeof(ComboBoxItem), false) as ComboBoxItem;
            if (comboBoxItem != null) return DropDownTemplate;
            return SelectionBoxTemplate;
        }

        /// <summary>
        /// The <see cref="DataTemplate"/> for the selection box
        /// </summary>
        public DataTemplate SelectionBoxTemplate { get; set; }

        /// <summary>
        /// The <see cref="DataTemplate"/> for the drop down
        /// </summary>
        public DataTemplate DropDownTemplate { get; set; }
    }
}
