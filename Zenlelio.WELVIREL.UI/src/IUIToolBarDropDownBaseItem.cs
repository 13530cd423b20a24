/*
 * Toolbar drop-down base that exposes its items and the current selection, both as an item and as
 * an index, each of them settable.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{

	public interface IUIToolBarDropDownBaseItem : IUIToolBarItem
	{

		IEnumerable<IUIDropDownItem> Items
		{
			get;
		}

		IUIDropDownItem SelectedItem
		{
			get;
			set;
		}

		int SelectedIndex
		{
			get;
			set;
		}

	} // interface IUIToolBarDropDownBaseItem

} // namespace Zenlelio.WELVIREL.UI
