/*
 * Adds a settable checked state and a settable group name to the button-bar drop-down entry.
 */
namespace Zenlelio.WELVIREL.UI
{

	public interface IUIButtonBarDropDownToggleButtonItem : IUIButtonBarDropDownItem, IUIButtonBarBaseItem, IUIHideableItem, IUIItem
	{
		bool IsChecked
		{
			get;
			set;
		}

		string GroupName
		{
			get;
			set;
		}

	} // interface IUIButtonBarDropDownToggleButtonItem

} // namespace Zenlelio.WELVIREL.UI
