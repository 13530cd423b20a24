namespace Zenlelio.WELVIREL.UI
{
	/// <summary>
	/// Base for items that show an enum icon.
	/// </summary>
	public interface IUIIconItem : IUIItem
	{
		// Can be EUIButtonObjectIcons, EUIButtonUnitIcons or EUIButtonIcons
		System.Enum Icon
		{
			get;
		}

	} // interface IUIIconItem

} // namespace Zenlelio.WELVIREL.UI
