/*
 * Toolbar button with a checked state, set through SetProperty.
 */
namespace Zenlelio.WELVIREL.UI
{
	public class UIToolBarToggleButtonItemViewModel : UIToolBarButtonItemViewModel, IUIToolBarToggleButtonItem
	{
		private bool _IsChecked;

		public bool IsChecked { get => _IsChecked; set => SetProperty(ref _IsChecked, value, nameof(IsChecked)); }
	}
}
