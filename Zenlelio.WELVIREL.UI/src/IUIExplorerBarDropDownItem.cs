/*
 * Explorer-bar entry whose drop-down items come from a settable sequence of IUIDropDownItem.
 */
namespace Zenlelio.WELVIREL.UI
{

	public interface IUIExplorerBarDropDownItem : IUIExplorerBarButtonBaseItem, IUIHideableItem, IUIItem
	{

		System.Collections.Generic.IEnumerable<IUIDropDownItem> ItemsSource
		{
			get;
			set;
		}

	} // interface IUIExplorerBarDropDownItem

} // namespace Zenlelio.WELVIREL.UI
