namespace Zenlelio.WELVIREL.UI
{
	/// <summary>
	/// Base for items that show a header.
	/// </summary>
	public interface IUIHeaderItem : IUIItem
	{
		object Header
		{
			get;
		}

	} // interface IUIHeaderItem

} // namespace Zenlelio.WELVIREL.UI
