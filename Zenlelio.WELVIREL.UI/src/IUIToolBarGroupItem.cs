/*
 * Toolbar entry that groups child toolbar items.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{

	public interface IUIToolBarGroupItem : IUIToolBarItem
	{

		IEnumerable<IUIToolBarItem> Items
		{
			get;
		}

	} // interface IUIToolBarGroupItem

} // namespace Zenlelio.WELVIREL.UI
