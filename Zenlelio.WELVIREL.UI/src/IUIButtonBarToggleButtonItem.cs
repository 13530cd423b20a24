/*
 * Combines the button-bar button and toggle-button contracts and adds a settable group name;
 * IsChecked comes from IUIToggleButtonItem.
 */
namespace Zenlelio.WELVIREL.UI
{

	public interface IUIButtonBarToggleButtonItem : IUIButtonBarButtonItem, IUIButtonBarBaseItem, IUIHideableItem, IUIItem, IUIButtonItem, IUICommandItem, IUIContentItem, IUIIconItem, IUIToggleButtonItem
	{

		string GroupName
		{
			get;
			set;
		}

	} // interface IUIButtonBarToggleButtonItem

} // namespace Zenlelio.WELVIREL.UI
