/*
 * Numeric toolbar item that adds step sizes and a periodic flag.
 */
namespace Zenlelio.WELVIREL.UI
{
	public class UIToolBarSpinItemViewModel : UIToolBarNumericItemViewModel, IUIToolBarSpinItem
	{
		private bool _IsPeriodic;
		/// <summary>
		/// The default steps are 0.1 for a small change and 1 for a large change.
		/// </summary>
		private double _SmallChange = 0.1;
		private double _LargeChange = 1;

		public bool IsPeriodic { get => _IsPeriodic; set => SetProperty(ref _IsPeriodic, value, nameof(IsPeriodic)); }
		public double SmallChange { get => _SmallChange; set => SetProperty(ref _SmallChange, value, nameof(SmallChange)); }
		public double LargeChange { get => _LargeChange; set => SetProperty(ref _LargeChange, value, nameof(LargeChange)); }
	}
}
