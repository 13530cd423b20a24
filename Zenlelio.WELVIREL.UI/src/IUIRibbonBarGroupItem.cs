/*
 * Ribbon-bar group that is also a toolbar group and lists its child ribbon-bar items.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{

	public interface IUIRibbonBarGroupItem : IUIRibbonBarItem, IUIToolBarItem, IUIHideableItem, IUIItem, IUIToolBarGroupItem
	{
		IEnumerable<IUIRibbonBarItem> Items
		{
			get;
		}

	} // interface IUIRibbonBarGroupItem

} // namespace Zenlelio.WELVIREL.UI
