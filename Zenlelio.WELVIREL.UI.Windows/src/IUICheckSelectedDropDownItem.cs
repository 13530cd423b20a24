using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Simple interface to bubble selection from the <see cref="T:System.Windows.Controls.ComboBoxItem"/> up in the DropDown.
    /// </summary>
    /// <remarks>
    /// If you make a new '<see cref="Zenlelio.WELVIREL.UI.Windows.Controls.UIDropDownButton"/>' or <see cref="Zenlelio.WELVIREL.UI.Windows.Controls.UIComboBox"/>,
    /// the <see cref="T:System.Windows.Controls.ComboBoxItem"/> ItemTemplate have to call a <see cref="IUICheckSelectedDropDownItem.CheckItem"/> method on this interface,
    /// when is it selected. Usually you will write this code where the <see cref="T:System.Windows.Controls.ComboBoxItem.Selected"/> event and
    /// <see cref="T:System.Windows.Data.BindingExpression.UpdateSource"/> are.
    /// </remarks>
    internal interface IUICheckSelectedDropDownItem
    {
        /// <summary>
        /// Marks <see cref="T:System.Windows.Controls.ComboBoxItem"/> as selected item for making it visual selected.
        /// (not using the <see cref="ComboBox"/> SelectedItem Property because that is binding the Parent Control.)
        /// </summary>
        /// <param name="item">The selected <see cref="T:System.Windows.Controls.ComboBoxItem"/> should be passed.</param>
        void CheckItem(object item);
    }
}
