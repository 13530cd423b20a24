/*
 * Drop-down toolbar button with a settable checked state.
 */
namespace Zenlelio.WELVIREL.UI
{
	public interface IUIToolBarDropDownToggleButtonItem : IUIToolBarDropDownButtonItem, IUIToolBarDropDownBaseItem, IUIToolBarItem
	{

		bool IsChecked
		{
			get;
			set;
		}

	} // interface IUIToolBarDropDownToggleButtonItem

} // namespace Zenlelio.WELVIREL.UI
