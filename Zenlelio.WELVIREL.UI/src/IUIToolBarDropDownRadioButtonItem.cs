/*
 * Drop-down toggle button that also reports a read-only radio group name.
 */
namespace Zenlelio.WELVIREL.UI
{
	public interface IUIToolBarDropDownRadioButtonItem : IUIToolBarDropDownToggleButtonItem, IUIToolBarDropDownButtonItem, IUIToolBarDropDownBaseItem, IUIToolBarItem
	{

		string GroupName
		{
			get;
		}

	} // interface IUIToolBarDropDownRadioButtonItem

} // namespace Zenlelio.WELVIREL.UI
