using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// An interface representing a combobox tool bar item. Its itemssource is an enumerable collection of <see cref="IUIComboBoxItem"/>.
    /// </summary>
    internal interface IUIToolBarComboBoxItem : IUIToolBarItem
    {
        /// <summary>
        /// Gets the collection of items that are shown in this combobox tool bar
        /// </summary>
        IEnumerable<IUIComboBoxItem> Items
        {
            get;
        }

        /// <summary>Gets or sets the selected item.</summary>
        /// <value>The selected item.</value>
        IUIComboBoxItem SelectedItem
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the index of the selected item.
        /// </summary>
        /// <value>Index of the selected.</value>
        int SelectedIndex
        {
            get;
            set;
        }

    } // interface IUIToolBarComboBoxItem

} // namespace Zenlelio.WELVIREL.UI
