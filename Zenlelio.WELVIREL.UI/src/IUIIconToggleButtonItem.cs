namespace Zenlelio.WELVIREL.UI
{
	/// <summary>
	/// Icon button that switches between an icon and InactiveIcon with IsChecked.
	/// </summary>
	public interface IUIIconToggleButtonItem : IUIIconButtonItem, IUICommandItem, IUIItem, IUIIconItem
	{

		bool IsChecked
		{
			get;
			set;
		}

		// Can be EUIButtonObjectIcons, EUIButtonUnitIcons or EUIButtonIcons
		System.Enum InactiveIcon
		{
			get;
		}

	} // interface IUIIconToggleButtonItem

} // namespace Zenlelio.WELVIREL.UI
