namespace Zenlelio.WELVIREL.UI
{

	/// <summary>
	/// Base for items that can be selected.
	/// </summary>
	public interface IUISelectableItem : IUIItem
	{

		bool IsSelected
		{
			get;
			set;
		}

	} // interface IUISelectableItem

} // namespace Zenlelio.WELVIREL.UI
