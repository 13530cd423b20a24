/*
 * Toggle button that adds a group name, which starts as an empty string rather than null.
 */
namespace Zenlelio.WELVIREL.UI
{
	public class UIToolBarRadioButtonItemViewModel : UIToolBarToggleButtonItemViewModel, IUIToolBarRadioButtonItem
	{
		private string _GroupName = string.Empty;

		public string GroupName { get => _GroupName; set => SetProperty(ref _GroupName, value, nameof(GroupName)); }
	}
}
