namespace Zenlelio.WELVIREL.UI
{

	/// <summary>
	/// A unit of measure shown on the ruler.
	/// </summary>
	public interface IUIUnitDescription
	{
		/// <summary>
		/// Factor that turns base units into this unit; for example 1000 turns meters into
		/// millimeters.
		/// </summary>
		double ScaleFactor
		{
			get;
		}

		string UnitLabel
		{
			get;
		}

	} // interface IUIUnitDescription

} // namespace Zenlelio.WELVIREL.UI
