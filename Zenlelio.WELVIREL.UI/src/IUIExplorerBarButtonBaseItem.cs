/*
 * Base for explorer-bar entries; adds a button type to a hideable item.
 */
namespace Zenlelio.WELVIREL.UI
{

	public interface IUIExplorerBarButtonBaseItem : IUIHideableItem, IUIItem
	{

		EButtonBarButtonTypes ButtonType
		{
			get;
		}

	} // interface IUIExplorerBarButtonBaseItem

} // namespace Zenlelio.WELVIREL.UI
