/*
 * Base for button-bar entries; adds a button type to a hideable item.
 */
namespace Zenlelio.WELVIREL.UI
{

	public interface IUIButtonBarBaseItem : IUIHideableItem, IUIItem
	{

		EButtonBarButtonTypes ButtonType
		{
			get;
		}

	} // interface IUIButtonBarBaseItem

} // namespace Zenlelio.WELVIREL.UI
