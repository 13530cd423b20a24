/*
 * Drop-down toolbar button that also carries a checked state, set through SetProperty.
 */
namespace Zenlelio.WELVIREL.UI
{
	public class UIToolBarDropDownToggleButtonItemViewModel : UIToolBarDropDownButtonItemViewModel, IUIToolBarDropDownToggleButtonItem
	{
		private bool _IsChecked;

		public bool IsChecked { get => _IsChecked; set => SetProperty(ref _IsChecked, value, nameof(IsChecked)); }
	}
}
