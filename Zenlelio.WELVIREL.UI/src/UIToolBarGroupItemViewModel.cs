/*
 * Toolbar group whose children may be any toolbar item; all of its behaviour comes from the base
 * group.
 */
namespace Zenlelio.WELVIREL.UI
{
	public class UIToolBarGroupItemViewModel : UIToolBarBaseGroupItemViewModel<IUIToolBarItem>, IUIToolBarGroupItem
	{
	}
}
