/*
 * Button-bar entry whose drop-down items come from a settable sequence of IUIDropDownItem.
 */
namespace Zenlelio.WELVIREL.UI
{

	public interface IUIButtonBarDropDownItem : IUIButtonBarBaseItem, IUIHideableItem, IUIItem
	{

		System.Collections.Generic.IEnumerable<IUIDropDownItem> ItemsSource
		{
			get;
			set;
		}

	} // interface IUIButtonBarDropDownItem

} // namespace Zenlelio.WELVIREL.UI
