/*
 * Primary toolbar button that adds no members to its button base.
 */
namespace Zenlelio.WELVIREL.UI
{
	public class UIToolBarPrimaryButtonItemViewModel : UIToolBarButtonItemViewModel, IUIToolBarPrimaryButtonItem
	{
	}
}
