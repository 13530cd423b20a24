/*
 * Small variant of the primary toolbar button; it adds no members.
 */
namespace Zenlelio.WELVIREL.UI
{
	public class UIToolBarPrimarySmallButtonItemViewModel : UIToolBarPrimaryButtonItemViewModel, IUIToolBarPrimarySmallButtonItem
	{
	}
}
