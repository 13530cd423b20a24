/*
 * Internal toolbar text field with settable text, a right-hand label and an empty label.
 */
namespace Zenlelio.WELVIREL.UI
{

	internal interface IUIToolBarTextItem : IUIToolBarItem
	{

		string Text
		{
			get;
			set;
		}

		string RightLabel { get; }

		string EmptyLabel { get; }

	} // interface IUIToolBarTextItem

} // namespace Zenlelio.WELVIREL.UI
