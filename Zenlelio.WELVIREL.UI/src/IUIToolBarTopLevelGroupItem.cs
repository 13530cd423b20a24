/*
 * Toolbar group with an icon and a settable expanded state.
 */
namespace Zenlelio.WELVIREL.UI
{

	public interface IUIToolBarTopLevelGroupItem : IUIToolBarGroupItem, IUIToolBarItem, IUIIconItem
	{

		bool IsExpanded
		{
			get;
			set;
		}

	} // interface IUIToolBarTopLevelGroupItem

} // namespace Zenlelio.WELVIREL.UI
