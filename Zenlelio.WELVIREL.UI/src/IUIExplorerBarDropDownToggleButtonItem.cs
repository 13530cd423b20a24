/*
 * Adds a settable checked state and a settable group name to the explorer-bar drop-down entry.
 */
namespace Zenlelio.WELVIREL.UI
{
	public interface IUIExplorerBarDropDownToggleButtonItem : IUIExplorerBarDropDownItem, IUIExplorerBarButtonBaseItem, IUIHideableItem, IUIItem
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

	} // interface IUIExplorerBarDropDownToggleButtonItem

} // namespace Zenlelio.WELVIREL.UI
