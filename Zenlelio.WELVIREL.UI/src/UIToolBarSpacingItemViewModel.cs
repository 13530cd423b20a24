/*
 * Toolbar spacer with a relative weight that starts at 1.
 */
namespace Zenlelio.WELVIREL.UI
{
	public class UIToolBarSpacingItemViewModel : UIToolBarItemViewModel, IUIToolBarSpacingItem
	{
		private uint _Weight = 1;

		public uint Weight { get => _Weight; set => SetProperty(ref _Weight, value, nameof(Weight)); }
	}
}
