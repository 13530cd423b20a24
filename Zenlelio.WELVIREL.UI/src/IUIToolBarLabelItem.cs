namespace Zenlelio.WELVIREL.UI
{

	/// <summary>
	/// Tool bar text label that cannot be edited.
	/// </summary>
	internal interface IUIToolBarLabelItem : IUIToolBarItem
	{

		string Text
		{
			get;
		}

	} // interface IUIToolBarLabelItem

} // namespace Zenlelio.WELVIREL.UI
