/*
 * Top-level ribbon group that adds a string header, an icon and a selection state.
 */
namespace Zenlelio.WELVIREL.UI
{

	public interface IUIRibbonBarTopLevelGroupItem : IUIRibbonBarGroupItem, IUIRibbonBarItem, IUIToolBarItem, IUIHideableItem, IUIItem, IUIToolBarGroupItem, IUIIconItem, IUISelectableItem
	{
		string Header
		{
			get;
		}

	} // interface IUIRibbonBarTopLevelGroupItem

} // namespace Zenlelio.WELVIREL.UI
