/*
 * Numeric toolbar item with small and large step sizes and a periodic flag.
 */
namespace Zenlelio.WELVIREL.UI
{

	public interface IUIToolBarSpinItem : IUIToolBarNumericItem, IUIToolBarItem
	{
		bool IsPeriodic
		{
			get;
		}

		double SmallChange
		{
			get;
		}

		double LargeChange
		{
			get;
		}

	} // interface IUIToolBarSpinItem

} // namespace Zenlelio.WELVIREL.UI
